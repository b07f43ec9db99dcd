/*
 * Gaze-driven VR walking: this object follows a point ahead of the player that moves with head
 * pitch, and a start/stop button child toggles EnterGo, which makes Update push the
 * CharacterController along the camera's horizontal forward. Button activations arrive through
 * static FollowCemeraCenterCross events subscribed in OnEnable and removed in OnDisable, and only
 * hits on direct children of this transform count. Button state is shown by copying the texture of
 * the "startgo" or "stopgo" Image child into "_DetailAlbedoMap". Leaving the FreeSelecting state
 * stops walking and hides the button and background once. A separate group places a menu at an
 * angle below the head's forward and fades its tint alpha with that angle.
 */
using UnityEngine;
using UnityEngine.UI;

public class VrPlayerController:MonoBehaviour
{
    /// <summary>
    /// Reach computed once in NewWalkOperate; 0 means not computed yet, so a missed floor ray
    /// retries each frame.
    /// </summary>
    float distance;
    public Transform cameraTransform;
    Vector3 lookForward;
    private Vector3 walkForward;
    private bool EnterGo = false;
    private CharacterController playerController;
    private MeshRenderer meshRender;
    private Transform mainTransform;
    private GameObject mojingVrHead;

    /// <summary>
    /// Remembers whether the walk UI is shown so Update toggles the objects only when the state
    /// changes.
    /// </summary>
    private bool isShowUI = true;

    /// <summary>
    /// Cleared when the player has a disabled Mojing1stController; Update then moves mainTransform
    /// to follow the player itself. A missing component leaves it true.
    /// </summary>
    private bool isMojingControl = true;

    void Start()
    {
        Canvas canvas = this.gameObject.GetComponent<Canvas>();          
        GameObject pMVH = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead");
        // Only fills cameraTransform when none was assigned and the head object exists.
        if (null != pMVH && cameraTransform == null)
        {
            Camera center_camera = CoreUtility.findGameObjectComponent<Camera>(pMVH, "Main Camera");
            if (null != center_camera)
            {
                cameraTransform = center_camera.transform;
            }
        }
        playerController = Util.PlayerRoot.GetComponent<CharacterController>();
        Mojing1stController pro_Mojing_1st_controller = Util.PlayerRoot.GetComponent<Mojing1stController>();
        if (null != pro_Mojing_1st_controller && !pro_Mojing_1st_controller.enabled)
        {
            isMojingControl = false;
            GameObject root_of_vr_game_world = GameObject.Find("WorldRoot");
            mainTransform = CoreUtility.findGameObject(root_of_vr_game_world, "MojingRoot/MojingMain").transform;
        }
    }

    void OnEnable()
    {
        // Handlers are removed in OnDisable with equal delegates (same target and method), so -=
        // matches these subscriptions.
        FollowCemeraCenterCross.On_RayCastStart += new FollowCemeraCenterCross.RayCastStart(FollowCemeraCenterCross_On_RayCastStart);
        FollowCemeraCenterCross.On_RayCastLong += new FollowCemeraCenterCross.RayCastEnd(FollowCemeraCenterCross_On_RayCastLong);
        FollowCemeraCenterCross.On_RayCastEnd += new FollowCemeraCenterCross.RayCastEnd(FollowCemeraCenterCross_On_RayCastEnd);
        FollowCemeraCenterCross.On_RayCastCompleteAnimator += new FollowCemeraCenterCross.RayCastCompleteAnimator(FollowCemeraCenterCross_On_RayCastCompleteAnimator);
    }

    void OnDisable()
    {
        FollowCemeraCenterCross.On_RayCastStart -= new FollowCemeraCenterCross.RayCastStart(FollowCemeraCenterCross_On_RayCastStart);
        FollowCemeraCenterCross.On_RayCastLong -= new FollowCemeraCenterCross.RayCastEnd(FollowCemeraCenterCross_On_RayCastLong);
        FollowCemeraCenterCross.On_RayCastEnd -= new FollowCemeraCenterCross.RayCastEnd(FollowCemeraCenterCross_On_RayCastEnd);
        FollowCemeraCenterCross.On_RayCastCompleteAnimator -= new FollowCemeraCenterCross.RayCastCompleteAnimator(FollowCemeraCenterCross_On_RayCastCompleteAnimator);
    }

