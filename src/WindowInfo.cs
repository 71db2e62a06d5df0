/*
 * Inspector-set data for one window: its type, open and close animation types and duration, a
 * close-on-empty flag, a mask flag, two positions and a group number.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WindowInfo : MonoBehaviour
{
    public WindowType windowType = WindowType.Normal;
    public OpenAnimType animType = OpenAnimType.None;
    public OpenAnimType closeAnimType = OpenAnimType.None;
    public float animTime = .3f;
    public bool closeOnEmpty = false;
    public bool mask = false;
    public Vector3 defaultPos = Vector3.zero;
    public Vector3 openPos = Vector3.zero;
    public int group = 0;
}
