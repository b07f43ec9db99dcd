/*
 * Lays a carousel of item objects over a row of anchor transforms and scrolls a wrapping data
 * range through them one step at a time. InitList builds the items, hides the anchors' renderers
 * and fills the items with data. MoveForward and MoveBackward tween all but one item to the
 * neighbouring anchor, move the remaining item straight to the far end and rotate m_list_item to
 * match. Both then call UpdateTextureBySelectedIndex, which gives each CustomCircleItem a data
 * index; the item's Index setter passes it on to onInitializeItem so the caller can fill the
 * visual. Tween-finished callbacks raise counters that IsTweening reads, so a new move is blocked
 * until the previous one is done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class CustomCircleItem : MonoBehaviour
{
    private int index;
    private CustomCircleList circleList;

    private void OnDestroy()
    {
        circleList = null;
    }

    public CustomCircleList CircleList
    {
        set { circleList = value; }
    }

    public int Index
    {
        get { return index; }
        set
        {
            index = value;

            // Negative indices are stored but not passed on, so onInitializeItem only receives
            // slots that have data.
            if (circleList.onInitializeItem != null && index >= 0)
                circleList.onInitializeItem(gameObject, index);
        }
    }
}

public class CustomCircleList : MonoBehaviour
{
    public delegate void RequireNextPageData(int startIndex, int dataCount);
    public delegate void OnInitializeItem(GameObject go, int dataIndex);

    /// <summary>
    /// Anchor position of m_list_item[0]. It is non-zero only when there are fewer data entries
    /// than anchors, which centres the shorter row.
    /// </summary>
    private int offsetIndex = 0;
    private int m_curSelectedIndex = 0;

    /// <summary>
    /// Anchor transforms in row order that give each slot its position, rotation and scale. Each
    /// anchor needs a Renderer, because InitList disables it.
    /// </summary>
    public List<Transform> m_posList;
   
    private List<CustomCircleItem> m_list_item;
    public OnInitializeItem onInitializeItem;
    public RequireNextPageData onRequireNextPageData;
    public GameObject m_itemObj;

    /// <summary>
    /// One-based anchor position of the highlighted slot, which is why every use subtracts 1 before
    /// indexing m_posList or m_list_item.
    /// </summary>
    public int m_selectedPosIndex = 0;
    public float duration = 0.5f;
    private int dataCount = 0;

    private bool isTweening = false;
    /// <summary>
    /// These start far above any item count, so IsTweening reads false until a move resets
    /// transFinishedCount to zero.
    /// </summary>
    private int transFinishedCount = 100000;
    private int scaleFinishedCount = 100000;
    private int rotationFinishedCount = 100000;

    public int SelectedIndex
    {
        get
        {
            return m_curSelectedIndex;
        }
        // Wraps by one step only: -1 becomes dataCount - 1, and any value at or past dataCount
        // becomes 0. With dataCount 5, both 5 and 7 give 0.
        set
        {
            if (value < 0)
            {
                m_curSelectedIndex = dataCount - 1;
            }
            else if (value >= dataCount)
            {
                m_curSelectedIndex = 0;
            }
            else
            {
                m_curSelectedIndex = value;
            }
        }
    }

    public int DataCount
    {
        get { return dataCount; }
        // Only stores the count; no items are rebuilt or refilled.
        set { dataCount = value; }
    }

    //事件队列更新是否完毕
    private bool IsTweening
    {
        get
        {
            // Each move starts m_list_item.Count - 1 position tweens, because one item is moved
            // without a tween, so the move is finished once that many callbacks have arrived.
            // scaleFinishedCount is only reset in InitList, so in practice transFinishedCount
            // decides the result.
            if (transFinishedCount >= m_list_item.Count - 1 &&
                scaleFinishedCount >= m_list_item.Count - 1)
                return false;

            return true;
        }
        set { isTweening = value; }
    }
    
    /// <summary>
    /// 初始化列表
    /// 需要生成的list数量不够时，使用偏移index
    /// </summary>
    /// <param name="len_view_data"></param>
    public void InitList(int len_view_data, int select_index)
    {
        // Resetting the counters makes IsTweening read false straight after a rebuild, even if a
        // tween was cut off.
        transFinishedCount = 100000;
        scaleFinishedCount = 100000;
        rotationFinishedCount = 100000;

        // A zero or negative length leaves the previous items and state as they were.
        if (len_view_data <= 0)
            return;

        //删除childrent
        CustomCircleItem[] childs = gameObject.GetComponentsInChildren<CustomCircleItem>();
        foreach (var child in childs)
        {
            if (null == child)
                continue;

                // Destroyed at once rather than at the end of the frame, so the old items are gone
                // before the new ones are placed under this transform.
                DestroyImmediate(child.gameObject);
        }

        m_list_item = new List<CustomCircleItem>();

        // dataCount must be set before SelectedIndex below, because the setter wraps against it.
        dataCount = len_view_data;

        //需要生成的list数量不够时，使用偏移index
        if (len_view_data < m_posList.Count)
        {
            SelectedIndex = len_view_data / 2;
            // Example: 7 anchors and 4 entries give SelectedIndex 2 and offsetIndex 3 - 1 = 2.
            offsetIndex = m_posList.Count / 2 - (len_view_data - 1) / 2;
        }
        else
        {
            SelectedIndex = m_posList.Count / 2;
            offsetIndex = 0;
        }

        // An even count drops one slot so the row stays symmetric around the centre anchor. With 7
        // anchors and 4 entries, items are placed at anchors 2, 3 and 4.
        if (len_view_data % 2 == 0)
            len_view_data--;

        //instantiate item
        for (int i = 0; i < m_posList.Count; i++)
        {
            // Only anchors in [offsetIndex, offsetIndex + len) get an item, so m_list_item[k] sits
            // at anchor k + offsetIndex.
            if (i >= offsetIndex && i < offsetIndex + len_view_data)
            {
                GameObject item = Instantiate(m_itemObj, Vector3.zero, Quaternion.identity) as GameObject;

                BoxCollider collider = item.GetComponent<BoxCollider>();

                item.name = string.Format("item{0}", i);
                Transform trans_img = m_posList[i];

                item.transform.parent = transform;
                item.transform.localPosition = m_posList[i].localPosition;
                item.transform.localRotation = m_posList[i].localRotation;
                item.transform.localScale = m_posList[i].localScale;

                CustomCircleItem circleItem = null;
                circleItem = item.AddComponent<CustomCircleItem>();
                // Set right after the component is added, before anything assigns Index.
                circleItem.CircleList = this;
                m_list_item.Add(circleItem);
            }

            // Every anchor's renderer is hidden, whether or not it holds an item.
            m_posList[i].GetComponent<Renderer>().enabled = false;
        }

        // Direction 0 fills the items without requesting another page.
        UpdateTextureBySelectedIndex(m_curSelectedIndex, 0);
    }

    private void OnDestroy()
    {
        onInitializeItem = null;
    }

    /// <summary>
    /// 更新中间图片
    /// </summary>
    /// <param name="index"></param>
    /// <param name="forwardOrbackward">1:向前 -1向后</param>
    public void UpdateTextureBySelectedIndex(int index, int forwardOrbackward)
    {
        // An index outside the data range returns before any item is refilled.
        if (index >= dataCount || index < 0)
        {
            return;
        }
        int relative = m_posList.Count - m_selectedPosIndex - 1;
        // With 7 anchors and m_selectedPosIndex 4, relative is 2 and startIndex is SelectedIndex -
        // 3. For SelectedIndex 3 the items receive 0 to 6, and the item at anchor position 4 gets
        // 3.
        int startIndex = m_curSelectedIndex - relative - 1;


        List<int> indexlist = GetListFromCircleListByStartIndex(startIndex);

        if (indexlist == null)
        {
            return;
        }

        for (int j = 0; j < m_list_item.Count; j++)
        {
            // Assigning Index fires onInitializeItem for each non-negative value, refilling the
            // items in list order.
            m_list_item[j].Index = indexlist[j];
        }

        //判断当前index数量是否需要继续加载数据
        if (forwardOrbackward == 1)
        {
            int a = indexlist[indexlist.Count - 1];
            if (a == dataCount - 1)
            {
                if (onRequireNextPageData != null)
                {
                    onRequireNextPageData(startIndex, dataCount);
                }
            }
        }
        else if (forwardOrbackward == -1)
        {
            int b = indexlist[0];
            if (b == 0)
            {
                if (onRequireNextPageData != null)
                {
                    onRequireNextPageData(startIndex, dataCount);
                }
            }
        }
        SetSelectedEffect(index);
    }

    public Transform GetSelectedItem()
    {
        Debug.LogErrorFormat("m_curSelectedIndex:{0},offsetIndex:{1}", m_curSelectedIndex, offsetIndex);
        // Returns the anchor transform, not the item placed on it.
        return m_posList[(m_selectedPosIndex - 1)];
    }

    public CustomCircleItem GetSelectedCustomCircleItem()
    {
        // Subtracting offsetIndex turns the anchor position into a list index, since
        // m_list_item[0] sits at anchor offsetIndex.
        return m_list_item[(m_selectedPosIndex - 1) - offsetIndex];
    }

    public void MoveForward()
    {
        if (IsTweening)
            return;
        // Zeroing this makes IsTweening true until Count - 1 position tweens report back.
        transFinishedCount = 0;
        IsTweening = true;
        SelectedIndex++;

        for (int i = 0; i < m_list_item.Count; ++i)
        {
            Transform trans = m_list_item[i].transform;
            if (i == 0)
            {
                // The leftmost item jumps straight to the last occupied anchor, while every other
                // item tweens one anchor to the left. For a centred row, posCount - 1 -
                // offsetIndex equals offsetIndex + items - 1.
                trans.localPosition = m_posList[(m_posList.Count - 1) - offsetIndex].localPosition;
            }
            else
            {
                Vector3 s = trans.transform.localScale;

                TweenTransform tweenTransform = trans.GetComponent<TweenTransform>();
                if (tweenTransform == null)
                {
                    tweenTransform = trans.gameObject.AddComponent<TweenTransform>();
                }
                tweenTransform.ResetToBeginning();
                tweenTransform.from = trans;
                tweenTransform.to = m_posList[(i - 1) + offsetIndex];
                tweenTransform.duration = duration;
                tweenTransform.method = UITweener.Method.EaseOut;
                tweenTransform.style = UITweener.Style.Once;
                tweenTransform.PlayForward();
                // Each finished position tween raises transFinishedCount, which IsTweening checks.
                EventDelegate.Add(tweenTransform.onFinished, TransformFinished);

                TweenScale tweenScale = trans.GetComponent<TweenScale>();
                if (tweenScale == null)
                {
                    tweenScale = trans.gameObject.AddComponent<TweenScale>();
                }

                tweenScale.ResetToBeginning();
                tweenScale.from = s;
                tweenScale.to = m_posList[(i - 1) + offsetIndex].localScale;
                tweenScale.duration = duration;
                tweenScale.method = UITweener.Method.EaseIn;
                tweenScale.style = UITweener.Style.Once;
                tweenScale.PlayForward();
                EventDelegate.Add(tweenScale.onFinished, ScaleFinished);
            }
        }

        // Rotating the list keeps m_list_item[k] at anchor k + offsetIndex after the move.
        CustomCircleItem t = m_list_item[0];
        m_list_item.RemoveAt(0);
        m_list_item.Add(t);

        // Direction 1 makes the refill check the forward page boundary.
        UpdateTextureBySelectedIndex(SelectedIndex, 1);
    }

    public void MoveBackward()
    {
        if (IsTweening)
            return;
        transFinishedCount = 0;
        IsTweening = true;
        SelectedIndex--;

        for (int i = 0; i < m_list_item.Count; ++i)
        {
            Transform trans = m_list_item[i].transform;
            if (i == m_list_item.Count - 1)
            {
                // This mirrors MoveForward: the rightmost item jumps to the first occupied anchor
                // and the rest tween one anchor to the right.
                trans.localPosition = m_posList[0 + offsetIndex].localPosition;
            }
            else
            {
                Vector3 s = trans.transform.localScale;
                TweenTransform tweenTransform = trans.GetComponent<TweenTransform>();
                if (tweenTransform == null)
                {
                    tweenTransform = trans.gameObject.AddComponent<TweenTransform>();
                }
                tweenTransform.ResetToBeginning();
                tweenTransform.from = trans;
                tweenTransform.to = m_posList[(i + 1) + offsetIndex];
                tweenTransform.duration = duration;
                tweenTransform.method = UITweener.Method.EaseIn;
                tweenTransform.style = UITweener.Style.Once;
                tweenTransform.PlayForward();
                EventDelegate.Add(tweenTransform.onFinished, TransformFinished);

                TweenScale tweenScale = trans.GetComponent<TweenScale>();
                if (tweenScale == null)
                {
                    tweenScale = trans.gameObject.AddComponent<TweenScale>();
                }
                tweenScale.ResetToBeginning();
                tweenScale.from = s;
                tweenScale.to = m_posList[(i + 1) + offsetIndex].localScale;
                tweenScale.duration = duration;
                tweenScale.method = UITweener.Method.EaseIn;
                tweenScale.style = UITweener.Style.Once;
                tweenScale.PlayForward();
                EventDelegate.Add(tweenScale.onFinished, ScaleFinished);
            }
        }

        // Moving the last entry to the front keeps list order matching anchor order.
        CustomCircleItem i_trans = m_list_item[m_list_item.Count - 1];
        m_list_item.RemoveAt(m_list_item.Count - 1);
        m_list_item.Insert(0, i_trans);

        UpdateTextureBySelectedIndex(SelectedIndex, -1);
    }
    
    /// <summary>
    /// 获取距离滑动列表最近的路径点数据
    /// </summary>
    /// <param name="_index"></param>
    /// <returns></returns>
    private List<int> GetListFromCircleListByStartIndex(int _index)
    {
        // Produces m_list_item.Count consecutive indices from _index, wrapping by at most one
        // dataCount. With dataCount 5 and _index -2, four items get 3, 4, 0 and 1.
        int a = _index;
        List<int> m_list = new List<int>();
        for (int i = 0; i < m_list_item.Count; ++i)
        {
            if (a < 0)
            {
                m_list.Add(dataCount + a);
            }
            else if (a > (dataCount - 1))
            {
                m_list.Add(a - dataCount);
            }
            else
            {
                m_list.Add(a);
            }
            ++a;
        }
        return m_list;
    }

    private void TransformFinished()
    {
        transFinishedCount++;
    }

    private void ScaleFinished()
    {
        scaleFinishedCount++;
    }

    private void RotationFinished()
    {
        rotationFinishedCount++;
    }

    /// <summary>
    /// 设置选中物体的效果
    /// </summary>
    /// <param name="index"></param>
    private void SetSelectedEffect(int index)
    {
        // Each item gets a HighlightableObject when it lacks one. Only the item at the selected
        // anchor flashes; the rest are switched off.
        for (int i = 0; i <= m_list_item.Count - 1; i++)
        {
            HighlightableObject ho = m_list_item[i].GetComponent<HighlightableObject>();

            if (ho == null)
            {
                ho = m_list_item[i].gameObject.AddComponent<HighlightableObject>();
            }

            if (i == m_selectedPosIndex - 1 - offsetIndex)
            {
                Vector4 color = new Vector4(78f / 255, 221f / 255, 0f / 255, 1f);
                ho.FlashingOn(new Color(78f / 255, 221f / 255, 253f / 255, 1), new Color(78f / 255, 221f / 255, 253f / 255, 0.5f), 1);
            }
            else
            {
                ho.FlashingOff();
            }
        }
    }
}
