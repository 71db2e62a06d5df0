/*
 * Polls the left mouse button each frame and, while it is held, sends MouseDrag with the mouse
 * movement since the previous frame.
 */
using UnityEngine;

public class MouseDragProxy : MonoBehaviour {
    private Vector3 firstPos;
    private Vector3 offsetPos;
    private bool mouseDown = false;
    void OnEnable() {
        mouseDown = false;
    }

    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            mouseDown = true;
            firstPos = Input.mousePosition;
        }

        if (mouseDown) {
            var curPos = Input.mousePosition;
            offsetPos = curPos - firstPos;

            // Advancing firstPos makes each message a per-frame delta rather than a total since
            // the press.
            firstPos = curPos;
            Send.SendMsg(SendType.MouseDrag, offsetPos);
        }

        if (Input.GetMouseButtonUp(0)) {
            mouseDown = false;
        }
    }
}
