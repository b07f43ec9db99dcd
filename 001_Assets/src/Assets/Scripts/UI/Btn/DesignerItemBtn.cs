/*
 * Forwards clicks on the attached Button to a static event shared by every instance, first
 * recording a work ID when the clicked object is named HeadImage.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.Manager;
namespace Assets.Scripts.UI.Btn
{
    public class DesignerItemBtn : MonoBehaviour
    {
        public static event DelegateManager.BtnClickEvent BtnOnClick;

        public virtual void Start()
        {
            transform.GetComponent<Button>().onClick.AddListener(Onclick);
        }
        
        private void Onclick()
        {
            // The ID comes from the great-grandparent's name, so int.Parse throws unless that name
            // is numeric.
            if (transform.name == "HeadImage")
            {
                PageManager.OnClickShangJia_ZuoPinID = int.Parse(transform.parent.parent.parent.name);
            }
            //如果方法不为空就执行方法。
            if (BtnOnClick == null)
            {
                return;
            }
            BtnOnClick();
        }
    }

}
