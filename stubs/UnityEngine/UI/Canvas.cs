// Stand-in for Unity's Canvas, CanvasGroup, CanvasScaler and GraphicRaycaster: settings kept, nothing drawn.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int targetDisplay { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;

        // Kept within 0..1, as Unity's group alpha is.
        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }
}
