/*
 * Turns pointer drags relayed as CtrlDown, CtrlDrag and CtrlUp messages into z movement with
 * inertia. The handlers only record pointer positions and the drag flag. Each frame, Update turns
 * the pointer change into a speed and decays that speed after release. Move then applies it to the
 * local position, clamped to CameraProxy's z limits.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class LerpMove : MonoBehaviour {
    public Camera m_camera;
    public float decelerationRate = 0.1f;
    private Vector2 prevMousePos = Vector3.zero;
    private Vector3 Speed = Vector3.zero;
    private Vector3 offSet = Vector3.zero;
    private Vector3 startMousePosition = Vector2.zero;
    private float offsetFactor = 0.025f;

    /// <summary> LerpMove移动模式 </summary>
    public enum MoveMode {
        cam, // 操作摄像机
        obj // 操作物体
    }
    // LerpMove移动模式
    public MoveMode m_moveMode = MoveMode.obj;

    /// <summary>
    /// This is the working position. Start seeds it from the world position, but it is written back
    /// as localPosition.
    /// </summary>
    private Vector3 pos;
    private bool isDrag = false;
    private Vector2 curMousePosition = Vector2.zero;

    #region unity回调

    void Awake() {
        InitMsg();
    }

    // Use this for initialization
    void Start() {
        pos = this.transform.position;
    }

    void OnDestroy() {
        ClearMsg();
    }
    #endregion

    #region 监听

    void InitMsg() {
        Send.RegisterMsg(SendType.CtrlDown, CtrlDown);
        Send.RegisterMsg(SendType.CtrlDrag, CtrlDrag);
        Send.RegisterMsg(SendType.CtrlUp, CtrlUp);
    }

    void ClearMsg() {
        Send.UnregisterMsg(SendType.CtrlDown, CtrlDown);
        Send.UnregisterMsg(SendType.CtrlDrag, CtrlDrag);
        Send.UnregisterMsg(SendType.CtrlUp, CtrlUp);
    }

    void CtrlDown(params object[] objs) {
        var raw = (PointerEventData)objs[0];

        prevMousePos = raw.position;
        startMousePosition = raw.position;
    }

    void CtrlDrag(params object[] objs) {
        var raw = (PointerEventData)objs[0];

        isDrag = true;
        curMousePosition = raw.position;
    }

    void CtrlUp(params object[] objs) {
        var raw = (PointerEventData)objs[0];

        isDrag = false;
    }


    #endregion

    // Update is called once per frame
    void Update() {
        HandleMouseInput();  // 处理鼠标输入
    }

    void HandleMouseInput() {
        // 左键输入处理
        if (isDrag) {
            // The pixel delta is scaled by offsetFactor, so a 40-pixel drag gives 1 unit.
            // Resetting prevMousePos means each frame counts only new motion.
            offSet = (curMousePosition - prevMousePos) * offsetFactor;
            prevMousePos = curMousePosition;

            // Vertical screen motion becomes z motion, and horizontal motion is discarded.
            offSet.x = 0;
            offSet.z = offSet.y;
            offSet.y = 0;

            Speed = offSet / Time.deltaTime;
        } else {
            // 松开左键的惯性滑动处理
            Speed *= Mathf.Pow(decelerationRate, Time.deltaTime);
            // After release, speed decays by decelerationRate per second, so 0.1 leaves a tenth
            // after one second. It snaps to zero once below 1 unit per second.
            if (Mathf.Abs(Vector3.Magnitude(Speed)) < 1f) {
                Speed = Vector3.zero;
            }
        }
        Move(Speed);
    }

    public void Move(Vector3 speed) {
        // This tests the Speed field rather than the speed argument, so nothing moves while Speed
        // is zero.
        if (Vector3.Magnitude(Speed) == 0) {
            return;
        }
        // 利用Speed变量移动物体位置，使用Mathf.Clamp进行移动位置限定
        // 移动模式：移动carrier
        if (m_moveMode == MoveMode.obj) {
            // In obj mode the position follows the drag; in cam mode it moves against it.
            pos += speed * Time.deltaTime;
        } else {
            // 移动模式：移动cam
            pos -= speed * Time.deltaTime;
        }
        pos = new Vector3(pos.x, pos.y, Mathf.Clamp(pos.z, CameraProxy.Instance.minPosZ, CameraProxy.Instance.maxPosZ));
        this.transform.localPosition = pos;
    }

}
