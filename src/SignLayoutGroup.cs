/*
 * Lays out active child RectTransforms left to right from the top-left corner, wrapping to a new
 * row when a child would pass the right edge. CheckChildCount rebuilds the child list and calls
 * RefreshLayout only when the child count changes. The container size is read once in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class SignLayoutGroup : MonoBehaviour {

    RectTransform rect;
    float width = 0;
    float height = 0;

    int curChildCount = 0;
    public float scaleX = 5;
    public float scaleY = 5;
    List<RectTransform> childRectList = new List<RectTransform>();

    #region unity回调

    void Awake() {
        rect = GetComponent<RectTransform>();
        width = rect.rect.width;
        height = rect.rect.height;
    }

    #endregion

    public void RefreshLayout() {
        float childWidth = 0;
        float childHeight = 0;
        RectTransform child;
        for (int i = 0; i < childRectList.Count; i++) {
            child = childRectList[i];
            childWidth = child.rect.width;
            childHeight = child.rect.height;
            if (i == 0) {
                child.SetPosX(-width / 2 + childWidth / 2);
                child.SetPosY(height / 2 - childHeight / 2);
            } else {
                var preChild = childRectList[i - 1];
                child.SetPosX(preChild.localPosition.x + preChild.rect.width / 2 + childWidth / 2 + scaleX);
                child.SetPosY(preChild.localPosition.y);

                // For the wrap, take width 100, a previous child centered at 20 with width 40, and
                // a new child of width 30 with scaleX 5. That gives 20+20+15+5=60, and 60+15=75 is
                // greater than 50, so the child moves to x=-35 one row below.
                if (child.localPosition.x + childWidth / 2 > width / 2) {
                    child.SetPosX(-width / 2 + childWidth / 2);
                    child.SetPosY(preChild.localPosition.y - childHeight - scaleY);
                }
            }
        }
    }

    // Update is called once per frame
    void Update() {

    }

    public void CheckChildCount() {
        // Only a change in the total child count triggers a rebuild, so activating or deactivating
        // a child alone does not.
        if (transform.childCount == curChildCount) {
            return;
        }
        curChildCount = transform.childCount;
        //每次检查子对象更新子rect到childRectList中
        childRectList.Clear();
        foreach (RectTransform child in transform) {
            if (child.gameObject.activeSelf) {
                childRectList.Add(child);
            }
        }
        RefreshLayout();
    }
}