    void FollowCemeraCenterCross_On_RayCastCompleteAnimator(RayCastInfo rayInfo)
    {
        // Reacts only to completed gazes on direct children; when rays are not blocked it also
        // resets FollowCemeraCenterCross.Me.CurrentParaInt to 0.
        if (rayInfo.currentRayCastObject.transform.parent == this.transform)
        {
            if (null != FollowCemeraCenterCross.Me && !FollowCemeraCenterCross.Me.forbitRay)
            {
                FollowCemeraCenterCross.Me.CurrentParaInt = 0;
            }
            OpenWalkOperate(rayInfo.currentRayCastObject);
        }
    }

    /// <summary>
    /// Toggles by reading the current texture name: a missing texture or one named 走 starts walking
    /// and shows stopgo; any other name stops and shows startgo, so toggling back to walking
    /// depends on the startgo Image's texture being named 走.
    /// </summary>
    public void OpenWalkOperate(GameObject currentRayCastObject)
    {
        // The renderer is cached from the first gazed child and reused by later calls.
        if (null == meshRender)
        {
            meshRender = currentRayCastObject.GetComponent<MeshRenderer>();               
        }
        if (null != meshRender)
        {
            Image image;
            string imageMatName = "走";
            Texture text = meshRender.material.GetTexture("_DetailAlbedoMap");
            if (null != text)
            {
                imageMatName = text.name;
            }
            if (imageMatName != "走")
            {
                image = CoreUtility.findGameObjectComponent<Image>(this.gameObject, "startgo");              
                EnterGo = false;
            }
            else
            {
                image = CoreUtility.findGameObjectComponent<Image>(this.gameObject, "stopgo");
                EnterGo = true;
            }
            if (null != image)
            {
                if (null == meshRender)
                {
                    meshRender = currentRayCastObject.GetComponent<MeshRenderer>();
                }
                if (null != meshRender)
                {
                    meshRender.material.SetTexture("_DetailAlbedoMap", image.mainTexture);
                }
            }     
        }
    }

    /// <summary>
    /// Sets the state directly instead of toggling; without a cached renderer it takes the one on
    /// the "start-stop-walk" child.
    /// </summary>
    public void StartOrStopWalkOperate(bool isStart)
    {        
        Image image;     
        if (!isStart)
        {
            image = CoreUtility.findGameObjectComponent<Image>(this.gameObject, "startgo");
            EnterGo = false;
        }
        else
        {
            image = CoreUtility.findGameObjectComponent<Image>(this.gameObject, "stopgo");
            EnterGo = true;
        }
        if (null != image)
        {
            if (null == meshRender)
            {
                GameObject myGameObject_walk = CoreUtility.findGameObject(this.gameObject, "start-stop-walk");
                if (null != myGameObject_walk)
                {
                    meshRender = myGameObject_walk.GetComponent<MeshRenderer>();
                }
            }
            if (null != meshRender)
            {
                meshRender.material.SetTexture("_DetailAlbedoMap", image.mainTexture);
            }
        }
    }

    void FollowCemeraCenterCross_On_RayCastEnd(RayCastInfo rayInfo)
    {
        if (rayInfo.currentRayCastObject.transform.parent == this.transform)
        {

        }
    }

    void FollowCemeraCenterCross_On_RayCastLong(RayCastInfo rayInfo)
    {
        if (rayInfo.currentRayCastObject.transform.parent == this.transform)
        {

        }
    }

    void FollowCemeraCenterCross_On_RayCastStart(RayCastInfo rayInfo)
    {
        if (rayInfo.currentRayCastObject.transform.parent == this.transform)
        {

        }
    }

