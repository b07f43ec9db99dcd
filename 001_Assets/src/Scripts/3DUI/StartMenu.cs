/*
 * Keeps a gaze-selectable start menu floating in front of the VR head. Completed gazes on its
 * replace_menu and detail_menu children open the Vr3DUI/ReplaceView or Vr3DUI/DetailView panel.
 * AwakeEntityMenu resets the layout values, records the head's starting pitch and places the menu.
 * LookCamera is registered with the global timer while this component is enabled; it turns the
 * menu to face along the head's view and calls StartForwardAngle. StartForwardAngle lerps the menu
 * toward a point tilted off the head's forward axis, shifts it sideways while the head turns
 * inside a narrow band, and fades its materials as the tilt grows.
 */
using UnityEngine;

public class StartMenu : MonoBehaviour {
	/// <summary>
	/// These are public, but AwakeEntityMenu writes these same defaults back, so inspector values
	/// only last until that call.
	/// </summary>
	public float offsetAngle = -40f;
	public float offsetDistance = 1.7f;
	public float menuVerticalAngle = 15f;
	public float menuHorizolAngle = 10f;

	GameObject replaceObject;
	GameObject detailObject;

	GameObject start_menu;
	GameObject mojingVrHead;

	/// <summary>
	/// Sideways shift along the menu's right axis, kept within ±menuHorizolAngle*0.04 (±0.4 with
	/// the default 10).
	/// </summary>
	public float currentHorizolOffsetDistance;
	/// <summary>
	/// Accumulated yaw change while inside the vertical band, clamped to ±menuHorizolAngle;
	/// horizolOffsetAngle holds the last yaw in -180..180, with 0 read as "not yet taken".
	/// </summary>
	private float sumHorizolOffsetAngle;
	private float horizolOffsetAngle;
	/// <summary>
	/// Head pitch at the moment AwakeEntityMenu ran, mapped into -180..180; LookCamera measures
	/// pitch change against it.
	/// </summary>
	public float cameraStartHorizoltal;

	MeshRenderer[] start_menu_MeshRender;

	void Awake(){
		replaceObject = CoreUtility.findGameObject (this.gameObject, "replace_menu");
		detailObject = CoreUtility.findGameObject (this.gameObject, "detail_menu");
	}
	void OnEnable(){
		FollowCemeraCenterCross.On_RayCastStart += new FollowCemeraCenterCross.RayCastStart (FollowCemeraCenterCross_On_RayCastStart);
		FollowCemeraCenterCross.On_RayCastCompleteAnimator += new FollowCemeraCenterCross.RayCastCompleteAnimator (FollowCemeraCenterCross_On_RayCastCompleteAnimator);
		// The timer singleton may not exist yet; in that case LookCamera is not registered and the
		// menu is only placed by AwakeEntityMenu.
		if (null != TSingletonX<UtilGlobalTimer>.Me) {
			TSingletonX<UtilGlobalTimer>.Me.AddTimer (0.020f, LookCamera);
		}
	}

	void OnDisable(){
		FollowCemeraCenterCross.On_RayCastStart -= new FollowCemeraCenterCross.RayCastStart (FollowCemeraCenterCross_On_RayCastStart);
		FollowCemeraCenterCross.On_RayCastCompleteAnimator -= new FollowCemeraCenterCross.RayCastCompleteAnimator (FollowCemeraCenterCross_On_RayCastCompleteAnimator);
		if (null != TSingletonX<UtilGlobalTimer>.Me) {
			TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(LookCamera);
		}
	}

	void FollowCemeraCenterCross_On_RayCastStart(RayCastInfo rayInfo){
		if (rayInfo.currentRayCastObject == this.transform) {
			Debug.LogErrorFormat ("FollowCemeraCenterCross_On_RayCastStart,{0}", rayInfo.currentRayCastObject.name);
		}
	}

	void FollowCemeraCenterCross_On_RayCastCompleteAnimator(RayCastInfo rayInfo){
		if (rayInfo.currentRayCastObject == replaceObject) {
			ReplaceBtnView();
		}else if (rayInfo.currentRayCastObject == detailObject) {
			DetailBtnView();
		}
	}

