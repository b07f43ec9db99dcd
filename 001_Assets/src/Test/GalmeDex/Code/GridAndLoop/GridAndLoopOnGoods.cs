/*
 * Lays out the children of a content object inside a parent ScrollRect as a grid and recycles them
 * while it scrolls, so a few children stand for a longer run of indices. RePosition (from the
 * context menu or the first Update) runs InitList, which reads the viewport corners, collects the
 * children, places them and hooks WrapContent to the scroll's onValueChanged. On each scroll,
 * WrapContent moves any child further than extents from the viewport centre by twice extents to
 * the far side. It then recomputes that child's real index from its new position and, if the index
 * is in range, re-initialises it through onInitializeItem and, on the vertical path,
 * MainLogic.Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class GridAndLoopOnGoods : MonoBehaviour {

    public enum ArrangeType
    {
        Horizontal,
        Vertical
    }

	/// <summary>
	/// Gets or sets the minimum index.
	/// </summary>
	/// <value>The minimum index.</value>
    public int minIndex  ;

	/// <summary>
	/// Gets or sets the max index.
	/// </summary>
	/// <value>The max index.</value>
    public int maxIndex  ;

	public int cell_x = 100 ;

	public int cell_y = 100 ;

    public int ConstraintCount ;

    /// <summary>
    /// Overwritten for each child in ResetChildPosition, so it ends up holding whether the last
    /// child was in range. The vertical branch of WrapContent reads it to decide whether to hide
    /// children outside the viewport band.
    /// </summary>
    public bool cullContent =true;

    public ArrangeType arrangeType = ArrangeType.Vertical;


    public delegate void OnInitializeItem(GameObject item, int wrapIndex, int realIndex);

    public OnInitializeItem onInitializeItem;

    public List<Transform> mChild = new List<Transform>();


    private Transform mTrans;
    private RectTransform mRTrans;
    private ScrollRect mScroll;
	private bool mHorizontal = false;
    private Vector2 SR_size = Vector2.zero;


    /// <summary>
    /// Viewport corners in the order top-left, top-right, bottom-left, bottom-right, stored in
    /// world space so WrapContent can map them into content space after every scroll.
    /// </summary>
    private Vector3[] conners = new Vector3[4];

    public static GridAndLoopOnGoods Instance  ;

    /// <summary>
    /// Publishes this component as the static Instance once it starts.
    /// </summary>
    private void Start()
    {
        Instance = this;
    }
	int sortByName (Transform a , Transform b)
	{
		return string.Compare (a.name, b.name);
	}

    void InitList()
    {
        InitValue();

        mChild.Clear();

        for (int i = 0, imax = mTrans.childCount; i < imax; i++)
        {
            mChild.Add(mTrans.GetChild(i));
        }
	     
        ResetChildPosition();
    } 

    void InitValue()
    {
        // A zero ConstraintCount would divide by zero in ResetChildPosition, so it is forced to at
        // least 1.
        if (ConstraintCount <= 0)
        {
            ConstraintCount = 1;
        }

        if (minIndex > maxIndex)
        {
            minIndex = maxIndex;
        }

        mTrans = transform;
        mRTrans = mTrans.GetComponent<RectTransform>();
        mScroll = mTrans.parent.GetComponent<ScrollRect>();
        mHorizontal = mScroll.horizontal;

        SR_size = mTrans.parent.GetComponent<RectTransform>().rect.size;
        // The corners are built as plus or minus half the parent's size around the parent's local
        // origin. Only x and y are copied back after TransformPoint, so z stays 0.
        conners[0] = new Vector3(-SR_size.x / 2, SR_size.y / 2 , 0);
        conners[1] = new Vector3(SR_size.x / 2, SR_size.y / 2, 0);
        conners[2] = new Vector3(-SR_size.x / 2, -SR_size.y / 2, 0);
        conners[3] = new Vector3(SR_size.x / 2, -SR_size.y / 2, 0);

        for (int i = 0; i < 4; i++)
        {
            Vector3 tem = mTrans.parent.TransformPoint(conners[i]);
            conners[i].x = tem.x;
            conners[i].y = tem.y;
        }


        // A top-left pivot lets child positions run along positive x and negative y, which is what
        // getRealIndex and UpdateRectsize assume.
        mRTrans.pivot = new Vector2(0, 1);


        mScroll.onValueChanged.AddListener(delegate(Vector2 arg){
            WrapContent();
        });
        startPos = mTrans.localPosition;
    }
    [ContextMenu("RePosition")]
    public virtual void RePosition()
    {
        InitList();
    }

    void Update()
    {
        if (Application.isPlaying)
        {
            // During play the component switches itself off, so RePosition below runs only on this
            // first frame.
            this.enabled = false;
        }

       
        RePosition();
    }

    public void ResetChildPosition()
    {
        int x = 1;
		int y = 1;

		// Child positions are cell centres, offset half a cell from the top-left pivot.
		Vector2 start_pos = new Vector2 ( cell_x / 2f , -cell_y / 2f )  ;

        int t = mChild.Count;
        if (arrangeType == ArrangeType.Horizontal)
        {
            x = ConstraintCount;
            y = Mathf.CeilToInt((float)t / (float)x);

            // Extents is half the span covered by all children along the scroll axis. It is the
            // distance from the centre past which WrapContent wraps a child.
            extents = y * cell_x * 0.5f;
        }
        else if (arrangeType == ArrangeType.Vertical)
        {
            y = ConstraintCount;
            // For example, with ConstraintCount 3, 10 children and 100-unit cells, x = ceil(10/3)
            // = 4 rows and extents = 4 * 100 * 0.5 = 200.
            x = Mathf.CeilToInt((float)t / (float)y);

            extents = x * cell_y * 0.5f;
        }
        for (int i = 0; i < t; i++)
        {
            Transform item = mChild[i];
            int xx = 0;
            int yy = 0;

            if (arrangeType == ArrangeType.Vertical)
            {
                // Vertical fills rows of ConstraintCount cells. Child 7 gets row 2 and column 1,
                // so its position is (150, -250).
                xx = i / y;
                yy = i % y;
            }
            else if (arrangeType == ArrangeType.Horizontal)
            {

                // Horizontal fills columns of ConstraintCount cells, so xx is the row and yy is
                // the column.
                xx = i % x;
                yy = i / x;
            }
            item.localPosition = new Vector2(start_pos.x + yy * cell_x, start_pos.y - xx * cell_y);
            
            if (minIndex == maxIndex || (i >= minIndex && i < maxIndex))
            {
				cullContent = true;

                item.gameObject.SetActive(true);
                item.name = i.ToString();
                UpdateRectsize(item.localPosition);
                UpdateItem(item, i, i);
            }
            else
            {
				cullContent = false;
                item.gameObject.SetActive(false);
            }

        }

        // Only the first child is passed to LoadItem here, and only while MainLogic reports
        // loading is not done.
        if ( ! MainLogic.Instance.IsLoadDone )
        LoadItem(0);
    }

    /// <summary>
    /// Hands child i and the goods data to MainLogic when IsLoadNew is set and i is below maxIndex.
    /// It returns early when i is past either the children or the data. Reaching the last child
    /// index clears IsLoadNew.
    /// </summary>
    public void LoadItem(int i)
    {
        if (i >= mChild.Count)
            return;

        if (i >= MainLogic.Instance.FBX_DataGoods.Count)
        {
            return;
        }

        Transform item = mChild[i];

        if (MainLogic.Instance.IsLoadNew)
        {
            if (i < maxIndex)
            {
                MainLogic.Instance.Set_GetGoodListFromSupplier_Value(item, i, i, MainLogic.Instance.FBX_DataGoods);
            }
        }

        if (i == mChild.Count -1 )
            MainLogic.Instance.IsLoadNew = false;
    }

    Vector2 startPos;

    public void ResetPosition()
    {
        mTrans.localPosition = startPos;
    }
    


    float extents;
   
    /// <summary>
    /// Grows the content rect so it reaches the given cell. In vertical mode, a cell at y = -250
    /// with 100-unit cells gives a height of 250 + 50 = 300, which is that cell's bottom edge.
    /// </summary>
    public void UpdateRectsize ( Vector2 pos )
    {
		if ( this.arrangeType == ArrangeType.Horizontal )
			mRTrans.sizeDelta = new Vector2(pos.x + cell_x, ConstraintCount * cell_y);
		else  
	        mRTrans.sizeDelta = new Vector2(ConstraintCount * cell_x, ( -pos.y + cell_y * 0.5f ) );

		
    }
	/// <summary>
	/// 获取真正的下标
	/// </summary>
	/// <returns>The real index.</returns>
	/// <param name="pos">Position.</param>
	public int getRealIndex ( Vector2 pos  )
	{
		
		// Inverts the layout from ResetChildPosition. For the cell at (150, -250), row = ceil(2.5)
		// - 1 = 2 and column = ceil(1.5) - 1 = 1. That gives 2 * 3 + 1 = 7 in vertical mode, or
		// row + ConstraintCount * column in horizontal mode.
		int x =  ( Mathf.CeilToInt( -pos.y /cell_y ) - 1  ) ;
		int y =  ( Mathf.CeilToInt( pos.x/cell_x ) - 1  ) ;
		
		int realIndex = 0 ;

		if ( arrangeType == ArrangeType.Vertical )
		{
			realIndex = x * ConstraintCount + y ;
		}
		else 
		{
			realIndex = x + ConstraintCount * y ;
		}
		return realIndex ;
	}
    public void WrapContent()
    {
        // The viewport corners are converted into content-local space on every call, because
        // scrolling moves the content under a fixed viewport.
        Vector3[] worldConners = new Vector3[4];
        for (int i = 0; i < 4; i++)
        {
            worldConners[i] = mTrans.InverseTransformPoint(conners[i]);
        }
        
        // The midpoint of the top-left and bottom-right corners is the viewport centre in content
        // space.
        Vector2 center = (worldConners[3] + worldConners[0]) * 0.5f;

        

        if (mHorizontal)
        {
            float decorderLinemin = worldConners[0].x - cell_x;
            float decorderLinemax = worldConners[3].x + cell_x;

            for (int i = 0, imax = mChild.Count; i < imax; ++i)
            {
                Transform t = mChild[i];

                float distance = t.localPosition.x - center.x;

                // A child more than extents behind the centre is shifted forward by the full span
                // (twice extents). If its new index falls out of range, it keeps its place.
                if (distance < -extents)
                {
                    Vector2 pos = t.localPosition;
                    pos.x += extents * 2f ;
					
                    int realIndex = getRealIndex(pos) ;

                    if (minIndex == maxIndex || (realIndex >= minIndex && realIndex < maxIndex))
                    {

                        UpdateRectsize(pos);
                        t.localPosition = (Vector3)pos;
                        UpdateItem(t, i, realIndex);
						Debug.Log(" 3: " + t.name + "    " + i + "   " + realIndex );
                    }
                }
                if (distance > extents)
                {
                    Vector2 pos = t.localPosition;
					pos.x -= extents * 2f ;
                    
					int realIndex = getRealIndex(pos);

                    if (minIndex == maxIndex || (realIndex >= minIndex && realIndex < maxIndex))
                    {
                        t.localPosition = (Vector3)pos;
                        UpdateItem(t, i, realIndex);
						Debug.Log(" 5: " + t.name + "    " + i + "   " + realIndex );
                    }
                }

                if (cullContent)
                {
                }

            }
        }
        else
        {
            // Children whose y lies within one cell beyond the viewport's bottom or top edge stay
            // active when culling is on.
            float decorderLinemin = worldConners[3].y - cell_y;
            float decorderLinemax = worldConners[0].y + cell_y;
            for (int i = 0, imax = mChild.Count; i < imax; ++i)
            {
				Transform t = mChild [i ] ;
  
				float distance = t.localPosition.y - center.y;
				if (distance < -extents)
				{
					Vector2 pos = t.localPosition;
					pos.y += extents * 2f;
					int realIndex = getRealIndex(pos);

					if (minIndex == maxIndex || (realIndex >= minIndex && realIndex < maxIndex))
					{

						t.localPosition = pos;
						UpdateItem(t, i, realIndex);
                        
                        t.name = realIndex.ToString();
                        
                        MainLogic.Instance.Set_GetGoodListFromSupplier_Value(t, i , realIndex, MainLogic.Instance.FBX_DataGoods);
					}
				}
				if (distance > extents)
				{
					Vector2 pos = t.localPosition;

                    pos.y -= extents * 2f; 
                    int x = (Mathf.CeilToInt(-pos.y / cell_y) - 1);
                    int y = (Mathf.CeilToInt(pos.x / cell_x) - 1);
					int realIndex = 0;

                    if (arrangeType == ArrangeType.Vertical)
                    {
                        realIndex = x * ConstraintCount + y;
                    }
                    else
                    {
                        realIndex = x + ConstraintCount * y;
                    }

                    if (minIndex == maxIndex || (realIndex >= minIndex && realIndex < maxIndex))
                    {
						UpdateRectsize(pos);
						t.localPosition = pos;
                        t.name = realIndex.ToString();
						UpdateItem(t, i, realIndex);
                        
                        // When the wrapped child reaches six before the end of the goods data,
                        // MainLogic's GoodsButtonDrag is called.
                        if (int.Parse(t.name) == MainLogic.Instance.FBX_DataGoods.Count - 6)
                        {
                            MainLogic.Instance.GoodsButtonDrag();
                        }
                        
                        MainLogic.Instance.Set_GetGoodListFromSupplier_Value(t, i, realIndex, MainLogic.Instance.FBX_DataGoods);
					}
				}

				if (cullContent)
				{
					Vector2 pos = t.localPosition ;
					t.gameObject.gameObject.SetActive( pos.y > decorderLinemin && pos.y < decorderLinemax ? true : false );
				}

            }
        }
    }

    /// <summary>
    /// Does nothing when no callback is assigned. index is the child's slot in mChild, and
    /// realIndex is the data position it now shows.
    /// </summary>
    private void UpdateItem(Transform item, int index, int realIndex)
    {
        if (onInitializeItem != null)
        {
            onInitializeItem(item.gameObject, index, realIndex);
        }
    }
}
