// Stand-in for Unity's ScrollRect and layout components: scroll position moves the content for real, layout values are kept.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        Vector2 m_NormalizedPosition = Vector2.zero;

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        /// <summary>
        /// Nothing here moves the content by velocity, and there is no dragging or elastic
        /// movement, unlike Unity's ScrollRect, which applies velocity as inertia each frame.
        /// </summary>
        public Vector2 velocity { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public UnityEvent<Vector2> onValueChanged { get; set; } = new UnityEvent<Vector2>();

        public float horizontalNormalizedPosition
        {
            get { return GetNormalized(0); }
            set { SetNormalized(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalized(1); }
            set { SetNormalized(value, 1); }
        }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }

        RectTransform ViewRect
        {
            get { return viewport != null ? viewport : transform as RectTransform; }
        }

        // The content's rectangle in the view's local space.
        bool ContentBounds(out Rect view, out Vector2 min, out Vector2 max)
        {
            view = default(Rect);
            min = max = Vector2.zero;
            RectTransform viewRect = ViewRect;
            if (content == null || viewRect == null)
            {
                return false;
            }
            view = viewRect.rect;
            Rect c = content.rect;
            Vector3 a = viewRect.InverseTransformPoint(content.TransformPoint(new Vector3(c.xMin, c.yMin, 0f)));
            Vector3 b = viewRect.InverseTransformPoint(content.TransformPoint(new Vector3(c.xMax, c.yMax, 0f)));
            min = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
            max = new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
            return true;
        }

        float GetNormalized(int axis)
        {
            Rect view;
            Vector2 min, max;
            if (!ContentBounds(out view, out min, out max))
            {
                return m_NormalizedPosition[axis];
            }
            float viewMin = view.min[axis];
            float hidden = (max[axis] - min[axis]) - view.size[axis];
            if (hidden <= 0f)
            {
                return viewMin > min[axis] ? 1f : 0f;
            }
            return (viewMin - min[axis]) / hidden;
        }

        void SetNormalized(float value, int axis)
        {
            Rect view;
            Vector2 min, max;
            float old = GetNormalized(axis);
            if (ContentBounds(out view, out min, out max))
            {
                float hidden = (max[axis] - min[axis]) - view.size[axis];
                float delta = (view.min[axis] - value * hidden) - min[axis];
                Vector3 lp = content.localPosition;
                lp[axis] += delta;
                content.localPosition = lp;
            }
            m_NormalizedPosition[axis] = value;
            if (axis == 1 && verticalScrollbar != null)
            {
                verticalScrollbar.value = value;
            }
            // Unity raises onValueChanged from its LateUpdate once the content has moved; here it
            // fires at once inside the setter.
            if (old != GetNormalized(axis))
            {
                onValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
            }
        }
    }

    /// <summary>
    /// These layout components only keep their values; unlike Unity's, they never resize or place
    /// any RectTransform.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained = 0,
            MinSize = 1,
            PreferredSize = 2
        }

        public FitMode horizontalFit { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
    }
}
