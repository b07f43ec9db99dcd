/*
 * On click stores the parent's numeric name as the selected work ID, then raises a static
 * parameterless event and a static ID event carrying that value.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.Manager;
namespace Assets.Scripts.UI.Btn
{
    public class SchemeItemBtn : MonoBehaviour
    {
        public static event DelegateManager.BtnClickEvent BtnOnClick;

        public static event DelegateManager.BtnClickByIdEvent BtnOnClickById;

        public virtual void Start()
        {
            transform.GetComponent<Button>().onClick.AddListener(Onclick);
        }
        private void Onclick()
        {
            PageManager.OnClickShangJia_ZuoPinID = int.Parse(transform.parent.name);
            // If either event lacks a subscriber, neither is raised, though the ID is already
            // stored.
            if (BtnOnClick == null|| BtnOnClickById ==null)
            {
                return;
            }
            BtnOnClick();
            BtnOnClickById(int.Parse(transform.parent.name));
        }
    }

}
