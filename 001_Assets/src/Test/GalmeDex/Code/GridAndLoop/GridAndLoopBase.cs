// The app's grid lists (the GridAndLoopOn* family): on enabling, lays the children out in a grid, shows the first maxIndex of them and fills them.
using System.Collections.Generic;
using UnityEngine;

public abstract class GridAndLoopBase : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject item, int wrapIndex, int realIndex);

    public OnInitializeItem onInitializeItem;

    public int maxIndex;

    public int cell_x = 100;

    public int cell_y = 100;

    public int ConstraintCount = 1;

    public List<Transform> mChild = new List<Transform>();

    void Update()
    {
        // Runs only once per enabling: the component turns itself off, so the layout happens on
        // the first frame after it is enabled.
        enabled = false;
        RePosition();
    }

    public void RePosition()
    {
        mChild.Clear();
        foreach (Transform child in transform)
        {
            mChild.Add(child);
        }
        for (int i = 0; i < mChild.Count; i++)
        {
            Transform item = mChild[i];
            // Fills rows of ConstraintCount cells downward from the top-left, placing each item at
            // its cell centre. With 100x100 cells and ConstraintCount 3, child 4 goes to column 1,
            // row 1, at (150, -150).
            item.localPosition = new Vector2(cell_x / 2f + (i % ConstraintCount) * cell_x, -cell_y / 2f - (i / ConstraintCount) * cell_y);
            bool shown = i < maxIndex;
            item.gameObject.SetActive(shown);
            if (shown)
            {
                item.name = i.ToString();
                // Each shown item stretches the content, so the last one sets its height. For
                // child 4 above, the height is 150 + 50 = 200, which is two rows.
                UpdateRectsize(item.localPosition);
                if (null != onInitializeItem)
                {
                    onInitializeItem(item.gameObject, i, i);
                }
            }
        }
        LoadItem(0);
    }

    public void UpdateRectsize(Vector2 pos)
    {
        RectTransform rt = GetComponent<RectTransform>();
        if (null != rt)
        {
            rt.sizeDelta = new Vector2(ConstraintCount * cell_x, -pos.y + cell_y * 0.5f);
        }
    }

    public int getRealIndex(Vector2 pos)
    {
        // This is the inverse of the layout: (150, -150) gives row 1 and column 1, so the index is
        // 1 * 3 + 1 = 4.
        int row = Mathf.CeilToInt(-pos.y / cell_y) - 1;
        int column = Mathf.CeilToInt(pos.x / cell_x) - 1;
        return row * ConstraintCount + column;
    }

    // Fills item i from the list's data; the item's picture, once loaded, asks for item i + 1.
    public void LoadItem(int i)
    {
        // The base DataCount is 0, so only subclasses that override it and FillItem load anything.
        if (i < mChild.Count && i < maxIndex && i < DataCount)
        {
            FillItem(mChild[i], i);
        }
    }

    protected virtual int DataCount
    {
        get { return 0; }
    }

    protected virtual void FillItem(Transform item, int index)
    {
    }
}
