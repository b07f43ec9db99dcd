// Stand-in for Unity's UnityEngine.EventSystems: event data, handler interfaces, EventSystem with a simple rectangle raycast.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>
    /// The event system argument is dropped here, while Unity's BaseEventData keeps it for
    /// properties such as selectedObject and currentInputModule.
    /// </summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; set; }
        public Camera enterEventCamera { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        protected void OnEnable()
        {
            current = this;
        }

        protected void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        // Hits every active raycast target Graphic whose screen rectangle holds the pointer, last created first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Graphic[] graphics = FindObjectsOfType<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic g = graphics[i];
                if (!g.isActiveAndEnabled || !g.raycastTarget)
                {
                    continue;
                }
                Canvas canvas = g.GetComponentInParent<Canvas>();
                Camera cam = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
                if (RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam))
                {
                    raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
                }
            }
        }
    }
}
