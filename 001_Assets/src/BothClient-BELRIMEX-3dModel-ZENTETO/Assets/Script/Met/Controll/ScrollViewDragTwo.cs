/*
 * Records the pointer's screen Y when a drag starts. When the drag ends, it checks whether the
 * ScrollRect is at its bottom (normalized position 0 or less) and whether the pointer moved upward
 * by more than 250 pixels.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
public class ScrollViewDragTwo : MonoBehaviour, IEndDragHandler, IBeginDragHandler
{
    private float positionY;
    public void clearCeilingPoint()
    {
    }
    void Start()
    {
    }

    private void OnDestroy()
    {
    }

    #region ---Interface
    public void OnBeginDrag(PointerEventData data)
    {
        positionY = data.position.y;
    }
    public void OnEndDrag(PointerEventData data)
    {
        float endDragY = data.position.y;
        if (base.transform.GetComponent<ScrollRect>().verticalNormalizedPosition <= 0)
        {
            if (endDragY - positionY > 250f)
            {
            }
        }
    }
    #endregion
}
