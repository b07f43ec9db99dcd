/*
 * Connects the attached Button to a static BtnOnClick shared across all instances, raising it on
 * each click only when at least one handler is subscribed.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.Manager;
namespace Assets.Scripts.UI.Btn
{
    public class FindBtn : MonoBehaviour
    {
        public static event DelegateManager.BtnClickEvent BtnOnClick;

        public virtual void Start()
        {
            transform.GetComponent<Button>().onClick.AddListener(Onclick);
        }
        private static void Onclick()
        {
            //如果方法不为空就执行方法。
            if (BtnOnClick != null)
            {
                BtnOnClick();
            }
        }
    }

}