	void ReplaceBtnView(){
		VrPlayerController vpcBtn = CoreUtility.findGameObjectComponent<VrPlayerController> (Util.UIRootObject, "Vr3DUI/gogo");
		if (null != vpcBtn) {
			vpcBtn.StartOrStopWalkOperate (false);
		}
		if (null != FollowCemeraCenterCross.Me) {
			FollowCemeraCenterCross.Me.CurrentParaInt = 0;
		}
		GameObject replaceViewBtn = CoreUtility.findGameObject (Util.UIRootObject, "Vr3DUI/ReplaceView");
		if (null != replaceViewBtn) {
			replaceViewBtn.SetActive(true);
		}
		// Deactivating this menu runs OnDisable, which unsubscribes both handlers and removes the
		// LookCamera timer.
		this.gameObject.SetActive (false);
     }

	void DetailBtnView(){
		VrPlayerController vpcBtn = CoreUtility.findGameObjectComponent<VrPlayerController> (Util.UIRootObject, "Vr3DUI/gogo");
		if (null != vpcBtn) {
			vpcBtn.StartOrStopWalkOperate (false);
		}
		if (null != FollowCemeraCenterCross.Me) {
			FollowCemeraCenterCross.Me.CurrentParaInt = 0;
		}
		GameObject detailViewBtn = CoreUtility.findGameObject (Util.UIRootObject, "Vr3DUI/DetailView");
		if (null != detailViewBtn) {
			detailViewBtn.SetActive (true);
		}
		this.gameObject.SetActive (false);
	}

