/*
 * Clears the current entity selection when this object is tapped. While enabled it listens for
 * single taps and ignores them during WWWHelp loading or disposing. A tap on this object closes
 * the extent UI and resets EntityTapMe.lastSelect.
 */
using dataCenter;
using UnityEngine;

public class CeilingTapMe : MonoBehaviour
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
		
        if (null != com.welvilin.SingletonSpawningMonoBehaviour<WWWHelp>.Instance && com.welvilin.SingletonSpawningMonoBehaviour<WWWHelp>.Instance.isLoadingOrDispoing)
        {
            return;
        }
        if (gesture.pickedObject == gameObject)
        {
            UtilToolFunction.CloseExtent(false);

            EntityTapMe.lastSelect = null;
           
        }
    }

}
