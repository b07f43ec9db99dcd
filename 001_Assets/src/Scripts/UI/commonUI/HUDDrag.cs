/*
 * Drag handler for a HUD element that needs an Image to receive pointer events; begin and end only
 * toggle dragOnSurfaces.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

using UnityEngine;

[RequireComponent(typeof(Image))]
public class HUDDrag : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
	public bool dragOnSurfaces;
	public GameObject m_DraggingIcon;
	private RectTransform m_DraggingPlane;

    public void OnBeginDrag(PointerEventData eventData)
	{
        dragOnSurfaces = true; 
	}

	public void OnDrag(PointerEventData data)
	{
	}
     
	/// <summary>
	/// Places m_DraggingIcon at the pointer's world point on the RectTransform under the pointer
	/// and copies that plane's rotation.
	/// </summary>
	private void SetDraggedPosition(PointerEventData data)
	{
		if (data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
			m_DraggingPlane = data.pointerEnter.transform as RectTransform;

		var rt = m_DraggingIcon.GetComponent<RectTransform>();
		Vector3 globalMousePos;
		// Off any RectTransform, the last plane is reused; if the conversion fails, the icon stays
		// put.
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
		{
			rt.position = globalMousePos;
			rt.rotation = m_DraggingPlane.rotation;
		}
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
        dragOnSurfaces = false;
	}
}