    void Update()
    {
        // In FreeSelecting each frame re-shows the UI if hidden, repositions this object, and
        // walks while EnterGo is set.
        if (FollowCemeraCenterCross.current_state == FollowCemeraCenterCross.InWhichVROperatePattern.FreeSelecting)
        {
            if (!isShowUI)
            {
                GameObject walk = CoreUtility.findGameObject(this.gameObject, "start-stop-walk");
                if (null != walk)
                {
                    walk.SetActive(true);
                }
                GameObject bg = CoreUtility.findGameObject(this.gameObject, "go-bg");
                if (null != bg)
                {
                    bg.SetActive(true);
                }
            }
            isShowUI = true;
            NewWalkOperate();
            if (EnterGo)
            {
                // 0.15 units per second along walkForward, which is refreshed only while the head
                // is not pitched up, so looking up keeps the last direction.
                playerController.Move(0.15f * Time.deltaTime * walkForward);
                GameObject myGameObject = this.gameObject.transform.parent.gameObject;
                GameObject replace_view_object;                                                                   
                // While walking, a visible ReplaceView sibling under this object's parent is
                // re-placed around the selected entity each frame.
                replace_view_object = CoreUtility.findGameObject(myGameObject, "ReplaceView");
               
                if (null != replace_view_object && replace_view_object.activeSelf)
                {
                    ReplaceListController pro_replace_list_controller = replace_view_object.GetComponent<ReplaceListController>();
                    if (null != pro_replace_list_controller)
                    {
                        pro_replace_list_controller.HandleVrUITransform(Util.SpecialSubObj, Util.SpecialEntity, replace_view_object);
                    }
                }                
            }
            if (!isMojingControl)
            {
                // Places the rig at the player position raised by playHigh minus 0.1.
                mainTransform.position = playerController.transform.position + new Vector3(0f, TSingleton<UtilParam>.Me.playHigh - 0.1f, 0f);
            }
        }
        else if (isShowUI)
        {
            EnterGo = false;
            isShowUI = false;
            if (null != meshRender)
            {
                Image image = CoreUtility.findGameObjectComponent<Image>(this.gameObject, "startgo");
                meshRender.material.SetTexture("_DetailAlbedoMap", image.mainTexture);
            }
           
            GameObject walk = CoreUtility.findGameObject(this.gameObject, "start-stop-walk");
            if (null != walk)
            {
                walk.SetActive(false);
            }
            GameObject bg = CoreUtility.findGameObject(this.gameObject, "go-bg");
            if (null != bg)
            {
                bg.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reach is the camera-to-floor distance, measured one unit along world +z, times tan 5°.
    /// Example: camera 1.6 above the floor gives sqrt(1 + 2.56) ≈ 1.887 * 0.0875 ≈ 0.165.
    /// </summary>
    void NewWalkOperate()
    {
        float physicsCastAngle = 5f;
        if (distance == 0)
        {
            Ray ray = new Ray(cameraTransform.position + Vector3.forward, Vector3.down);  //沿z轴正方向前进一步
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo, 5, 1 << LayerMask.NameToLayer("Floor")))
            {
                distance = Vector3.Distance(hitInfo.point, cameraTransform.position) * Mathf.Tan(physicsCastAngle * Mathf.PI / 180);
            }
        }
        Vector3 result = Vector3.zero;
        if (null == mojingVrHead)
        {
            mojingVrHead = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead");
        }
        // Euler x above 180 means the head is pitched up; this object then snaps to the player
        // root.
        if (mojingVrHead.transform.rotation.eulerAngles.x > 180)
        {
            result = Vector3.zero;
            this.transform.position = Util.PlayerRoot.transform.position;
        }
        else
        {
            // Offset grows linearly with pitch: at 85 degrees it equals distance, at 42.5 half of
            // it.
            float offsetZ = mojingVrHead.transform.rotation.eulerAngles.x * distance / (90 - physicsCastAngle);    // 90 - physicsCastAngle为人物到设置移动点的水平偏移距离
            // Only the head's yaw and roll turn the forward vector, so the point stays level with
            // the player root.
            result = Util.PlayerRoot.transform.position + Quaternion.Euler(0, mojingVrHead.transform.rotation.eulerAngles.y, mojingVrHead.transform.rotation.eulerAngles.z) * Vector3.forward * offsetZ;
            walkForward = Vector3.ProjectOnPlane(cameraTransform.forward, Vector3.up).normalized;
            // Eases 4 * deltaTime of the gap per frame, then faces away from the camera.
            this.transform.position = Vector3.Lerp(this.transform.position, result, 4 * Time.deltaTime);  
            lookForward = this.transform.position - cameraTransform.position;
            this.transform.LookAt(this.transform.position + lookForward.normalized);
        }
    }

    /// <summary>
    /// Fixed two units ahead; setting distance to 2 also stops NewWalkOperate from recomputing it.
    /// </summary>
    void WalkOperate()
    {
        distance = 2;
        walkForward = Vector3.ProjectOnPlane(cameraTransform.forward, Vector3.up).normalized;
        this.transform.position = Vector3.Lerp(this.transform.position, Util.PlayerRoot.transform.position + distance * walkForward, 4 * Time.deltaTime);
        lookForward = this.transform.position - cameraTransform.position;
        this.transform.LookAt(this.transform.position + lookForward.normalized);
    }

    /// <summary>
    /// Overwrites the public offsets with 60 degrees and 1.7 units and records the starting pitch
    /// in -180..180: an Euler x of 350 becomes -10.
    /// </summary>
    void AwakeEntityMenu()
    {
        if (null == mojingVrHead)
        {
            mojingVrHead = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead");
        }
        offsetAngle = 60;
        offsetDistance = 1.7f;       
        StartForwardAngle(offsetAngle, offsetDistance);
        if (mojingVrHead.transform.rotation.eulerAngles.x > 180)
        {
            cameraStartHorizoltal = mojingVrHead.transform.rotation.eulerAngles.x - 360;
        }
        else
        {
            cameraStartHorizoltal = mojingVrHead.transform.rotation.eulerAngles.x;
        }
    }

    /// <summary>
    /// Aligns with the head's forward and up, then re-places the menu by pitch.
    /// </summary>
    void LookCamera()
    {
        if (null != mojingVrHead)
        {
            this.gameObject.transform.LookAt(this.gameObject.transform.position + mojingVrHead.transform.forward, mojingVrHead.transform.up);
            UpdateForwardAngle();
        }
    }
    public float offsetAngle = -40f;
    public float offsetDistance = 1.7f;
    public float cameraStartHorizoltal;
    /// <summary>
    /// The menu angle follows a quarter of the head's pitch change: start pitch 0, current 20 gives
    /// 60 + 5 = 65.
    /// </summary>
    void UpdateForwardAngle()
    {
        if (mojingVrHead.transform.rotation.eulerAngles.x > 180)
        {
            StartForwardAngle(offsetAngle + 0.25f * (mojingVrHead.transform.rotation.eulerAngles.x - 360 - cameraStartHorizoltal), offsetDistance);
        }
        else
        {
            StartForwardAngle(offsetAngle + 0.25f * (mojingVrHead.transform.rotation.eulerAngles.x - cameraStartHorizoltal), offsetDistance);
        }        
    }
    MeshRenderer start_menu_MeshRender;
    /// <summary>
    /// Positive x angles tilt the direction below the head's level forward; the menu sits distance
    /// units along it from the head.
    /// </summary>
    void StartForwardAngle(float angle, float distance)
    {
        Quaternion q = Quaternion.Euler(0, mojingVrHead.transform.rotation.eulerAngles.y, mojingVrHead.transform.rotation.eulerAngles.z) * Quaternion.Euler(new Vector3(angle, 0, 0));
        this.gameObject.transform.position = mojingVrHead.transform.position + q * Vector3.forward * distance;
       
        if (null == start_menu_MeshRender)
        {
            start_menu_MeshRender = this.gameObject.GetComponent<MeshRenderer>();
        }
        if (null != start_menu_MeshRender)
        {
            // Only alpha changes; red, green and blue are kept from the current tint.
            Color ct = start_menu_MeshRender.material.GetColor("_ColorTint");
            float abs_angle = Mathf.Abs(angle);
            float abs_offsetAngle = Mathf.Abs(offsetAngle);
            // Opaque within 5 degrees; otherwise alpha falls linearly. With offsetAngle 60, angle
            // 60 gives 1 - 55 * 0.25 / 55 = 0.75 and angle 30 about 0.886.
            if (abs_angle < 5)
            {
                start_menu_MeshRender.material.SetColor("_ColorTint", new Color(ct.r, ct.g, ct.b, 1));
            }
            else
            {
                float a = 1 - (abs_angle - 5) * (0.25f / (abs_offsetAngle - 5));
                start_menu_MeshRender.material.SetColor("_ColorTint", new Color(ct.r, ct.g, ct.b, a));
            }
        }        
    }
}
