/*
 * Menu bar button whose events belong to each instance rather than the class; a click highlights
 * this button among its siblings and then raises BtnOnClick.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.Manager;
namespace Assets.Scripts.UI.Btn
{
    public class HomeMenuBarBtn : MonoBehaviour
    {
        private bool _isFirst;
        public event DelegateManager.BtnClickEvent BtnOnClick;
       public event DelegateManager.BtnClickByPageEvent BtnOnClickByPageMode;
        public virtual void Start()
        {
            transform.GetComponent<Button>().onClick.AddListener(Onclick);
        }
        private void Onclick()
        {

            // Without a BtnOnClick subscriber the click returns here, so the highlight does not
            // change either.
            if (BtnOnClick == null)
            {
                return;
            }
            //当前按钮设为高亮状态
            UiComponentManager.SetBtnHighlight(transform.parent, transform.name);
            BtnOnClick();
            if (BtnOnClickByPageMode == null)
            {
                return;
            }
            if (_isFirst == true)
            {
                return;
            }

            _isFirst = true;
        }
    }

}
