// Stand-in for NGUI's UIPopupList: items, item data and the selected value; setting a new value runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public List<object> itemData = new List<object>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public int DropHeight;

    string m_Value;

    public string value
    {
        get { return m_Value; }
        set
        {
            if (m_Value != value)
            {
                m_Value = value;
                EventDelegate.Execute(onChange);
            }
        }
    }
}
