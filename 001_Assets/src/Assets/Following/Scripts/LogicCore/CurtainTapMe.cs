/*
 * Turns a single tap on this object into a curtain selection, listening for taps only while
 * enabled. Taps are dropped while the loading panel is loading, or when the right joystick holds
 * two or more finger references.
 */
using dataCenter;
using UnityEngine;

public class CurtainTapMe : MonoBehaviour
{
	void OnEnable()
	{
        EasyTouch.On_SimpleTap += this.On_SimpleTap;
	}

	void OnDisable()
	{
		UnsubscribeEvent();
	}

	void OnDestroy()
	{
		UnsubscribeEvent();
	}

	void UnsubscribeEvent()
	{
		EasyTouch.On_SimpleTap -= this.On_SimpleTap;
	}

	private void On_SimpleTap(Gesture gesture) {

        if (null != LoadingPanel.Me && LoadingPanel.Me.IsLoading)
        {
			return;
		}
        if (gesture.pickedObject == gameObject)
        {
            int fingerCount = TSingleton<FingerManager>.Me.GetFingerRefCount("JoystickRight");
            if (fingerCount >= 2)
            {
                Debug.LogErrorFormat("finger ref count:{0}", fingerCount);
                return;
            }

            // When another entity is already selected, the tap only closes the extent UI and this
            // object stays unselected.
            if (null != EntityTapMe.lastSelect && EntityTapMe.lastSelect != gameObject)
            {
				UtilToolFunction.CloseExtent(false);
                return;
            }
            CurtainSelectController.Singleton.SelectSingleTarget(gameObject);
            UtilToolFunction.CloseExtent(false);

        }
    }
  
}