	public void AwakeEntityMenu(){
		// The head and start_menu are looked up once and cached; LookCamera does nothing until
		// this method has found the head.
		if (null == mojingVrHead) {
			mojingVrHead = CoreUtility.findGameObject (Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead");
		}

		if (null == start_menu) {
			start_menu = CoreUtility.findGameObject (Util.UIRootObject, "Vr3DUI/start_menu");
		}
		start_menu.SetActive (true);

		GameObject replaceViewBtn = CoreUtility.findGameObject (Util.UIRootObject, "Vr3DUI/ReplaceView");
		if (null != replaceViewBtn) {
			replaceViewBtn.SetActive(false);
		}
		GameObject detailViewBtn = CoreUtility.findGameObject (Util.UIRootObject, "Vr3DUI/DetailView");
		if (null != detailViewBtn) {
			detailViewBtn.SetActive(false);
		}
		offsetAngle = -40f;
		offsetDistance = 1.7f;
		menuVerticalAngle = 15f;
		menuHorizolAngle = 10f;
		StartForwardAngle (offsetAngle, offsetDistance);

		// Euler x is reported in 0..360, so values above 180 are shifted down: a pitch of 350
		// becomes -10.
		if (mojingVrHead.transform.rotation.eulerAngles.x > 180f) {
			cameraStartHorizoltal = mojingVrHead.transform.rotation.eulerAngles.x-360f;
		} else {
			cameraStartHorizoltal = mojingVrHead.transform.rotation.eulerAngles.x;
		}
	}

	void LookCamera(){
		if (null != mojingVrHead) {
			if (null != start_menu) {
				start_menu.transform.LookAt(start_menu.transform.position + mojingVrHead.transform.forward, mojingVrHead.transform.up);
			}
			if (mojingVrHead.transform.rotation.eulerAngles.x > 180f) {
				// Example: start pitch -10 and current eulerAngles.x 355 (that is, -5) give angle
				// = -40 - 2*(-5 - (-10)) = -50, so each degree of pitch change moves the tilt two
				// degrees the other way.
				StartForwardAngle (offsetAngle-2f*(mojingVrHead.transform.rotation.eulerAngles.x-360f-cameraStartHorizoltal), offsetDistance);
			} else {
				StartForwardAngle (offsetAngle-2f*(mojingVrHead.transform.rotation.eulerAngles.x-cameraStartHorizoltal), offsetDistance);
			}
		}
	}

	void StartForwardAngle (float angle, float distance) {

		// Sideways drift is only tracked while |angle| is within menuVerticalAngle (15 by
		// default); outside that band the tracking resets and the shift eases back toward zero.
		if (Mathf.Abs (angle) <= menuVerticalAngle) {
			// The first call inside the band takes the current yaw as reference, so that call adds
			// 0 to the sum.
			if(horizolOffsetAngle==0){
				horizolOffsetAngle = mojingVrHead.transform.rotation.eulerAngles.y;
				if(horizolOffsetAngle>180f){
					horizolOffsetAngle -= 360;
				}
			}
			if (mojingVrHead.transform.rotation.eulerAngles.y > 180f) {
				sumHorizolOffsetAngle += mojingVrHead.transform.rotation.eulerAngles.y - 360 - horizolOffsetAngle;
				horizolOffsetAngle = mojingVrHead.transform.rotation.eulerAngles.y - 360;
			} else {
				sumHorizolOffsetAngle += mojingVrHead.transform.rotation.eulerAngles.y - horizolOffsetAngle;
				horizolOffsetAngle = mojingVrHead.transform.rotation.eulerAngles.y;
			}
			
			sumHorizolOffsetAngle = Mathf.Clamp (sumHorizolOffsetAngle, -menuHorizolAngle, menuHorizolAngle);
			// Example: turning 5 degrees of yaw gives a sum of 5 and a shift of -0.2; the clamp
			// stops the sum at ±10, which is a shift of ±0.4.
			currentHorizolOffsetDistance = -sumHorizolOffsetAngle * 0.04f;
		} else {
			horizolOffsetAngle = 0;
			sumHorizolOffsetAngle = 0;
			currentHorizolOffsetDistance = Mathf.Lerp (currentHorizolOffsetDistance, 0f, 4f * Time.deltaTime);
		}
		currentHorizolOffsetDistance = Mathf.Clamp (currentHorizolOffsetDistance, -menuHorizolAngle * 0.04f, menuHorizolAngle * 0.04f);;

		// Head rotation followed by a local tilt of angle degrees about X; r * forward * distance
		// is then the target point relative to the head.
		Quaternion r = mojingVrHead.transform.rotation * Quaternion.Euler (new Vector3 (angle, 0, 0));

		if (null != start_menu) {
			// Lerping by 10*deltaTime covers only part of the gap on each call, so the menu trails
			// the head instead of snapping to it.
			start_menu.transform.position = Vector3.Lerp(start_menu.transform.position, mojingVrHead.transform.position + r * Vector3.forward * distance+ start_menu.transform.right*currentHorizolOffsetDistance,10*Time.deltaTime);

			// The renderers are gathered on first use and cached; children added to start_menu
			// later are not picked up.
			if(start_menu_MeshRender==null){
				start_menu_MeshRender = start_menu.GetComponentsInChildren<MeshRenderer>();
			}



			for(int i = 0; i < start_menu_MeshRender.Length; ++i){
				Color cTemp = start_menu_MeshRender[i].material.GetColor("_ColorTint");
				float absAngle = Mathf.Abs(angle);
				float absOffsetAngle = Mathf.Abs(offsetAngle);
				if(absAngle <= 5){
					start_menu_MeshRender[i].material.SetColor("_ColorTint",new Color(cTemp.r,cTemp.g,cTemp.b,1));
				}
				else{
					// Alpha falls linearly from 1 at |angle| 5 to 0.5 at |angle| = |offsetAngle|.
					// With offsetAngle -40 and angle -22.5, f = 1 - 17.5*(0.5/35) = 0.75; it keeps
					// falling past |offsetAngle|.
					float f = 1 - (absAngle-5)*(0.5f/(absOffsetAngle-5));
					start_menu_MeshRender[i].material.SetColor("_ColorTint",new Color(cTemp.r,cTemp.g,cTemp.b, f));
				}
			}
		}
	}
}
