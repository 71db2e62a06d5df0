/*
 * Singleton panel that slides horizontally to show or hide the prestige list and keeps one
 * PrestigeView per usable area. Awake caches the button, the rect and the starting X, then hides
 * the template row. ShowPrestige tweens to the mirrored X and disables the button until the
 * 0.25-second tween finishes. Reset snaps the panel back to its hidden position and rebuilds the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PrestigePlane : SingletonMonoBehavior<PrestigePlane>
{
    Button btnPrestige;
    RectTransform Prestige;
    float prestigePosX;
    GameObject prestigeView;
    public bool isShow = false;
    List<PrestigeView> viewList = new List<PrestigeView>();
    protected override void Awake()
    {
        base.Awake();

        btnPrestige = Util.GetChildControl<Button>(gameObject, "btnPrestige");
        Prestige = gameObject.GetComponent<RectTransform>();
        prestigePosX = Prestige.anchoredPosition.x;
        prestigeView = Util.GetChildControl<Transform>(gameObject, "Panel/view").gameObject;
        // The template row stays inactive and is only cloned, and each clone is activated by
        // SetData.
        prestigeView.SetActive(false);
    }

    private void OnDestroy()
    {
        ClearMsg();
    }

    void InitMsg()
    {
    }

    void ClearMsg()
    {
    }

    public void ShowPrestige(bool show = true)
    {
        // A repeated call with the same value returns early, so tweens never stack.
        if (isShow == show) return;

        isShow = show;
        // The shown position mirrors the hidden X: a panel starting at 300 moves to -300 and back.
        float targetX = show ? -prestigePosX : prestigePosX;
        btnPrestige.enabled = false;
        Prestige.DOAnchorPosX(targetX, 0.25f).SetEase(Ease.Linear).OnComplete(()=> { btnPrestige.enabled = true; });
    }

    public void Reset()
    {
        // Y is forced to 0 whatever the authored Y was.
        Prestige.anchoredPosition = new Vector2(prestigePosX, 0);
        isShow = false;
        RefreshList();
    }

    public void RefreshList()
    {
        List<AreaInfo> infoList = AreaMgr.Instance.GetCanUseList();

        PrestigeView view = null;
        // Rows are reused by index, and a new clone is made only when there are more areas than
        // rows. Each clone is placed under the template's parent.
        for (int i = 0; i < infoList.Count; i++)
        {
            if(viewList.Count > i)
            {
                view = viewList[i];
            }
            else
            {
                GameObject go = Object.Instantiate(prestigeView, prestigeView.transform.parent);
                view = new PrestigeView(go);
                viewList.Add(view);
            }
            view.SetData(infoList[i]);
        }

        // Extra rows are hidden, not destroyed. With 5 rows and 3 areas, rows 3 and 4 are hidden.
        for (int i = infoList.Count; i < viewList.Count; i++)
        {
            viewList[i].ClearData();
        }
    }
}
