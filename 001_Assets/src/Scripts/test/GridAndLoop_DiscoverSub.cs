/*
 * Arranges this object's children as a fixed-size cell grid inside the ScrollRect on its parent,
 * and reuses them while scrolling so a small pool can display a longer data list. RePosition, run
 * from the first play-mode Update or the context menu, calls InitValue to cache this
 * RectTransform, the parent ScrollRect and its world-space corners. InitList then collects the
 * children with their WhetherVisible components, and ResetChildPosition places them and fills them
 * through PageManager.Set_DiscoverSub_Value from DataSave.Data_DesignWork. From then on, scroll
 * events call WrapContent, which jumps any child lying more than half the pool span from the view
 * centre to the far side and refills it for its computed data index. In horizontal scrolling it
 * also hides children whose centres fall outside the view widened by one cell, when cullContent is
 * set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.Manager;

/// <summary>
/// Grid And Loop
/// </summary>
public class GridAndLoop_DiscoverSub : MonoBehaviour
{
    /// <summary>
    /// The arrange type.
    /// </summary>
    public enum ArrangeType
    {
        /// <summary>
        /// ConstraintCount counts rows; items fill each column top to bottom, then move right.
        /// </summary>
        Horizontal,
        /// <summary>
        /// ConstraintCount counts columns; items fill each row left to right, then move down.
        /// </summary>
        Vertical
    }

    /// <summary>
    /// Called when an item is placed at a new index.
    /// </summary>
    public delegate void OnInitializeItem(GameObject item, int wrapIndex, int realIndex);

    /// <summary>
    /// The cell_x.
    /// </summary>
    public int cell_x = 100;

    /// <summary>
    /// The cell_y.
    /// </summary>
    public int cell_y = 100;

    /// <summary>
    /// Determines whether this instance is cull content.
    /// </summary>
    public bool cullContent = true;

    /// <summary>
    /// The arrange type.
    /// </summary>
    public ArrangeType arrangeType = ArrangeType.Vertical;


    /// <summary>
    /// The m child.
    /// </summary>
    public List<Transform> mChild = new List<Transform>();

    /// <summary>
    /// The m child.
    /// </summary>
    public List<WhetherVisible> mChildWhetherVisible = new List<WhetherVisible>();

    /// <summary>
    /// The minimum index.
    /// </summary>
    public int minIndex = 0;

    /// <summary>
    /// The max index.
    /// </summary>
    public int maxIndex = 0;

    /// <summary>
    /// The constraint count.
    /// </summary>
    public int ConstraintCount;

    /// <summary>
    /// The on initialize item.
    /// </summary>
    public OnInitializeItem onInitializeItem;

    /// <summary>
    /// The m trans.
    /// </summary>
    private Transform mTrans;

    /// <summary>
    /// The m RT rans.
    /// </summary>
    private RectTransform mRTrans;

    /// <summary>
    /// The m scroll.
    /// </summary>
    private UnityEngine.UI.ScrollRect mScroll;

    /// <summary>
    /// The SR size.
    /// </summary>
    private Vector2 SR_size = Vector2.zero;

    /// <summary>
    /// The m horizontal.
    /// </summary>
    private bool mHorizontal = false;

    /// <summary>
    /// The instance.
    /// </summary>
    public static GridAndLoop_DiscoverSub Instance;

    /// <summary>
    /// The conners.
    /// </summary>
    private Vector3[] conners = new Vector3[4];

    /// <summary>
    /// The extents.
    /// </summary>
    private float extents;

    /// <summary>
    /// This object's own local position when InitValue ran, restored by ResetPosition.
    /// </summary>
    private Vector2 startPos;


    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // Only the last instance to start is held here.
        Instance = this;
    }

    /// <summary>
    /// Sorts the by name.
    /// </summary>
    /// <returns>The by name.</returns>
    /// <param name="a">The first transform.</param>
    /// <param name="b">The second transform.</param>
    int sortByName(Transform a, Transform b)
    {
        // Culture-sensitive comparison of the two names, usable as a Comparison<Transform>.
        return string.Compare(a.name, b.name);
    }

    /// <summary>
    /// Inits the list.
    /// </summary>
    void InitList()
    {
        // Must precede the loop because it sets mTrans.
        InitValue();
        mChild.Clear();
        mChildWhetherVisible.Clear();
        // Index i in both lists always names the same child; a child without WhetherVisible
        // contributes a null entry.
        for (int i = 0, imax = mTrans.childCount; i < imax; i++)
        {
            mChild.Add(mTrans.GetChild(i));
            mChildWhetherVisible.Add(mTrans.GetChild(i).GetComponent<WhetherVisible>());            
        }

        ResetChildPosition();
    }

    /// <summary>
    /// Inits the value.
    /// </summary>
    void InitValue()
    {
        // Keeps ConstraintCount usable as a divisor and minIndex no greater than maxIndex.
        if (ConstraintCount <= 0)
        {
            ConstraintCount = 1;
        }
        if (minIndex > maxIndex)
        {
            minIndex = maxIndex;
        }
        mTrans = transform;
        // This object is itself the resized content and its parent holds the ScrollRect; without
        // one, the next line throws.
        mRTrans = transform.GetComponent<RectTransform>();
        mScroll = transform.parent.GetComponent<UnityEngine.UI.ScrollRect>();
        mHorizontal = mScroll.horizontal;
        SR_size = transform.parent.GetComponent<RectTransform>().rect.size;

        // Viewport corners (top-left, top-right, bottom-left, bottom-right) around the parent's
        // local origin, converted to world x and y below.
        conners[0] = new Vector3(-SR_size.x / 2, SR_size.y / 2, 0);
        conners[1] = new Vector3(SR_size.x / 2, SR_size.y / 2, 0);
        conners[2] = new Vector3(-SR_size.x / 2, -SR_size.y / 2, 0);
        conners[3] = new Vector3(SR_size.x / 2, -SR_size.y / 2, 0);

        for (int i = 0; i < 4; i++)
        {
            var trans = transform.parent.TransformPoint(conners[i]);
            conners[i].x = trans.x;
            conners[i].y = trans.y;
        }
        // A top-left pivot lets size changes extend the content right and downward, where the
        // cells are placed.
        mRTrans.pivot = new Vector2(0, 1);
        // Prevents a second subscription when RePosition runs again.
        mScroll.onValueChanged.RemoveListener(OnScrollValueChanged);
        mScroll.onValueChanged.AddListener(OnScrollValueChanged);
        startPos = (Vector2)transform.localPosition;
    }

    private void OnScrollValueChanged(Vector2 value)
    {
        WrapContent();
    }

    /// <summary>
    /// Res the position.
    /// </summary>
    [ContextMenu("RePosition")]
    public virtual void RePosition()
    {
        InitList();
    }


    private void Update()
    {
        // Stops per-frame layout after this first pass, since layout only needs to run once in
        // play mode.
        if (Application.isPlaying)
        {
            this.enabled = false;
        }
        RePosition();
    }
    /// <summary>
    /// Resets the child position.
    /// </summary>
    void ResetChildPosition()
    {
        int x = 1;
        int y = 1;
        // The first cell's centre sits half a cell right and down from the top-left pivot.
        Vector2 pos = new Vector2(cell_x / 2f, -cell_y / 2f);
        int i;
        int imax = mChild.Count;
        // Reposition the items
        if (arrangeType == ArrangeType.Horizontal)
        {
            // Half the pool span along the scroll axis; Horizontal with 2 rows, 8 children and
            // cell_x 100 gives 4 columns, so extents is 200.
            x = ConstraintCount;
            y = Mathf.CeilToInt(imax / (float)x);
            extents = y * cell_x * 0.5f;
        }
        else if (arrangeType == ArrangeType.Vertical)
        {
            y = ConstraintCount;
            x = Mathf.CeilToInt(imax / (float)y);
            extents = x * cell_y * 0.5f;
        }

        for (i = 0; i < imax; i++)
        {
            Transform t = mChild[i];
            int row = 0;
            int col = 0;
            // With 3 columns, child 5 lands at row 1, column 2, with centre (250, -150) for
            // 100-unit cells.
            if (arrangeType == ArrangeType.Vertical)
            {
                row = i / y;
                col = i % y;
            }
            else if (arrangeType == ArrangeType.Horizontal)
            {
                row = i % x;
                col = i / x;
            }
            t.localPosition = new Vector2(pos.x + col * cell_x, pos.y - row * cell_y);
            // In-range children are shown, renamed to their index and filled only if
            // Data_DesignWork is non-empty; cullContent keeps the result for the last child
            // processed.
            if (minIndex == maxIndex || (i >= minIndex && i < maxIndex))
            {
                cullContent = false;
                t.gameObject.SetActive(false);
                if (DataSave.Data_DesignWork.Count != 0)
                {
                    cullContent = true;
                    t.gameObject.SetActive(true);
                    t.transform.name = i.ToString();
                    PageManager.GetInstance().Set_DiscoverSub_Value(t, mChildWhetherVisible[i], i, i, DataSave.Data_DesignWork);
                }
                // Index order means the last call leaves the content sized to the furthest
                // in-range child.
                UpdateRectsize(t.localPosition);
                UpdateItem(t, i, i);

                Debug.Log(" 4: " + t.name + "    " + i + "   " + i);
            }
            else
            {
                cullContent = false;
                t.gameObject.SetActive(false);
            }
        }
    }

    public void ResetPosition()
    {
        // Needs InitValue to have run first, since mTrans is assigned there.
        mTrans.localPosition = startPos;
    }
    void UpdateRectsize(Vector2 pos)
    {
        // Horizontal: width runs half a cell past the centre. Vertical: height ends at the cell's
        // bottom edge, so a centre at y -150 with cell_y 100 gives 200.
        if (arrangeType == ArrangeType.Horizontal)
        {
            mRTrans.sizeDelta = new Vector2(pos.x + cell_x, ConstraintCount * cell_y);
        }
        else
        {
            mRTrans.sizeDelta = new Vector2(ConstraintCount * cell_x, -pos.y + cell_y * 0.5f);
        }
    }
    public int getRealIndex(Vector2 pos)
    {
        // Maps a cell centre back to its data index, so (150, -150) with 100-unit cells and 3
        // columns in Vertical gives 1*3+1 = 4; positions above or left of the first cell go
        // negative.
        int row = Mathf.CeilToInt(-pos.y / cell_y) - 1;
        int col = Mathf.CeilToInt(pos.x / cell_x) - 1;
        int realIndex;
        if (arrangeType == ArrangeType.Vertical)
        {
            realIndex = row * ConstraintCount + col;
        }
        else
        {
            realIndex = row + ConstraintCount * col;
        }
        return realIndex;
    }
    /// <summary>
    /// Wraps the content.
    /// </summary>
    void WrapContent()
    {
        // Calculate the conners of scrollrect
        Vector3[] localconners = new Vector3[4];
        for (int i = 0; i < 4; i++)
        {
            // Re-projected on each call because the content moves beneath the fixed viewport.
            localconners[i] = mTrans.InverseTransformPoint(conners[i]);
        }
        // Midpoint of the top-left and bottom-right corners.
        Vector2 mScrollViewCenter = (localconners[3] + localconners[0]) / 2;
        if (mHorizontal)
        {
            // Visible band for culling: the view widened by one cell on each side.
            float leftx = localconners[0].x - cell_x;
            float rightx = localconners[3].x + cell_x;
            int i = 0;
            int imax = mChild.Count;
            for (; i < imax; i++)
            {
                Transform t = mChild[i];
                float dis = t.localPosition.x - mScrollViewCenter.x;
                // Children further than extents from centre jump by 2*extents to the other side,
                // but only when the resulting index is allowed by minIndex and maxIndex.
                if (dis < -extents)
                {
                    Vector2 pos = (Vector2)t.localPosition;
                    pos.x += extents * 2;
                    int realIndex = getRealIndex(pos);
                    if (minIndex == maxIndex || (realIndex >= minIndex && realIndex < maxIndex))
                    {
                        // Only rightward jumps enlarge the content horizontally.
                        UpdateRectsize(pos);
                        t.localPosition = pos;
                        UpdateItem(t, i, realIndex);
                        Debug.Log(" 3: " + t.name + "    " + i + "   " + realIndex);
                    }
                }
                if (dis > extents)
                {
                    Vector2 pos = (Vector2)t.localPosition;
                    pos.x -= extents * 2;
                    int realIndex = getRealIndex(pos);
                    if (minIndex == maxIndex || (realIndex >= minIndex && realIndex < maxIndex))
                    {
                        t.localPosition = pos;
                        UpdateItem(t, i, realIndex);
                        Debug.Log(" 5: " + t.name + "    " + i + "   " + realIndex);
                    }
                }
                // cullContent is true only when the last child handled by ResetChildPosition was
                // in range and data was present; then children with centres outside the band are
                // deactivated.
                if (cullContent)
                {
                    Vector2 poss = (Vector2)t.localPosition;


                    t.gameObject.SetActive((poss.x > leftx && poss.x < rightx) ? true : false);
                }

            }
        }
        else
        {
            int i = 0;
            int imax = mChild.Count;
            for (; i < imax; i++)
            {
                Transform t = mChild[i];
                float dis = t.localPosition.y - mScrollViewCenter.y;
                // A child more than extents below the centre moves up by the pool height; with
                // extents 300, a child 350 below the centre rises 600.
                if (dis < -extents)
                {
                    Vector2 pos = (Vector2)t.localPosition;
                    pos.y += extents * 2;
                    int realIndex = getRealIndex(pos);
                    if (minIndex == maxIndex || (realIndex >= minIndex && realIndex < maxIndex))
                    {
                        t.localPosition = pos;
                        UpdateItem(t, i, realIndex);
                        Debug.Log(" 1: " + t.name + "    " + i + "   " + realIndex);
                        t.transform.name = realIndex.ToString();
                        PageManager.GetInstance().Set_DiscoverSub_Value(t, mChildWhetherVisible[i], i, realIndex, DataSave.Data_DesignWork);
                    }
                }
                if (dis > extents)
                {
                    Vector2 pos = (Vector2)t.localPosition;
                    pos.y -= extents * 2;
                    // Inline copy of the getRealIndex computation.
                    int row = Mathf.CeilToInt(-pos.y / cell_y) - 1;
                    int col = Mathf.CeilToInt(pos.x / cell_x) - 1;
                    int realIndex;
                    if (arrangeType == ArrangeType.Vertical)
                    {
                        realIndex = row * ConstraintCount + col;
                    }
                    else
                    {
                        realIndex = row + ConstraintCount * col;
                    }

                    if (minIndex == maxIndex || (realIndex >= minIndex && realIndex < maxIndex))
                    {
                        // Downward jumps lengthen the content so scrolling can continue; the child
                        // is renamed and refilled for its new index.
                        UpdateRectsize(pos);
                        t.localPosition = pos;
                        Debug.Log("2" + t.name + "    " + i + "   " + realIndex);
                        t.transform.name = realIndex.ToString();
                        PageManager.GetInstance().Set_DiscoverSub_Value(t, mChildWhetherVisible[i], i, realIndex, DataSave.Data_DesignWork);
                        UpdateItem(t, i, realIndex);
                    }
                }
            }
        }
    }


    void UpdateItem(Transform item, int index, int realIndex)
    {
        // The callback gets the pool slot and the data index and is skipped when nothing is
        // subscribed.
        if (onInitializeItem != null)
        {
            onInitializeItem(item.gameObject, index, realIndex);
        }
    }
}
