// Stand-in for NGUI's UIEventListener: onClick runs when the object receives NGUI's "OnClick" message (SendMessage / UnitySendMessage from the Player or a test).
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}
