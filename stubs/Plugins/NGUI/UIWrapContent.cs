// Stand-in for NGUI's UIWrapContent: hands each child item to onInitializeItem with its index, no scrolling or layout.
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public OnInitializeItem onInitializeItem;
    public bool cullContent = true;
    public int maxIndex;

    /// <summary>
    /// Unlike NGUI's, it never repositions children.
    /// </summary>
    public void SortBasedOnScrollMovement()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if ((maxIndex == 0 || i <= maxIndex) && onInitializeItem != null)
            {
                onInitializeItem(transform.GetChild(i).gameObject, i, i);
            }
        }
    }

    public void resetPosition()
    {
    }
}
