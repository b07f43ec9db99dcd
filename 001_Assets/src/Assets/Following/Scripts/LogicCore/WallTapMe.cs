// Marks a wall of the empty scene: a tap on it selects it for a new material (the wall twin of CurtainTapMe).
using UnityEngine;

public class WallTapMe : MonoBehaviour
{
    void OnEnable()
    {
        EasyTouch.On_SimpleTap += this.On_SimpleTap;
    }

    void OnDisable()
    {
        EasyTouch.On_SimpleTap -= this.On_SimpleTap;
    }

    private void On_SimpleTap(Gesture gesture)
    {
        if (null != LoadingPanel.Me && LoadingPanel.Me.IsLoading)
        {
            return;
        }
        if (gesture.pickedObject == gameObject)
        {
            if (TSingleton<FingerManager>.Me.GetFingerRefCount("JoystickRight") >= 2)
            {
                return;
            }
            if (null != EntityTapMe.lastSelect && EntityTapMe.lastSelect != gameObject)
            {
                UtilToolFunction.CloseExtent(false);
                return;
            }
            WallSelectController.Singleton.SelectSingleTarget(gameObject);
            UtilToolFunction.CloseExtent(false);
        }
    }
}
