/*
 * A button script that, when its Button is clicked, raises one static event shared by every BuyBtn
 * instance, so any subscriber hears clicks from all buy buttons.
 */
using UnityEngine;
using Assets.Scripts.UI.Manager;
using Assets.Scripts.UI.DragPanel;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Btn
{
    public class BuyBtn : MonoBehaviour
    {

        public static event DelegateManager.BtnClickEvent BtnOnClick;

        public virtual void Start()
        {
            transform.GetComponent<Button>().onClick.AddListener(Onclick);
        }

        private void Onclick()
        {
            // Without subscribers the static event is null, so invoking it would throw.
            if (BtnOnClick == null) return;
            BtnOnClick();
        }
    }
}
