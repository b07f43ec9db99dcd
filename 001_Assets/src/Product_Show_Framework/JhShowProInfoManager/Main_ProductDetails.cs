// The product-details panel: keeps whether the shown product is in the user's collection (from the bridge's collect-state answer).
using Oblavel;
using UnityEngine;

public class Main_ProductDetails : MonoBehaviour
{
    private static Main_ProductDetails ms_instance;

    public CollectStateOption ThisCollectState = CollectStateOption.unknown;

    public static Main_ProductDetails GetInstance()
    {
        if (null == ms_instance)
        {
            // Falls back to a scene search when called before Awake has set the instance.
            ms_instance = FindObjectOfType<Main_ProductDetails>();
        }
        return ms_instance;
    }

    void Awake()
    {
        ms_instance = this;
        TbServerBridge._onGetCollectState += OnGetCollectState;
    }

    void OnDestroy()
    {
        // Unsubscribes so that the static event no longer calls this destroyed component.
        TbServerBridge._onGetCollectState -= OnGetCollectState;
    }

    private void OnGetCollectState(RequestState reqState, TbAbsoluteData.ErrType err, string msg, CollectStateOption state)
    {
        // The state is kept only when both the request and the server's error code report success;
        // any other answer resets it to unknown.
        ThisCollectState = reqState == RequestState.Succeed && err == TbAbsoluteData.ErrType.AccessSucceed ? state : CollectStateOption.unknown;
    }
}
