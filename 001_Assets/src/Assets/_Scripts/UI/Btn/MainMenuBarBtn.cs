/*
 * Drives a Toggle: when it turns on, NameBtnClick receives the GameObject's name and then
 * BtnOnClick fires; both events belong to each instance.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.Manager;
namespace Assets.Scripts.UI.Btn
{
    public class MainMenuBarBtn : MonoBehaviour
    {
        public event DelegateManager.BtnClickEvent BtnOnClick;
        public event DelegateManager.BtnClickByNameEvent NameBtnClick;

        public virtual void Start()
        {
            transform.GetComponent<Toggle>().onValueChanged.AddListener(Onclick);
        }
        private void Onclick(bool IsOnClick)
        {
            // Turning the toggle off raises nothing, so handlers only see selections.
            if (IsOnClick)
            {
                //设置高亮
                if (NameBtnClick != null)
                {
                    NameBtnClick(gameObject.name);
                }
                if (BtnOnClick == null)
                {
                    return;
                }
                BtnOnClick();
            }

        }
    }
}
