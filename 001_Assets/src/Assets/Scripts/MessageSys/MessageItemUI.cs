// One conversation in the message list: shows the designer's name and the last message; a tap opens the chat with that designer.
using UnityEngine;
using UnityEngine.UI;

public class MessageItemUI : MonoBehaviour
{
    private ChatViewPItemDate chatDate;

    void Awake()
    {
        Button btn = GetComponent<Button>();
        if (null != btn)
        {
            btn.onClick.AddListener(OnItemClick);
        }
    }

    public void UpdateShow(ChatViewPItemDate chatDate)
    {
        this.chatDate = chatDate;
        Transform nameTran = transform.Find("Name");
        if (null != nameTran && null != nameTran.GetComponent<Text>())
        {
            nameTran.GetComponent<Text>().text = chatDate.DesignerDate.Name;
        }
        Transform msgTran = transform.Find("LastMsg");
        if (null != msgTran && null != msgTran.GetComponent<Text>())
        {
            msgTran.GetComponent<Text>().text = chatDate.LastMsg;
        }
    }

    void OnItemClick()
    {
        MessagePanelManager.Instance.ToChat(chatDate.DesignerDate, transform.parent.parent);
    }
}
