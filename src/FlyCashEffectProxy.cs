using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One icon of a collect effect. It waits hidden for its delay, flies from start to end in
/// flyTime seconds and then hides, which frees it for the pool's GetObjAuto.
/// </summary>
public class FlyCashEffectProxy : MonoBehaviour
{
    float flyTime = 0.6f;
    Image imgIcon;
    Vector3 start;
    Vector3 end;
    /// <summary>
    /// Seconds since the flight started; negative during the delay.
    /// </summary>
    float curTime;

    public void SetTarget(string iconSprite, Vector3 _start, Vector3 _end, float delay)
    {
        imgIcon = GetComponent<Image>();
        ToolMgr.SetSprite(imgIcon, iconSprite);
        imgIcon.enabled = false;
        start = _start;
        end = _end;
        curTime = -delay;
        transform.position = start;
    }

    void Update()
    {
        curTime += Time.deltaTime;
        if (curTime < 0)
            return;
        imgIcon.enabled = true;
        transform.position = Vector3.Lerp(start, end, curTime / flyTime);
        if (curTime >= flyTime)
            gameObject.SetActive(false);
    }
}
