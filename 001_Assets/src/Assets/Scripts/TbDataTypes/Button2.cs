// The app's button with an argument: a click raises onClickWithArg(sender, args) as well as onClick.
namespace UnityEngine.UI
{
    public class Button2 : Button
    {
        public object args;

        public event UnityUIClickEvent onClickWithArg;

        void Awake()
        {
            onClick.AddListener(RaiseClickWithArg);
        }

        private void RaiseClickWithArg()
        {
            if (null != onClickWithArg)
            {
                onClickWithArg(this, args);
            }
        }
    }
}
