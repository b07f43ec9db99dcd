/*
 * Records two IDs parsed from object names, the space from the great-grandparent and the furniture
 * from the item itself, then raises a static click event.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.Manager;
namespace Assets.Scripts.UI.Btn
{
    public class FurnitureItem : MonoBehaviour
    {
        public static event DelegateManager.BtnClickEvent BtnOnClick;

        public virtual void Start()
        {
            transform.GetComponent<Button>().onClick.AddListener(Onclick);
        }
        private void Onclick()
        {
            // Both IDs are stored before the subscriber check, and int.Parse throws on non-numeric
            // names.
            PageManager.OnClickSpace_ID = int.Parse(transform.parent.parent.parent.name);
            PageManager.OnClickShangJia_ZuoPin_JiaJuID = int.Parse(transform.name);
            if (BtnOnClick == null)
            {
                return;
            }
            BtnOnClick();
        }
    }

}
