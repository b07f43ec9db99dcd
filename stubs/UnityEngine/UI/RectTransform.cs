// Stand-in for Unity's RectTransform and RectTransformUtility: a rectangle on a Transform, with plain planar maths.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        // Anchors at the parent's centre unless a scene sets them (the app never changes them).
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        RectTransform()
        {
        }

        internal void CopyRectFrom(RectTransform other)
        {
            m_AnchorMin = other.m_AnchorMin;
            m_AnchorMax = other.m_AnchorMax;
            m_SizeDelta = other.m_SizeDelta;
            m_Pivot = other.m_Pivot;
        }

        // The parent's rectangle (none under a plain Transform).
        Rect ParentRect
        {
            get
            {
                RectTransform p = parent as RectTransform;
                return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
            }
        }

        // Where anchoredPosition (0,0) sits in the parent's local space: between the anchors, as the pivot divides them.
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(pr.xMin + pr.width * Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                    pr.yMin + pr.height * Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            }
        }

        /// <summary>
        /// Setting the anchors or the pivot here leaves localPosition as it was, so
        /// anchoredPosition shifts instead; Unity keeps anchoredPosition and moves the rectangle.
        /// </summary>
        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 lp = localPosition;
                return new Vector2(lp.x, lp.y) - AnchorReference;
            }
            set
            {
                Vector2 r = AnchorReference;
                localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector3(a.x, a.y, localPosition.z);
            }
            set
            {
                Vector2 r = AnchorReference;
                localPosition = new Vector3(value.x + r.x, value.y + r.y, value.z);
            }
        }

        // A change of size sends OnRectTransformDimensionsChange to the object's active behaviours, as Unity's layout does.
        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set
            {
                if (m_SizeDelta == value)
                {
                    return;
                }
                m_SizeDelta = value;
                foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
                {
                    if (mb.isActiveAndEnabled)
                    {
                        Lifecycle.Send(mb, "OnRectTransformDimensionsChange");
                    }
                }
            }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        // The size is the parent's between the anchors plus sizeDelta; the rectangle is in local space around the pivot.
        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 size = new Vector2(pr.width * (m_AnchorMax.x - m_AnchorMin.x), pr.height * (m_AnchorMax.y - m_AnchorMin.y)) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            Vector3 s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }

        // Without a camera the screen is the canvas plane (overlay); with one, the camera's ray meets the rectangle's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = cam == null
                ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward)
                : cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-6f)
            {
                return false;
            }
            // A plane behind the ray's origin gives a negative t and still counts as a hit here,
            // while Unity's Plane.Raycast treats that case as a miss, so the call returns false
            // there.
            float t = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            worldPoint = ray.origin + ray.direction * t;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world))
            {
                return false;
            }
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }
    }
}
