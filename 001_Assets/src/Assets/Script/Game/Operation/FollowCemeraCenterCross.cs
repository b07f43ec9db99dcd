/*
 * Drives the VR gaze cursor by casting a ray each frame, up to 6 units along the head camera's
 * forward axis, and timing how long the gaze dwells on one collider. Hits on the VrUI layer go
 * through HandleRayCast, which sets the cursor Animators' FucusConvert integer, records the hover
 * in ani_key_value and raises the start, long and end events. Clip-end animation events added in
 * Start call CompleteAnimation, which reads that record back. Hits on Entity or SelectedEntity
 * while current_state is FreeSelecting fill a progress ring instead, and after constLongTime they
 * open the entity menu through EntityTipUI. All paths share the currentRayCastInfo and raycastHit
 * fields, so raycastHit must be read right after the IsRayCast call that filled it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 视野中心十字光标的更新
/// 十字光标常见的状态：
/// 1、可框选状态
/// 2、可选中状态(已锁定一建筑物)
/// 3、可旋转建筑物状态
/// 4、选择中状态
/// </summary>
public class FollowCemeraCenterCross : MonoBehaviour
{
	/// <summary>
	/// Dwell threshold compared against differences of Util.systemTime1; both progress rings divide
	/// by it, so a dwell of 1.0 shows a half-filled ring and anything above 2.0 counts as a long
	/// gaze.
	/// </summary>
	public const float constLongTime = 2f;

	/// <summary>
	/// Set in Awake, so the last instance to wake is the one stored; Update looks up the waiting
	/// rings through it.
	/// </summary>
	public static FollowCemeraCenterCross Me;

	public enum InWhichVROperatePattern
	{
		/// <summary>
		/// 第一种方式，不带任何东西的自由选取状态。
		/// </summary>
		FreeSelecting = 1,
		/// <summary>
		/// 锁定一实体后的状态
		/// </summary>
		EntitySelecting,
		/// <summary>
		/// 如果是在实体上长按一秒的这种情形
		/// </summary>
		WalkSelecting,
		/// <summary>
		/// 置换的动画及视角变化动画。
		/// </summary>
		ReplaceEntitySelecting,
		/// <summary>
		/// 建筑旋转与平移
		/// </summary>
		RotationOrMoveEntitySelecting
	}

	/// <summary>
	/// Shared by all instances; Update runs the entity dwell timer only while this is
	/// FreeSelecting, and no other value is acted on in this class.
	/// </summary>
	public static FollowCemeraCenterCross.InWhichVROperatePattern current_state = FollowCemeraCenterCross.InWhichVROperatePattern.FreeSelecting;

	public delegate void RayCastStart (RayCastInfo rayInfo);
	public delegate void RayCastEnd (RayCastInfo rayInfo);
	public delegate void RayCastLong (RayCastInfo rayInfo);
	public delegate void RayCastCompleteAnimator (RayCastInfo rayInfo);

	/// <summary>
	/// Raised from HandleRayCast when the gaze lands on a new VrUI collider, after StartAnimation
	/// has set the cursor animation.
	/// </summary>
	public static event RayCastStart On_RayCastStart;
	/// <summary>
	/// Raised when a VrUI hover ends, before the hover fields are cleared, so handlers still see
	/// the object and its timing.
	/// </summary>
	public static event RayCastEnd On_RayCastEnd;
	/// <summary>
	/// Raised once per hover, on the first frame the VrUI dwell exceeds constLongTime;
	/// afterLongTime then blocks further firing until the hover is reset.
	/// </summary>
	public static event RayCastEnd On_RayCastLong;
	/// <summary>
	/// Raised from CompleteAnimation with the hover record stored under the finished clip's name.
	/// </summary>
	public static event RayCastCompleteAnimator On_RayCastCompleteAnimator;
	#region 内部变量

	/// <summary>
	/// 相机的transform变化
	/// </summary>
	private Transform cameraTransform;

	/// <summary>
	/// 虚拟VR头部。
	/// </summary>
	private GameObject mojingVrHead;

	/// <summary>
	/// Second cursor object kept in step with this one: Awake moves it under the VR head and
	/// activates it, and FucusConvert writes also go to its Animator.
	/// </summary>
	public GameObject instanceObject;

	/// <summary>
	/// 默认指向步行状态的参数整型
	/// </summary>
	private int currentParaInt = 0;

	/// <summary>
	/// When true, Update leaves the waiting rings alone on VrUI hits and skips all entity handling
	/// once the gaze is off VrUI; VrUI hovers are still processed.
	/// </summary>
	public bool forbitRay = false;

	/// <summary>
	/// Children named waiting, and their progress Images, under this object and under
	/// instanceObject; looked up on the first entity dwell and then cached.
	/// </summary>
	GameObject waitingObject = null;
	GameObject instanceWaitingObject = null;
	Image progressImage = null;
	Image instanceProgressImage = null;

	private int paraInt;
	private Ray ray;
	private RaycastHit raycastHit;
	/// <summary>
	/// Hover record for the object under the gaze: the object, when the dwell began, the elapsed
	/// time, the last hit point, whether the long gaze fired and whether it is a VrUI hit.
	/// </summary>
	private RayCastInfo currentRayCastInfo;
	public Animator ani;
	private Animator instance_ani;
	#endregion
	/// <summary>
	/// 动画中整型参数
	/// </summary>
	/// <value>The current parameterint.</value>
	public int CurrentParaInt {
		// Value the animators fall back to in EndAnimation when a focus clip is stopped or
		// completes.
		get {
			return currentParaInt;
		}
		set {
			currentParaInt = value;
		}
	}
	/// <summary>
	/// 动画中实时的整型参数
	/// </summary>
	/// <value>The current animation param.</value>
	public int CurrentAnimationParam {
		// Returns 0 when ani is null; reads only ani, while the setter writes both ani and
		// instance_ani.
		get {
			int value = 0;
			if (null != ani) {
				value = ani.GetInteger ("FucusConvert");
			}
			return value;
		}
		set {
			if (null != ani) {
				ani.SetInteger ("FucusConvert", value);
			}
			if (null != instance_ani) {
				instance_ani.SetInteger ("FucusConvert", value);
			}
		}
	}
    /// <summary>
    /// Registers the singleton and moves this cursor and instanceObject under the VR head so they
    /// follow it; cameraTransform stays null if the Main Camera child is missing, yet Update reads
    /// it every frame.
    /// </summary>
    void Awake() {
        Me = this;
        Canvas s = this.gameObject.GetComponent<Canvas>();
        GameObject parent = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead");
        if (null != parent)
        {
            Camera camera = CoreUtility.findGameObjectComponent<Camera>(parent, "Main Camera");
            if (null != camera)
            {
                cameraTransform = camera.transform;
            }
            this.gameObject.transform.SetParent(parent.transform);
            if (null != this.instanceObject)
            {
                this.instanceObject.transform.SetParent(parent.transform);
                this.instanceObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Adds an animation event at the end of each WalkFocus and EntityFocus clip, so reaching the
    /// last frame calls CompleteAnimation with the clip name, which matches the keys StartAnimation
    /// stores in ani_key_value.
    /// </summary>
    void Start()
    {
        if (null == ani)
        {
            ani = this.gameObject.GetComponent<Animator>();
        }
        if (null == instance_ani && null != this.instanceObject)
        {
            instance_ani = instanceObject.GetComponent<Animator>();
        }
        AnimatorClipInfo[] infoList = ani.GetCurrentAnimatorClipInfo(0);
        RuntimeAnimatorController currentAnimatorController = ani.runtimeAnimatorController;
        for (int i = 0; i < currentAnimatorController.animationClips.Length; i++)
        {
            if (currentAnimatorController.animationClips[i].name == "WalkFocus" || currentAnimatorController.animationClips[i].name == "EntityFocus")
            {
                AnimationEvent animEvent = new AnimationEvent();
                // Placed at the clip's length so it fires only when the clip plays through; a
                // hover that ends earlier goes through StopAnimation instead.
                animEvent.time = currentAnimatorController.animationClips[i].length;
                animEvent.functionName = "CompleteAnimation";
                animEvent.stringParameter = currentAnimatorController.animationClips[i].name;
                currentAnimatorController.animationClips[i].AddEvent(animEvent);
            }
        }
    }

    /// <summary>
    /// 以键盘来模拟动画状态参数值
    /// </summary>
    private void SimulateKey()
    {
        // Debug shortcuts: F1 logs the current parameters, and F2 to F5 write -1, 0, 2 and 3 to
        // FucusConvert on both animators, bypassing CurrentParaInt and ani_key_value.
        if(Input.GetKeyDown(KeyCode.F1))
        {
            Debug.LogErrorFormat("current:{0}, FollowCemeraCenterCross.Me.CurrentParaInt:{1}, FollowCemeraCenterCross.Me.CurrentAnimationParam:{2}, FollowCemeraCenterCross.Me.forbitRay:{3}",  ani.GetInteger("FucusConvert"), Me.CurrentParaInt, Me.CurrentAnimationParam, Me.forbitRay);
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            if (null != ani)
            {
                ani.SetInteger("FucusConvert", -1);
            }
            if (null != instance_ani)
            {
                instance_ani.SetInteger("FucusConvert", -1);
            }
        }
        if (Input.GetKeyDown(KeyCode.F3))
        {
            if (null != ani)
            {
                ani.SetInteger("FucusConvert", 0);
            }
            if (null != instance_ani)
            {
                instance_ani.SetInteger("FucusConvert", 0);
            }
        }
        if (Input.GetKeyDown(KeyCode.F4))
        {
            if (null != ani)
            {
                ani.SetInteger("FucusConvert", 2);
            }
            if (null != instance_ani)
            {
                instance_ani.SetInteger("FucusConvert", 2);
            }
        }
        if (Input.GetKeyDown(KeyCode.F5))
        {
            if (null != ani)
            {
                ani.SetInteger("FucusConvert", 3);
            }
            if (null != instance_ani)
            {
                instance_ani.SetInteger("FucusConvert", 3);
            }
        }
    }

    static Dictionary<string, int> ua;
    Dictionary<string, RayCastInfo> ani_key_value = new Dictionary<string, RayCastInfo>();
    void Update() {
        SimulateKey();
        // Rebuilt every frame from the head camera so both raycasts below follow the gaze.
        ray = new Ray(cameraTransform.position, cameraTransform.forward);
        // VrUI is tested first, so a UI element in front takes precedence over an entity behind
        // it.
        if (null != IsRayCast(1 << LayerMask.NameToLayer("VrUI")))
        {
            if (!forbitRay)
            {
                // Any entity ring still showing is set full and hidden when the gaze moves onto
                // UI.
                if (null != waitingObject)
                {
                    if (null != progressImage)
                    {
                        progressImage.fillAmount = 1.0f;
                    }
                    waitingObject.SetActive(false);
                }

                if (null != instanceWaitingObject)
                {
                    if (null != instanceProgressImage)
                    {
                        instanceProgressImage.fillAmount = 1.0f;
                    }
                    instanceWaitingObject.SetActive(false);
                }
            }

            // Marks the hover as UI so that the first frame without a VrUI hit can end it through
            // UnHandleRayCast.
            if (!currentRayCastInfo.isVrUI)
            {
                currentRayCastInfo.isVrUI = true;
            }

            // Colliders whose name ends in Bg still keep the entity ray from running but neither
            // start nor end a hover.
            if (raycastHit.collider.gameObject.name.EndsWith("Bg"))
            {
                return;
            }
            HandleRayCast();
        }
        else
        {
            // True only on the first frame after leaving UI, so the UI hover ends once.
            if(currentRayCastInfo.isVrUI)
            {
                currentRayCastInfo.isVrUI = false;
                UnHandleRayCast();
            }
            // forbitRay stops entity handling here, after any UI hover has already been closed.
            if (forbitRay)
            {
                return;
            }
            // The mask is the union of the two layer bits, since << binds tighter than |; for
            // layers 8 and 9 it would be 256 | 512 = 768. This IsRayCast call overwrites
            // raycastHit from the VrUI test.
            if (null != IsRayCast(1 << LayerMask.NameToLayer("Entity") | 1 << LayerMask.NameToLayer("SelectedEntity")) && current_state == InWhichVROperatePattern.FreeSelecting)
            {
                // Switching objects takes two frames: the first clears the old hover and returns,
                // and the next finds currentRayCastObject null and starts timing the new one.
                if (currentRayCastInfo.currentRayCastObject != raycastHit.collider.gameObject)
                {
                    if (null != currentRayCastInfo.currentRayCastObject)
                    {
                        currentRayCastInfo.rayLongTime = 0f;
                        currentRayCastInfo.startTime = 0f;
                        currentRayCastInfo.afterLongTime = false;
                        currentRayCastInfo.currentRayCastObject = null;
                        currentRayCastInfo.rayPosition = Vector3.zero;
                        return;

                    }
                    currentRayCastInfo.currentRayCastObject = raycastHit.collider.gameObject;
                    currentRayCastInfo.startTime = Util.systemTime1;
                    currentRayCastInfo.rayLongTime = 0;
                    currentRayCastInfo.afterLongTime = false;
                    currentRayCastInfo.rayPosition = raycastHit.point;
                }
                else
                {
                    // same collider 
                    if (!currentRayCastInfo.afterLongTime)
                    {
                        // The dwell restarts when the hit point moves more than 0.05 units between
                        // frames, so the gaze must stay nearly still, not just on the same object.
                        float delta = Vector3.Distance(currentRayCastInfo.rayPosition, raycastHit.point);
                        currentRayCastInfo.rayPosition = raycastHit.point;
                        if(delta > 0.05f)
                        {
                            // reset time
                            currentRayCastInfo.startTime = Util.systemTime1;
                            return;
                        }

                        // Example: startTime 10.0 and systemTime1 11.5 give rayLongTime 1.5, which
                        // fills the ring to 0.75.
                        currentRayCastInfo.rayLongTime = Util.systemTime1 - currentRayCastInfo.startTime;
                        if(null == waitingObject)
                        {
                            // Searched from Me rather than this, so the ring is found under the
                            // singleton's cursor.
                            waitingObject = CoreUtility.findGameObject(Me.gameObject, "waiting");
                        }
                        if(null != waitingObject)
                        {
                            waitingObject.SetActive(true);
                            if (null == progressImage)
                            {
                                progressImage = CoreUtility.findGameObjectComponent<Image>(waitingObject, "progress");
                            }
                            if(null != progressImage)
                            {
                                progressImage.fillAmount = (float)currentRayCastInfo.rayLongTime / FollowCemeraCenterCross.constLongTime;
                            }
                        }
                        
                        if (null == instanceWaitingObject)
                        {
                            instanceWaitingObject = CoreUtility.findGameObject(Me.instanceObject, "waiting");
                        }
                        if (null != instanceWaitingObject)
                        {
                            instanceWaitingObject.SetActive(true);
                            if (null == instanceProgressImage)
                            {
                                instanceProgressImage = CoreUtility.findGameObjectComponent<Image>(instanceWaitingObject, "progress");
                            }
                            if (null != instanceProgressImage)
                            {
                                instanceProgressImage.fillAmount = (float)currentRayCastInfo.rayLongTime / FollowCemeraCenterCross.constLongTime;
                            }
                        }
                        
                        // The comparison is strict, so a dwell of exactly 2.0 waits another frame;
                        // afterLongTime limits EntityTipUI to one call per hover.
                        if (currentRayCastInfo.rayLongTime > FollowCemeraCenterCross.constLongTime)
                        {
                            if (null != waitingObject)
                            {
                                if (null != progressImage)
                                {
                                    progressImage.fillAmount = 1.0f;
                                }
                                waitingObject.SetActive(false);
                            }
                            if (null != instanceWaitingObject)
                            {
                                if (null != instanceProgressImage)
                                {
                                    instanceProgressImage.fillAmount = 1.0f;
                                }
                                instanceWaitingObject.SetActive(false);
                            }

                            currentRayCastInfo.afterLongTime = true;
                            EntityTipUI(currentRayCastInfo.currentRayCastObject);
                        }
                    }
                }
            }
            else
            {
                // With no entity under the gaze, a FucusConvert of -1 (which F2 sets) is reset to
                // 0 on both animators.
                paraInt = ani.GetInteger("FucusConvert");
                if (paraInt == -1)
                {
                    ani.SetInteger("FucusConvert", 0);
                    instance_ani.SetInteger("FucusConvert", 0);
                }
                // Rings are emptied to 0 here, whereas the UI and long-gaze paths leave them at 1.
                if (null != waitingObject)
                {
                    if(waitingObject.activeSelf)
                    {
                        waitingObject.SetActive(false);
                        if (null != progressImage)
                        {
                            progressImage.fillAmount = 0.0f;
                        }
                    }
                }

                if (null != instanceWaitingObject)
                {
                    if(instanceWaitingObject.activeSelf)
                    {
                        instanceWaitingObject.SetActive(false);
                        if (null != instanceProgressImage)
                        {
                            instanceProgressImage.fillAmount = 0.0f;
                        }
                    }
                }



                // Clears the entity hover without raising any event.
                if (null != currentRayCastInfo.currentRayCastObject)
                {
                    currentRayCastInfo.rayLongTime = 0f;
                    currentRayCastInfo.startTime = 0f;
                    currentRayCastInfo.afterLongTime = false;
                    currentRayCastInfo.currentRayCastObject = null;
                    currentRayCastInfo.rayPosition = Vector3.zero;
                }
            }
        }
        
    }

    /// <summary>
    /// Finds the BaseTag on the gazed object or a parent and treats its object as the entity,
    /// skipping Util.SpecialEntity; closes the previous extent before showing one for that entity
    /// and the hit child, then wakes the start menu's entity menu. A null object, or one with no
    /// BaseTag above it, does nothing.
    /// </summary>
    void EntityTipUI(GameObject entity)
    {
        if(null != entity)
        {
            BaseTag bt = entity.GetComponentInParent<BaseTag>();
            if(null != bt)
            {
                if (Util.SpecialEntity == bt.gameObject)
                {
                    return;
                }

                UtilToolFunction.CloseExtent(false);
                UtilToolFunction.ShowExtent(bt.gameObject, entity);

                StartMenu sm = CoreUtility.findGameObjectComponent<StartMenu>(Util.UIRootObject, "Vr3DUI/start_menu");
                if(null != sm)
                {
                    sm.AwakeEntityMenu();
                }
            }
        }
    }

    /// <summary>
    /// Moves enityObject to the offset position from UtilToolFunction.MeshBoundOffsetPosition and
    /// turns its forward axis along the line from the head camera to its center child, so it faces
    /// away from the viewer; returns that position.
    /// </summary>
    public Vector3 ShowVisualEntity(GameObject subObject, GameObject parentObject, GameObject enityObject, UtilToolFunction.OffsetEntity offsetDirect)
    {
        Vector3 vv = UtilToolFunction.MeshBoundOffsetPosition(subObject, parentObject, offsetDirect);
        enityObject.transform.position = vv;
        GameObject mojinghmd = null;
        mojinghmd = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead/Main Camera");
        GameObject center= CoreUtility.findGameObject(enityObject, "center");
        enityObject.transform.LookAt(enityObject.transform.position + (center.transform.position - mojinghmd.transform.position), Vector3.up);
        return vv;
    }
    /// <summary>
    /// Places the shared Vr3DUI/icon at the offset position for subObject, activating it if needed,
    /// and aligns it with the VR head's forward and up axes.
    /// </summary>
    public void MenuVisualPosition(GameObject subObject, GameObject parentObject, UtilToolFunction.OffsetEntity offsetDirect)
    {
        Vector3 pos = UtilToolFunction.MeshBoundOffsetPosition(subObject, parentObject, offsetDirect);
        Vector3 pos2 = pos;
        Vector3[] gvList = UtilToolFunction.MeshBoundOffsetList(subObject, parentObject, UtilToolFunction.OffsetEntity.ButtomRotationPosition);
        // renew the pos
        GameObject icon = CoreUtility.findGameObject(Util.UIRootObject, "Vr3DUI/icon");
        if (!icon.activeSelf)
        {
            icon.SetActive(true);
        }
        icon.transform.position = pos2;

        // The VR head is looked up once and cached in mojingVrHead.
        if (null == mojingVrHead)
        {
            mojingVrHead = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead");
        }
        if (null != mojingVrHead)
        {
            icon.transform.LookAt(icon.transform.position + mojingVrHead.transform.forward, mojingVrHead.transform.up);
        }


    }

    /// <summary>
    /// Hover tracking for VrUI hits, reading raycastHit from Update's VrUI test. A new collider
    /// first ends the old hover (StopAnimation, On_RayCastEnd, reset) and returns, so the new hover
    /// starts on the next frame with StartAnimation and On_RayCastStart. Staying on the same
    /// collider accumulates dwell, with no drift check, until On_RayCastLong fires once.
    /// </summary>
    void HandleRayCast()
    {
        if (currentRayCastInfo.currentRayCastObject != raycastHit.collider.gameObject)
        {
            if (null != currentRayCastInfo.currentRayCastObject)
            {
                StopAnimation(currentRayCastInfo.currentRayCastObject);
                if (null != On_RayCastEnd)
                {
                    On_RayCastEnd(currentRayCastInfo);
                }
                currentRayCastInfo.rayLongTime = 0f;
                currentRayCastInfo.startTime = 0f;
                currentRayCastInfo.afterLongTime = false;
                currentRayCastInfo.currentRayCastObject = null;
                return;
            }
            currentRayCastInfo.currentRayCastObject = raycastHit.collider.gameObject;
            currentRayCastInfo.startTime = Util.systemTime1;
            currentRayCastInfo.rayLongTime = 0;
            currentRayCastInfo.afterLongTime = false;
            StartAnimation(currentRayCastInfo);
            if (null != On_RayCastStart)
            {
                On_RayCastStart(currentRayCastInfo);
            }
        }
        else
        {
            // same collider 
            if (!currentRayCastInfo.afterLongTime)
            {
                currentRayCastInfo.rayLongTime = Util.systemTime1 - currentRayCastInfo.startTime;
                if (currentRayCastInfo.rayLongTime > FollowCemeraCenterCross.constLongTime)
                {
                    currentRayCastInfo.afterLongTime = true;
                    if (null != On_RayCastLong)
                    {
                        On_RayCastLong(currentRayCastInfo);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends any UI hover when the gaze leaves every VrUI collider, restoring the animation and
    /// raising On_RayCastEnd before the fields are cleared.
    /// </summary>
    void UnHandleRayCast()
    {
        if (null != currentRayCastInfo.currentRayCastObject)
        {
            StopAnimation(currentRayCastInfo.currentRayCastObject);
            if (null != On_RayCastEnd)
            {
                On_RayCastEnd(currentRayCastInfo);
            }
            currentRayCastInfo.rayLongTime = 0f;
            currentRayCastInfo.startTime = 0f;
            currentRayCastInfo.afterLongTime = false;
            currentRayCastInfo.currentRayCastObject = null;
            currentRayCastInfo.rayPosition = Vector3.zero;
        }
    }

    

    /// <summary>
    /// Casts the current ray up to 6 units against the given layer mask and returns the hit object
    /// or null; raycastHit is overwritten either way, so callers read it only right after a hit.
    /// </summary>
    GameObject IsRayCast(int layerValue)
    {
        if (Physics.Raycast(ray, out raycastHit, 6.0f, layerValue))
        {
            return raycastHit.collider.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Exposes the shared hover record; a value assigned here becomes the state that Update and
    /// HandleRayCast compare against on the next frame.
    /// </summary>
    public RayCastInfo CurrentRayCastInfo
    {
        get
        {
            return currentRayCastInfo;
        }
        set
        {
            currentRayCastInfo = value;
        }
    }
    /// <summary>
    /// Chooses FucusConvert from the hovered object: 1 with key EntityFocus for the Entity layer, 2
    /// for an object named start-stop-walk, and 3 for anything else. The last two both store under
    /// WalkFocus, so the WalkFocus clip's completion reports either. Storing under a fixed key
    /// replaces any earlier record of the same kind.
    /// </summary>
    void StartAnimation(RayCastInfo ani_info)
    {
        if (ani_info.currentRayCastObject.layer == LayerMask.NameToLayer("Entity"))
        {
            if (null == ani)
            {
                ani = this.gameObject.GetComponent<Animator>();
            }
            if (null != ani)
            {
                ani.SetInteger("FucusConvert", 1);
            }

            if (null == instance_ani)
            {
                instance_ani = this.gameObject.GetComponent<Animator>();
            }
            if (null != instance_ani)
            {
                instance_ani.SetInteger("FucusConvert", 1);
            }


            if (ani_key_value.ContainsKey("EntityFocus"))
            {
                ani_key_value["EntityFocus"] = ani_info;
            }
            else
            {
                ani_key_value.Add("EntityFocus", ani_info);
            }
        }
        else if (ani_info.currentRayCastObject.name == "start-stop-walk")
        {
            if (null == ani)
            {
                ani = this.gameObject.GetComponent<Animator>();
            }
            if (null != ani)
            {
                ani.SetInteger("FucusConvert", 2);
            }

            if (null == instance_ani)
            {
                instance_ani = this.gameObject.GetComponent<Animator>();
            }
            if (null != instance_ani)
            {
                instance_ani.SetInteger("FucusConvert", 2);
            }
            if (ani_key_value.ContainsKey("WalkFocus"))
            {
                ani_key_value["WalkFocus"] = ani_info;
            }
            else
            {
                ani_key_value.Add("WalkFocus", ani_info);
            }
        }
        else
        {
            if (null == ani)
            {
                ani = this.gameObject.GetComponent<Animator>();
            }
            if (null != ani)
            {
                ani.SetInteger("FucusConvert", 3);
            }

            if (null == instance_ani)
            {
                instance_ani = this.gameObject.GetComponent<Animator>();
            }
            if (null != instance_ani)
            {
                instance_ani.SetInteger("FucusConvert", 3);
            }
            if (ani_key_value.ContainsKey("WalkFocus"))
            {
                ani_key_value["WalkFocus"] = ani_info;
            }
            else
            {
                ani_key_value.Add("WalkFocus", ani_info);
            }
        }
    }   

    /// <summary>
    /// Ends the clip recorded for the object being left. The break is required because EndAnimation
    /// removes that key, and continuing a Dictionary enumeration after a removal throws
    /// InvalidOperationException. An object with no record leaves the animators unchanged.
    /// </summary>
    void StopAnimation(GameObject ani_object)
    {
        foreach (var item in ani_key_value)
        {
            if (item.Value.currentRayCastObject == ani_object)
            {
                EndAnimation(item.Key);
                break;
            }
        }
    }

    /// <summary>
    /// Returns both animators to CurrentParaInt and drops the named record; every case writes the
    /// same value, and only the removed key differs.
    /// </summary>
    void EndAnimation(string ani_name)
    {
        switch (ani_name)
        {
            case "EntityFocus":
                ani.SetInteger("FucusConvert", currentParaInt);
                instance_ani.SetInteger("FucusConvert", currentParaInt);
                ani_key_value.Remove("EntityFocus");
                break;
            case "WalkFocus":
                ani.SetInteger("FucusConvert", currentParaInt);
                instance_ani.SetInteger("FucusConvert", currentParaInt);
                ani_key_value.Remove("WalkFocus");
                break;
            default:
                ani.SetInteger("FucusConvert", currentParaInt);
                instance_ani.SetInteger("FucusConvert", currentParaInt);
                ani_key_value.Remove("DefaultFocus");
                break;
        }
    }
    /// <summary>
    /// Target of the clip-end events added in Start, called with the clip name; raises
    /// On_RayCastCompleteAnimator only if a hover for that clip is still recorded, then resets the
    /// animators either way.
    /// </summary>
    void CompleteAnimation(string ani_name)
    {
        if (ani_key_value.ContainsKey(ani_name))
        {
            if (null != On_RayCastCompleteAnimator)
            {
                On_RayCastCompleteAnimator(ani_key_value[ani_name]);
            }
        }
        EndAnimation(ani_name);
    }
}
