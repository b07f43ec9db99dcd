// Stand-in for EnhancedScroller (EnhancedUI): asks its delegate for the cell count, sizes and cell views of the visible range (all cells when the scroller has no height), recycles cell views; no drawing or scrolling physics.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);

    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);

        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);

        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public int cellIndex;
        public int dataIndex;
        public bool active;

        internal EnhancedScrollerCellView prefab;
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public enum CellViewPositionEnum
        {
            Before,
            After
        }

        public enum TweenType
        {
            immediate
        }

        public CellViewVisibilityChangedDelegate cellViewVisibilityChanged;

        IEnhancedScrollerDelegate m_Delegate;
        bool m_ReloadData;
        float m_ScrollPosition;
        readonly List<float> m_Sizes = new List<float>();
        readonly List<EnhancedScrollerCellView> m_Active = new List<EnhancedScrollerCellView>();
        readonly List<EnhancedScrollerCellView> m_Recycled = new List<EnhancedScrollerCellView>();

        public IEnhancedScrollerDelegate Delegate
        {
            get { return m_Delegate; }
            set
            {
                m_Delegate = value;
                m_ReloadData = true;
            }
        }

        void Update()
        {
            if (m_ReloadData && m_Delegate != null)
            {
                ReloadData();
            }
        }

        public void ReloadData()
        {
            m_ReloadData = false;
            m_Sizes.Clear();
            m_ScrollPosition = 0f;
            if (m_Delegate != null)
            {
                int count = m_Delegate.GetNumberOfCells(this);
                for (int i = 0; i < count; i++)
                {
                    m_Sizes.Add(m_Delegate.GetCellViewSize(this, i));
                }
            }
            RefreshActive();
        }

        /// <summary>
        /// This stub matches recycled views by prefab reference, while EnhancedScroller matches
        /// them by the prefab's cell identifier.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            m_Recycled.RemoveAll(c => c == null);
            for (int i = 0; i < m_Recycled.Count; i++)
            {
                if (m_Recycled[i].prefab == cellPrefab)
                {
                    EnhancedScrollerCellView reused = m_Recycled[i];
                    m_Recycled.RemoveAt(i);
                    reused.gameObject.SetActive(true);
                    return reused;
                }
            }
            GameObject go = (GameObject)Instantiate(cellPrefab.gameObject);
            go.SetActive(true);
            EnhancedScrollerCellView cellView = go.GetComponent<EnhancedScrollerCellView>();
            cellView.prefab = cellPrefab;
            cellView.transform.SetParent(transform, false);
            return cellView;
        }

        public void JumpToDataIndex(int dataIndex, CellViewPositionEnum cellViewPosition, bool useSpacing)
        {
            float cellOffset = cellViewPosition == CellViewPositionEnum.Before ? 0f : 1f;
            float scrollerOffset = cellViewPosition == CellViewPositionEnum.Before ? 0f : 1f;
            JumpToDataIndex(dataIndex, scrollerOffset, cellOffset, useSpacing, TweenType.immediate);
        }

        /// <summary>
        /// This stub ignores useSpacing and tweenType: it has no spacing or padding and always
        /// jumps at once. EnhancedScroller adds spacing when asked and can tween the jump.
        /// </summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset, float cellOffset, bool useSpacing, TweenType tweenType)
        {
            if (dataIndex < 0 || dataIndex >= m_Sizes.Count)
            {
                return;
            }
            float start = 0f;
            for (int i = 0; i < dataIndex; i++)
            {
                start += m_Sizes[i];
            }
            float viewSize = ViewSize();
            float position = start + cellOffset * m_Sizes[dataIndex];
            if (!float.IsInfinity(viewSize))
            {
                position -= scrollerOffset * viewSize;
            }
            // Only the low end is clamped here, so a jump near the end can leave the position past
            // the content; EnhancedScroller also clamps to the end of the scrollable size.
            m_ScrollPosition = Mathf.Max(0f, position);
            RefreshActive();
        }

        float ViewSize()
        {
            RectTransform rt = GetComponent<RectTransform>();
            float size = rt != null ? rt.rect.height : 0f;
            return size > 0f ? size : float.PositiveInfinity;
        }

        /// <summary>
        /// Every active view is recycled and requested again on each refresh, with a visibility
        /// callback for each. EnhancedScroller keeps views that stay in range.
        /// </summary>
        void RefreshActive()
        {
            foreach (EnhancedScrollerCellView cellView in m_Active.ToArray())
            {
                m_Active.Remove(cellView);
                if (cellView == null)
                {
                    continue;
                }
                m_Recycled.Add(cellView);
                cellView.dataIndex = 0;
                cellView.cellIndex = 0;
                cellView.active = false;
                cellView.gameObject.SetActive(false);
                if (cellViewVisibilityChanged != null)
                {
                    cellViewVisibilityChanged(cellView);
                }
            }
            if (m_Delegate == null)
            {
                return;
            }
            float end = m_ScrollPosition + ViewSize();
            float start = 0f;
            for (int i = 0; i < m_Sizes.Count; i++)
            {
                float cellEnd = start + m_Sizes[i];
                if (start >= end)
                {
                    break;
                }
                if (cellEnd >= m_ScrollPosition)
                {
                    EnhancedScrollerCellView cellView = m_Delegate.GetCellView(this, i, i);
                    if (cellView != null)
                    {
                        cellView.transform.SetParent(transform, false);
                        cellView.dataIndex = i;
                        cellView.cellIndex = i;
                        cellView.active = true;
                        m_Active.Add(cellView);
                        if (cellViewVisibilityChanged != null)
                        {
                            cellViewVisibilityChanged(cellView);
                        }
                    }
                }
                start = cellEnd;
            }
        }
    }
}
