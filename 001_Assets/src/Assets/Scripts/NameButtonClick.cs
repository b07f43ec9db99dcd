/*
 * Tells a tap from a drag: pointer-down and pointer-up screen positions become world points on the
 * grandparent RectTransform's plane, and the object's name is logged only when they are under 100
 * units apart. ButtonArgs2 is a separate id and text pair.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class ButtonArgs2
{
	public string str { get; set; }
	public string id { get; set; }
	public ButtonArgs2(string id,string str)
	{
		this.id = id;
		this.str = str;
	}
}
public class NameButtonClick : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler
{
	private Vector3 m_StartDrag;//起始拖动的位置
	private Vector3 m_EndDrag;//结束拖动时鼠标所在位置
	private RectTransform m_ThisRt;
	private void Start()
	{
		// Requires two ancestors; the pointer handlers read this rect, so Start must run first.
		m_ThisRt = transform.parent.parent.GetComponent<RectTransform>();
		m_StartDrag = m_EndDrag = Vector3.zero;
	}
	private void Update()
	{
	}

	public void OnPointerClick(PointerEventData eventData)
	{
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		RectTransformUtility.ScreenPointToWorldPointInRectangle(m_ThisRt, eventData.position, eventData.enterEventCamera, out m_StartDrag);
		Debug.LogError(m_StartDrag);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		RectTransformUtility.ScreenPointToWorldPointInRectangle(m_ThisRt, eventData.position, eventData.enterEventCamera, out m_EndDrag);
		Debug.LogError(m_EndDrag);
		// E.g. (0,0,0) to (60,80,0) is exactly 100, so nothing is logged.
		if (Vector3.Distance(m_StartDrag, m_EndDrag) < 100f)
		{
			Debug.LogError(name);
		}
	}
}
