/*
 * Scrolls a camera along a Bezier path from drag input. Pointer messages record press, drag and
 * release positions. Update turns the vertical drag delta into a speed, and Move converts that
 * speed into a path progress clamped to 0–1, which places the camera on the path. After release,
 * the speed decays each frame until it drops below 1 and becomes 0.
 */
using DG.Tweening;
using PathCreation;
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraCtrl : SingletonMonoBehavior<CameraCtrl>
{
    Vector2 prevMousePos = Vector3.zero;
    float Speed = 0;
    Vector3 offSet = Vector3.zero;
    Vector3 startMousePosition = Vector3.zero;
    float offsetFactor = 0.025f;
    public float decelerationRate = 0.1f;
    float speedFactor = 0.005f;

    bool isDrag = false;
    Vector2 curMousePosition = Vector2.zero;

    float progress = 0;

    float distanceFactor = 50;

    Transform trCamera;
    PathCreator cameraPath;
    Vector3 pos;

    Tweener tweener;

    protected override void Awake()
    {
        InitCtrl();
    }

    public void InitCtrl()
    {
        trCamera = Util.GetChildControl<Transform>(gameObject, "Camera");
        cameraPath = Util.GetChildControl<PathCreator>(gameObject, "CameraPath");

        InitMsg();
    }

    private void OnDestroy()
    {
        ClearMsg();
    }

    private void InitMsg()
    {
        Send.RegisterMsg(SendType.CtrlDown, CtrlDown);
        Send.RegisterMsg(SendType.CtrlDrag, CtrlDrag);
        Send.RegisterMsg(SendType.CtrlUp, CtrlUp);
    }

    private void ClearMsg()
    {
        Send.UnregisterMsg(SendType.CtrlDown, CtrlDown);
        Send.UnregisterMsg(SendType.CtrlDrag, CtrlDrag);
        Send.UnregisterMsg(SendType.CtrlUp, CtrlUp);
    }

    private void CtrlDown(params object[] objs)
    {
        PointerEventData pointerEventData = (PointerEventData)objs[0];

        prevMousePos = pointerEventData.position;

        startMousePosition = pointerEventData.position;

        // A new press kills and clears any running tween on the camera controller.
        if (tweener != null)
        {
            tweener.Kill();
            tweener = null;
        }
    }

    private void CtrlDrag(params object[] objs)
    {
        PointerEventData pointerEventData = (PointerEventData)objs[0];

        isDrag = true;
        curMousePosition = pointerEventData.position;
    }

    private void CtrlUp(params object[] objs)
    {
        PointerEventData pointerEventData = (PointerEventData)objs[0];

        isDrag = false;
    }

    private void Update()
    {
        HandleMouseInput();
    }

    void HandleMouseInput()
    {
        if (isDrag)
        {
            offSet = (curMousePosition - prevMousePos) * offsetFactor;

            prevMousePos = curMousePosition;

            // Speed is offset per second: a 40-pixel upward move gives offset.y = 40 × 0.025 = 1,
            // and at deltaTime 0.02 Speed becomes 50.
            Speed = offSet.y / Time.deltaTime;
        }
        else
        {
            // Raising the rate to the power deltaTime makes the decay independent of frame rate:
            // at 0.1, speed falls to a tenth over each second of coasting.
            Speed *= Mathf.Pow(decelerationRate, Time.deltaTime);
            if (Mathf.Abs(Speed) < 1)
            {
                Speed = 0;
            }
        }

        Move(Speed);
    }

    void Move(float speed)
    {
        if (speed == 0)
            return;

        // Positive (upward) speed lowers progress. With Speed 50, deltaTime 0.02 and speedFactor
        // 0.005, progress drops by 0.005.
        progress -= speed * Time.deltaTime * speedFactor;

        progress = Mathf.Clamp(progress, 0, 1);

        // Together with the clamp, EndOfPathInstruction.Stop holds the camera at either end of the
        // path instead of wrapping around.
        trCamera.transform.position = cameraPath.path.GetPoint(progress, EndOfPathInstruction.Stop);
    }

    /// <summary>
    /// Returns the anchor point (every third Bezier point) nearest to curPos, but only if it is
    /// closer to curPos than curPos is to the origin; otherwise it returns curPos unchanged.
    /// </summary>
    Vector3 GetClosestPos(Vector3 curPos)
    {
        float minDistance = Vector3.Distance(Vector3.zero, curPos);
        Vector3 tempPos = curPos;

        Vector3 pos;
        float distance;

        for (int i = 0; i < cameraPath.bezierPath.NumPoints; i += 3)
        {
            pos = cameraPath.bezierPath.GetPoint(i);
            distance = Vector3.Distance(pos, curPos);
            if (distance < minDistance)
            {
                tempPos = pos;
                minDistance = distance;
            }
        }

        return tempPos;
    }
}
