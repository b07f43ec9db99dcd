// Stand-in for the UIWarpContent recycling list (UGUI): creates items from goItemPrefab under itself for the first rows and hands each to onInitializeItem with its data index; no scrolling.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIWarpContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int dataIndex);

    public OnInitializeItem onInitializeItem;
    public ScrollRect scrollRect;
    public GameObject goItemPrefab;
    public int viewCount = 1;
    public int maxPerLine = 1;
    public float cellHeight = 100f;

    readonly List<UIWarpContentItem> m_Items = new List<UIWarpContentItem>();
    int m_DataCount;

    void Awake()
    {
        if (scrollRect == null)
        {
            scrollRect = GetComponentInParent<ScrollRect>();
        }
    }

    int Capacity
    {
        get { return Mathf.Min(m_DataCount, (viewCount + 1) * maxPerLine); }
    }

    public void Init(int dataCount)
    {
        foreach (UIWarpContentItem item in m_Items)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        m_Items.Clear();
        m_DataCount = dataCount;
        while (m_Items.Count < Capacity && CreateItem(m_Items.Count))
        {
        }
    }

    public void AddItem(int dataIndex)
    {
        m_DataCount++;
        m_Items.RemoveAll(i => i == null);
        int known = m_Items.Count;
        if (m_Items.Count < Capacity)
        {
            CreateItem(m_Items.Count);
        }
        for (int i = 0; i < known; i++)
        {
            if (m_Items[i].Index >= dataIndex && onInitializeItem != null)
            {
                onInitializeItem(m_Items[i].gameObject, m_Items[i].Index);
            }
        }
    }

    bool CreateItem(int dataIndex)
    {
        if (goItemPrefab == null)
        {
            return false;
        }
        GameObject go = (GameObject)Instantiate(goItemPrefab);
        go.transform.SetParent(transform, false);
        go.SetActive(true);
        UIWarpContentItem item = go.GetComponent<UIWarpContentItem>();
        if (item == null)
        {
            item = go.AddComponent<UIWarpContentItem>();
        }
        item.Index = dataIndex;
        m_Items.Add(item);
        if (onInitializeItem != null)
        {
            onInitializeItem(go, dataIndex);
        }
        return true;
    }
}

public class UIWarpContentItem : MonoBehaviour
{
    public int Index { get; set; }
}
