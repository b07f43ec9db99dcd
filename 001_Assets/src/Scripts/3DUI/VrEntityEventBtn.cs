/*
 * Drives the per-entity action menu (Replace, Move_Rotation, Remove and the parent's close_menu)
 * for the selection held in Util.SpecialSubObj and Util.SpecialEntity. Each time it is enabled, it
 * positions itself through FollowCemeraCenterCross.Me.ShowVisualEntity and listens for completed
 * gazes. Each matched button starts a coroutine that waits for the end of the frame, sets
 * FollowCemeraCenterCross.current_state, and then shows or hides parts of the menu. Replace and
 * Move_Rotation hide the three action buttons; exit restores them and hides the menu, while remove
 * destroys the entity and hides the menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class VrEntityEventBtn : MonoBehaviour {
	public Transform sourceObject;
	float distance;
	float offsetHorizotalAngle;


	GameObject replaceBtn;
	GameObject move_rotationBtn;
	GameObject removeBtn;
	GameObject exitBtn;
	GameObject replaceView;

	/// <summary>
	/// Start runs after the first OnEnable, so on that first enable exitBtn and replaceView are
	/// still null; the null checks in OnEnable cover that call.
	/// </summary>
	void Start () {
		distance = 1.55f;
		offsetHorizotalAngle = -20f;
		if (null == sourceObject) {
			// Without an assigned sourceObject, the VR head is found by path; distance and
			// offsetHorizotalAngle are fixed here for LookCameraUpdate.
			GameObject obj = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead");
			if(null != obj){
				sourceObject = obj.transform;
			}
		}

		replaceBtn = CoreUtility.findGameObject(this.gameObject, "Replace");
		move_rotationBtn = CoreUtility.findGameObject (this.gameObject, "Move_Rotation");
		removeBtn = CoreUtility.findGameObject (this.gameObject, "Remove");

		// close_menu is a sibling under this object's parent, so it is looked up from the parent
		// and toggled together with this menu in OnEnable and OnDisable.
		exitBtn = CoreUtility.findGameObject (this.gameObject.transform.parent.gameObject, "close_menu");
		exitBtn.SetActive (true);

		replaceView = CoreUtility.findGameObject (this.gameObject, "ReplaceView");
	}

	void Set3DUIPosition(Transform tran){
		if(tran.tag == "OnWall"){
			
		}else if(tran.tag == "OnCeiling"){
			
		}else if(null != Util.SpecialSubObj && null != Util.SpecialEntity){
			Vector3 meshBoundExtentsSize = UtilToolFunction.MeshBoundExtentsSize(Util.SpecialSubObj,Util.SpecialEntity);
			Debug.LogErrorFormat("extents_size:{0},{1},{2}",meshBoundExtentsSize.x,meshBoundExtentsSize.y,meshBoundExtentsSize.z);
		}
	}

	void OnEnable () {
		if (null != exitBtn) {
			exitBtn.SetActive (true);
		}
		if (null != replaceView) {
		}
		// Re-anchors the menu at the TopRight bound offset of the current selection on each
		// enable.
		FollowCemeraCenterCross.Me.ShowVisualEntity (Util.SpecialSubObj, Util.SpecialEntity,this.gameObject, UtilToolFunction.OffsetEntity.TopRight);
		FollowCemeraCenterCross.On_RayCastCompleteAnimator += new FollowCemeraCenterCross.RayCastCompleteAnimator (FollowCemeraCenterCross_On_RayCastCompleteAnimator);
	}

	void OnDisable () {
		exitBtn.SetActive (false);
		FollowCemeraCenterCross.On_RayCastCompleteAnimator -= new FollowCemeraCenterCross.RayCastCompleteAnimator (FollowCemeraCenterCross_On_RayCastCompleteAnimator);
	}

	private void FollowCemeraCenterCross_On_RayCastCompleteAnimator(RayCastInfo rayInfo){
		// The comparisons use the GameObjects cached in Start; the first matching button wins, and
		// any other object is ignored.
		if (rayInfo.currentRayCastObject == replaceBtn) {
			StartCoroutine(ReplaceVrEntityEventBtn());
		}else if (rayInfo.currentRayCastObject == move_rotationBtn) {
			StartCoroutine (RotationOrMoveVrEntityEventBtn());
		}else if (rayInfo.currentRayCastObject == removeBtn) {
			StartCoroutine (RemoveVrEntityEventBtn());
		}else if(rayInfo.currentRayCastObject == exitBtn){
			Debug.LogErrorFormat ("rayInfo.currentRayCastObject,{0}", "exitBtn");
			StartCoroutine (ExitVrEntityEventBtn());
		}
	}

	public IEnumerator RotationOrMoveVrEntityEventBtn(){
		yield return new WaitForEndOfFrame();
		FollowCemeraCenterCross.current_state = FollowCemeraCenterCross.InWhichVROperatePattern.RotationOrMoveEntitySelecting;
		replaceBtn.SetActive (false);
		move_rotationBtn.SetActive (false);
		removeBtn.SetActive (false);
		if (null != Util.SpecialSubObj && null != Util.SpecialEntity) {
			// The selected sub-object gets a VrMoveEntity component only when both the sub-object
			// and its entity are set.
			Util.SpecialSubObj.AddComponent<VrMoveEntity>();
		}
	}

	public void ExitVrEntityEventBtnExtextCall(){
		StartCoroutine (ExitVrEntityEventBtn ());
	}

	public IEnumerator ExitVrEntityEventBtn(){
		yield return new WaitForEndOfFrame();
		FollowCemeraCenterCross.current_state = FollowCemeraCenterCross.InWhichVROperatePattern.FreeSelecting;
		UtilToolFunction.CloseExtent (false);
		// Deactivating this object runs OnDisable, which hides close_menu and unsubscribes. The
		// lines after it still run in this step because no yield follows, so the next opening
		// starts with all buttons shown.
		this.gameObject.SetActive (false);
		replaceView.SetActive (false);

		replaceBtn.SetActive (true);
		move_rotationBtn.SetActive (true);
		removeBtn.SetActive (true);
	}

	public IEnumerator RemoveVrEntityEventBtn(){
		yield return new WaitForEndOfFrame();
		if (null != Util.SpecialEntity) {
			// The whole Util.SpecialEntity is destroyed, not just the sub-object; the state reset
			// and extent close below run even when nothing was selected.
			UtilToolFunction.DestroyEntity(Util.SpecialEntity,true);
		}
		FollowCemeraCenterCross.current_state = FollowCemeraCenterCross.InWhichVROperatePattern.FreeSelecting;
		UtilToolFunction.CloseExtent (false);
		this.gameObject.SetActive (false);
	}

	public void ReplaceVrEntityEventBtnCall(){
		StartCoroutine (ReplaceVrEntityEventBtn ());
	}

	public IEnumerator ReplaceVrEntityEventBtn(){
		yield return new WaitForEndOfFrame();
		FollowCemeraCenterCross.current_state = FollowCemeraCenterCross.InWhichVROperatePattern.ReplaceEntitySelecting;
		if (null != replaceView) {
			replaceView.SetActive(true);
		}
		replaceBtn.SetActive (false);
		move_rotationBtn.SetActive (false);
		removeBtn.SetActive (false);
	}




	//***************设置位置***************//
	void LookCameraUpdate(){
		if (Input.GetKeyDown(KeyCode.Keypad7)&& null != sourceObject && distance != 0)
		{
			// Keypad 7 snaps the menu to distance (1.55) in front of sourceObject, yawed by
			// offsetHorizotalAngle (-20 degrees) about the source's own up axis.
			Quaternion r = sourceObject.transform.rotation * Quaternion.Euler (new Vector3 (0, offsetHorizotalAngle, 0));
			this.transform.position = sourceObject.transform.position + r * Vector3.forward * distance;
		}

		if (Input.GetKeyDown(KeyCode.Keypad6))
		{
			UtilToolFunction.CloseExtent(false);
		}
		// Runs on every call regardless of keys, re-aiming the menu from the eye.
		RoationVrUI (sourceObject,this.transform);
	}
	
	/// <summary>
	/// Turns targetObject so that its forward and up match sourceObject's, making it face the same
	/// way as the eye.
	/// </summary>
	public void DirectionAndDistance(Transform sourceObject,float distance,Transform targetObject,float offsetHorizotalAngle){
		//以眼睛为源
		targetObject.LookAt(targetObject.position + sourceObject.forward, sourceObject.up);
	}
	
	//眉心原点
	public void RoationVrUI(Transform sourceObject,Transform targetObject){
		GameObject centerEye = CoreUtility.findGameObject (Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead/Main Camera");
		GameObject ali = CoreUtility.findGameObject(targetObject.gameObject, "center");
		// Points the target's forward along the direction from the head's Main Camera to the
		// target's center child, keeping world up.
		targetObject.LookAt (targetObject.position + (ali.transform.position - centerEye.transform.position),Vector3.up);
	}
}
