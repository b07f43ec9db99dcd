// One conversation in the message list: shows the designer's name and the last message.
using UnityEngine;
using UnityEngine.UI;

public class MessageItemUI : MonoBehaviour
{
    public void UpdateShow(ChatViewPItemDate chatDate)
    {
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
}
