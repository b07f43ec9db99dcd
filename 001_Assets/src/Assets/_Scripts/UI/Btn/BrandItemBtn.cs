/*
 * Handles a brand item click: stores the item's numeric name as the selected ID, raises a static
 * event, then resets paging and copies the item's Title text into the brand sub-panel header.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.Manager;
namespace Assets.Scripts.UI.Btn
{
    public class BrandItemBtn : MonoBehaviour
    {
        public static event DelegateManager.BtnClickEvent BtnOnClick;

        public static event DelegateManager.BtnClickByIdEvent BtnOnClickByIdEvent;

        public virtual void Start()
        {
            transform.GetComponent<Button>().onClick.AddListener(Onclick);
        }
        private void Onclick()
        {
            PageManager.OnClickShangJiaID = int.Parse(transform.name);
            // With no subscriber the ID is still stored, but paging and the header text are left
            // unchanged.
            if (BtnOnClick == null)
            {
                return;
            }
            BtnOnClick();
            PageManager.GetInstance().ResetPageValue();
            PageManager.GetInstance().BrandSubPanel.FindChild("Top/Title").GetComponent<Text>().text = transform.FindChild("Title").GetComponent<Text>().text;
        }
    }

}
