using UnityEngine;

/// <summary>
/// Root of the 2D UI. Windows are laid under it and tipCanvas, drawn above them, takes the fly
/// effects; these are put just before its last child, "Top", which stays uppermost.
/// </summary>
public class UIRootTwoD : SingletonMonoBehavior<UIRootTwoD>
{
    public Canvas tipCanvas;

    protected override void Awake()
    {
        base.Awake();
        GameObject tip = new GameObject("TipCanvas");
        tip.transform.parent = transform;
        tipCanvas = tip.AddComponent<Canvas>();
        new GameObject("Top").transform.parent = tip.transform;
    }
}
