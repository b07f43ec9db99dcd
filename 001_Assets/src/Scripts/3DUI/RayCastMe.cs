/*
 * Lets a scene object react when FollowCemeraCenterCross finishes its gaze animation on it. While
 * enabled, the component subscribes to the static ray-cast events. When the completed object is
 * its own transform, it switches the global pointer state to EntitySelecting, shows the extent of
 * the owning BaseTag entity and activates the Vr3DUI/entity menu. ClossVrSelectEntityStates
 * reverses this: it returns the state to FreeSelecting, closes the extent and hides that menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class RayCastMe : MonoBehaviour {

	void OnEnable(){
		// The events are static and outlive this component, so each handler added here is removed
		// again in OnDisable; removal matches by method and target, so a fresh delegate instance
		// works.
		FollowCemeraCenterCross.On_RayCastStart += new FollowCemeraCenterCross.RayCastStart (FollowCemeraCenterCross_On_RayCastStart);
		FollowCemeraCenterCross.On_RayCastLong += new FollowCemeraCenterCross.RayCastEnd (FollowCemeraCenterCross_On_RayCastLong);
		FollowCemeraCenterCross.On_RayCastEnd += new FollowCemeraCenterCross.RayCastEnd (FollowCemeraCenterCross_On_RayCastEnd);
		FollowCemeraCenterCross.On_RayCastCompleteAnimator += new FollowCemeraCenterCross.RayCastCompleteAnimator (FollowCemeraCenterCross_On_RayCastCompleteAnimator);
	}

	void OnDisable(){
		FollowCemeraCenterCross.On_RayCastStart -= new FollowCemeraCenterCross.RayCastStart (FollowCemeraCenterCross_On_RayCastStart);
		FollowCemeraCenterCross.On_RayCastLong -= new FollowCemeraCenterCross.RayCastEnd (FollowCemeraCenterCross_On_RayCastLong);
		FollowCemeraCenterCross.On_RayCastEnd -= new FollowCemeraCenterCross.RayCastEnd (FollowCemeraCenterCross_On_RayCastEnd);
		FollowCemeraCenterCross.On_RayCastCompleteAnimator -= new FollowCemeraCenterCross.RayCastCompleteAnimator (FollowCemeraCenterCross_On_RayCastCompleteAnimator);
	}

	private void FollowCemeraCenterCross_On_RayCastCompleteAnimator(RayCastInfo rayInfo){
		// Every subscriber receives every ray event, so each handler reacts only when the hit
		// object is this very transform.
		if (rayInfo.currentRayCastObject.transform == this.transform) {
			Debug.LogErrorFormat ("complete, {0}", rayInfo.currentRayCastObject.name);
			OpenVrSelectEntityStates ();
		}
	}
	
	private void FollowCemeraCenterCross_On_RayCastEnd(RayCastInfo rayInfo){
		if (rayInfo.currentRayCastObject.transform == this.transform) {
		}
	}

	private void FollowCemeraCenterCross_On_RayCastLong(RayCastInfo rayInfo){
		if (rayInfo.currentRayCastObject.transform == this.transform) {
		}
	}

	private void FollowCemeraCenterCross_On_RayCastStart(RayCastInfo rayInfo){
		if (rayInfo.currentRayCastObject.transform == this.transform) {
		}
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void OpenVrSelectEntityStates(){
		FollowCemeraCenterCross.current_state = FollowCemeraCenterCross.InWhichVROperatePattern.EntitySelecting;
		BaseTag btag = CoreUtility.FindInParents<BaseTag> (this.gameObject);
		// The state has already been set to EntitySelecting above, even when no BaseTag is found
		// among the parents or the entity is Util.SpecialEntity and nothing is shown.
		if (null != btag && btag.gameObject != Util.SpecialEntity) {
			UtilToolFunction.ShowExtent (btag.gameObject,this.gameObject);
			GameObject entityBtn = CoreUtility.findGameObject(Util.UIRootObject, "Vr3DUI/entity");
			entityBtn.SetActive (true);
		}
	}
	
	public void ClossVrSelectEntityStates(){
		FollowCemeraCenterCross.current_state = FollowCemeraCenterCross.InWhichVROperatePattern.FreeSelecting;
		UtilToolFunction.CloseExtent (false);
		GameObject entityBtn = CoreUtility.findGameObject(Util.UIRootObject, "Vr3DUI/entity");
		entityBtn.SetActive (false);
	}

}
