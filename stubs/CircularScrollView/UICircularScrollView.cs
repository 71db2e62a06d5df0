// Stands in for the CircularScrollView asset's UICircularScrollView: one cell per item, cloned from the
// template m_CellGameObject beside it, each filled by the Init callback with its 1-based index.
// Cells are not laid out or recycled by scroll position; extra cells are hidden.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CircularScrollView
{
    public enum e_Direction { Vertical }

    public class UICircularScrollView : MonoBehaviour
    {
        public e_Direction m_Direction;
        public float m_Spacing;
        public float outRanageOffsetY;
        public float panelSizeOffsetY;
        public GameObject m_CellGameObject;
        public bool m_IsShowArrow;

        Action<GameObject, int> func;
        readonly List<GameObject> cells = new List<GameObject>();
        [NonSerialized] int count;

        public void Init(Action<GameObject, int> callBack) => func = callBack;

        public void ShowList(int num)
        {
            count = num;
            for (int i = 0; i < Math.Max(num, cells.Count); i++)
            {
                if (i == cells.Count) cells.Add(Instantiate(m_CellGameObject, m_CellGameObject.transform.parent));
                cells[i].SetActive(i < num);
            }
            UpdateList();
        }

        public void UpdateList()
        {
            for (int i = 0; i < count; i++) func?.Invoke(cells[i], i + 1);
        }
    }
}
