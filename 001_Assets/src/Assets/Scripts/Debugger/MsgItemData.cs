// The fields of one comment in the product's message box (user, time, text, avatar).
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only holds UI references set in the inspector.
/// </summary>
public class MsgItemData : MonoBehaviour
{
    public Text UserName;
    public Text UserComment;
    public Text UserCommentTime;
    public Image UserHead;
    public Sprite defaultSprite;
}
