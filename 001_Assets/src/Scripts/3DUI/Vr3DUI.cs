/*
 * Scene-wide hub for the VR 3D UI. Awake publishes the instance in the static Me, and Start shows
 * the Vr3DUI/gogo and Vr3DUI/QuickGoSpace objects. The public button methods switch
 * FollowCemeraCenterCross.current_state between FreeSelecting, EntitySelecting and
 * ReplaceEntitySelecting while showing or hiding the Vr3DUI/entity menu. Opening and closing run
 * as coroutines that wait for the end of the frame before changing anything.
 */
using UnityEngine;
using System.Collections;

public class Vr3DUI : MonoBehaviour {
	public static Vr3DUI Me = null;

	private GameObject mojingVrHead;

	void Awake(){
		// Each instance overwrites Me on Awake, so with several instances the last one to wake is
		// the one reachable.
		Me = this;
	}

	void Start () {
		GameObject goBtn = CoreUtility.findGameObject (Util.UIRootObject, "Vr3DUI/gogo");
		if (null != goBtn) {
			goBtn.SetActive(true);
		}
		GameObject quickGoObj = CoreUtility.findGameObject (Util.UIRootObject, "Vr3DUI/QuickGoSpace");
		if (null != quickGoObj) {
			quickGoObj.SetActive(true);
		}
	}
	
	void Update () {
		// Keypad 9 is a keyboard shortcut that closes entity selection.
		if (Input.GetKeyDown(KeyCode.Keypad9))
		{
			ClossVrSelectEntityStatesBtn();
		}
	}

	public void OpenVrSelectEntityStatesBtn(GameObject subEntity){
		StartCoroutine (OpenVrSelectEntityStates (subEntity));
	}
	
	public void ClossVrSelectEntityStatesBtn(){
		StartCoroutine (ClossVrSelectEntityStates ());
	}

	IEnumerator OpenVrSelectEntityStates(GameObject subEntity){
		// The state change and menu activation land only after all of this frame's updates and
		// rendering have run.
		yield return new WaitForEndOfFrame();
		FollowCemeraCenterCross.current_state = FollowCemeraCenterCross.InWhichVROperatePattern.EntitySelecting;
		BaseTag btag = CoreUtility.FindInParents<BaseTag> (subEntity);
		if (null != btag) {
			GameObject entityBtn = CoreUtility.findGameObject (Util.UIRootObject, "Vr3DUI/entity");
			if (null != entityBtn) {
				// Unlike RayCastMe, the entity menu is still shown for Util.SpecialEntity; only
				// its extent display is skipped.
				if(btag.gameObject != Util.SpecialEntity){
					UtilToolFunction.ShowExtent (btag.gameObject,subEntity);
				}
				if(!entityBtn.activeSelf){
					entityBtn.SetActive(true);
				}
				entityBtn.SetActive (true);
			}
		}
	}
	
	IEnumerator ClossVrSelectEntityStates(){
		yield return new WaitForEndOfFrame();
		FollowCemeraCenterCross.current_state = FollowCemeraCenterCross.InWhichVROperatePattern.FreeSelecting;
		UtilToolFunction.CloseExtent (false);
		GameObject entityBtn = CoreUtility.findGameObject(Util.UIRootObject, "Vr3DUI/entity");
		entityBtn.SetActive (false);
	}



	void MenuVisualPosition(GameObject subObject,GameObject parentObject){
		// Places Vr3DUI/icon at the top-right bound offset of subObject within parentObject, then
		// turns it to face along the head's view once the head is found.
		Vector3 meshBoundsCenter = UtilToolFunction.MeshBoundOffsetPosition (subObject,parentObject,UtilToolFunction.OffsetEntity.TopRight);
		Vector3 meshBoundsCenterPosition;
		meshBoundsCenterPosition = meshBoundsCenter;
		Vector3[] imageBuff = UtilToolFunction.MeshBoundOffsetList (subObject, parentObject, UtilToolFunction.OffsetEntity.ButtomRotationPosition);
		GameObject icon = CoreUtility.findGameObject (Util.UIRootObject, "Vr3DUI/icon");
		if(!icon.activeSelf){
			icon.SetActive(true);
		}
		icon.transform.position = meshBoundsCenterPosition;
		if(null == mojingVrHead){
			mojingVrHead = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead");
		}
		if (null != mojingVrHead) {
			icon.transform.LookAt(icon.transform.position + mojingVrHead.transform.forward,mojingVrHead.transform.up);
		}
	}


	public void ReplaceVrEntityEventBtn(){
		// Runs immediately, unlike the coroutine-based open and close, and does not touch the
		// extent display.
		FollowCemeraCenterCross.current_state = FollowCemeraCenterCross.InWhichVROperatePattern.ReplaceEntitySelecting;
		GameObject reEntityBtn = CoreUtility.findGameObject(Util.UIRootObject, "Vr3DUI/entity");
		if (null != reEntityBtn) {
			reEntityBtn.SetActive(true);
		}
	}
}
