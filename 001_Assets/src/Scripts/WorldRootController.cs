/*
 * Keeps a singleton root that survives scene loads and can isolate one child.
 * ExceptCurrentHideOther deactivates the other active children and limits EasyTouch picking to the
 * SelectedEntity layer through the entity camera, saving the previous state in its fields.
 * RecoveryHideTransform restores that saved picking state and reactivates the recorded children,
 * so the two calls must be paired in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using com.welvilin;

public class WorldRootController : MonoBehaviour {
	#region static
	private static WorldRootController ms_instance = null;
	public static WorldRootController Me {
		get {
			return ms_instance;
		}
	}

	private void Awake() {
		// The most recent Awake takes the static instance.
		ms_instance = this;
		DontDestroyOnLoad(this.gameObject);
	}

    // Use this for initialization
    void Start()
    {
        Util.MainRootObj.SetActive(false);
    }

    private void OnDestroy() {
		ms_instance = null;
	}
	#endregion

    /// <summary>
    /// Holds the names, not references, of the children that were hidden; RecoveryHideTransform
    /// matches children by name.
    /// </summary>
    private List<string> hideTransformName = new List<string>();
    private List<ECamera> hideCamera = new List<ECamera>();
    private int maskLay;
    public void ExceptCurrentHideOther(string except)
    {
        hideTransformName.Clear();
        hideCamera.Clear();

        foreach (Transform child in transform)
        {
            if (child.name != except)
            {
                if (child.gameObject.activeSelf)
                {
                    hideTransformName.Add(child.name);
                    child.gameObject.SetActive(false);
                }
            }
            else
            {
                EasyTouch et = EasyTouch.instance;
                if (null != et)
                {
                    maskLay = (int)et.pickableLayers3D;
                    et.pickableLayers3D = 0;
                    // Clearing the mask first means the OR leaves only the SelectedEntity layer
                    // pickable; the previous mask is kept in maskLay.
                    et.pickableLayers3D = (1 << LayerMask.NameToLayer("SelectedEntity")) | ((int)et.pickableLayers3D);
                    // The current touch cameras are set aside in hideCamera and replaced by the
                    // entity camera when it exists.
                    hideCamera.AddRange(et.touchCameras);
                    et.touchCameras.Clear();
                    if (null != Util.EntityCameraObject)
                    {
                        Camera ec = Util.EntityCameraObject.GetComponent<Camera>();
                        if (null != ec)
                        {
                            ECamera e = new ECamera(ec, false);
                            et.touchCameras.Add(e);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 恢复被隐藏的transform
    /// </summary>
    public void RecoveryHideTransform()
    {
        EasyTouch et = com.welvilin.SingletonMonoBehaviour<EasyTouch>.Instance;
        if (null != et)
        {
            // Without an earlier ExceptCurrentHideOther, maskLay is 0 and hideCamera is empty, so
            // this leaves no pickable layers and no touch cameras.
            et.pickableLayers3D = maskLay;
            et.touchCameras.Clear();
            et.touchCameras.AddRange(hideCamera);
            hideCamera.Clear();
        }
        else
            throw new System.Exception("can not recover easy touch!");
        foreach (Transform child in transform)
        {
            // Matching by name also reactivates any child with a recorded name that was already
            // inactive before the hide.
            if (hideTransformName.Contains(child.name))
            {
                child.gameObject.SetActive(true);
            }
        }
        hideTransformName.Clear();
    }



}
