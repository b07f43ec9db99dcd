/*
 * Links the attached Button to a static BtnOnClick that all instances share; each click raises it
 * when a handler exists and otherwise does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.Manager;
namespace Assets.Scripts.UI.Btn
{
    public class ShareBtn : MonoBehaviour
    {
        public static event DelegateManager.BtnClickEvent BtnOnClick;

        public virtual void Start()
        {
            transform.GetComponent<Button>().onClick.AddListener(Onclick);
        }
        private static void Onclick()
        {
            if (BtnOnClick == null)
            {
                return;
            }
            BtnOnClick();
        }
    }

}
