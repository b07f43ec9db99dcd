/*
 * Turns a tap on this object into showing the comment extent of its nearest parent BaseTag, using
 * static EasyTouch events subscribed in Awake and removed in OnDestroy. A tap is dropped if it
 * lands within half a second of a long tap, during loading or disposal, or while the right
 * joystick holds two or more finger references.
 */
using UnityEngine;

public class EntityTapMe : MonoBehaviour
{
    public static GameObject lastSelect;
    private float longTapTime;
	private void Awake ()
    {
        // Every tap anywhere reaches these handlers, so On_SimpleTap checks the picked object
        // itself.
        EasyTouch.On_SimpleTap += On_SimpleTap;
        EasyTouch.On_LongTap += On_On_LongTap;
    }

    private void On_On_LongTap (Gesture gesture)
    {
        longTapTime = Time.realtimeSinceStartup;
    }

    void OnDisable()
    {
    }

    void OnDestroy()
    {
        UnsubscribeEvent();
    }

    private void UnsubscribeEvent()
    {
        EasyTouch.On_SimpleTap -= On_SimpleTap;
        EasyTouch.On_LongTap -= On_On_LongTap;
    }

    private void On_SimpleTap (Gesture gesture)
    {
        // Long tap at 10.0s and simple tap at 10.3s give 0.3, so the tap is ignored; with
        // longTapTime still 0, taps in the first half second are ignored too.
        if (Time.realtimeSinceStartup - longTapTime < 0.5f)
        {//调节方向时也会触发On_SimpleTap，过滤掉。
            return;
        }
        if (null != WWWHelp.Instance && WWWHelp.Instance.isLoadingOrDispoing)
        {
            return;
        }
        if (gesture.pickedObject == gameObject)
        {
            int count = TSingleton<FingerManager>.Me.GetFingerRefCount("JoystickRight");
            if (count >= 2)
            {
                Debug.LogErrorFormat("finger ref count:{0}", count);
                return;
            }
            // If another object is selected, this tap only closes its extent and clears the
            // selection.
            if (lastSelect != null && lastSelect != gameObject)
            {
                UtilToolFunction.CloseExtent(false);
                lastSelect = null;
                return;
            }
            if (null != Scene3D.Me)
            {
                Scene3D.Me.ScaleAnimator();
            }
            BaseTag commentTag = CoreUtility.FindInParents<BaseTag>(gameObject);
            // No extent is shown when the tag belongs to Util.SpecialEntity.
            if (null != commentTag && commentTag.gameObject != Util.SpecialEntity)
            {
                UtilToolFunction.ShowExtent(commentTag.gameObject, gameObject);
                EditorTool.Instance.InitCommentData(commentTag.ID);
            }
        }
    }
}
