// Marks a floor of the empty scene: a tap on it drops the current selection (as CeilingTapMe does for ceilings).
using UnityEngine;

public class FloorTapMe : MonoBehaviour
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
        if (gesture.pickedObject == gameObject)
        {
            UtilToolFunction.CloseExtent(false);
            EntityTapMe.lastSelect = null;
        }
    }
}
