/*
 * Gives the SteamVR camera rig walking, turning and a physics body. Init takes the headset from
 * SteamVRController.Me and adds a Rigidbody and BoxCollider to the rig, which is the headset's
 * parent. walk and lookaround move or yaw the rig from a touchpad axis. Update, called from
 * SteamVRInteface.FixedUpdate, keeps the box under the headset. Init must run after
 * SteamVRController has found the head, because every method reaches the rig through it.
 */
using UnityEngine;

public partial class SteamVRCharacterController
{
    private const float valRotAngle = 0.2f;
    private const float valMoveDist = 0.5f;

    public float headsetYOffset = 0;

    private Transform headset;

    private Rigidbody rb;
    private BoxCollider bc;

    private Vector3 lastGoodPosition;
    private bool lastGoodPositionSet = false;
    private float highestHeadsetY = 0;
    private float lastPlayAreaY = 0;

    private static CharacterController playerControll;

    private float crouchMargin = 0.5f;

    /// <summary>
    /// Height added above a target position by SteamVRController.SwitchSteamVRCamera when it places
    /// the rig.
    /// </summary>
    public static float camera_to_floor_distance=1f;

    /// <summary>
    /// 获取头的目标
    /// </summary>
    public Transform GetHeadset()
    {
        return headset;
    }
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        lastGoodPositionSet = false;
        headset = SteamVRController.Me.HeadsetTransform;
        CreateCollider();
    }

    /// <summary>
    /// 前后左右移动
    /// </summary>
    public void walk(Vector2 axis)
    {
        Transform headsetTransform = SteamVRController.Me.HeadsetTransform;
        if (null != headsetTransform)
        {
            // Mixes the headset's forward and right axes by the touchpad axis and frame time, then
            // drops the vertical part so looking up or down cannot lift the rig; e.g. axis (0,1)
            // at deltaTime 0.02 with a level headset moves the rig 0.02 × 0.5 = 0.01 units
            // forward.
            Vector3 direction = headsetTransform.forward*axis.y*Time.deltaTime + headsetTransform.right*axis.x*Time.deltaTime;
            direction = (Vector3.ProjectOnPlane(direction, Vector3.up))*valMoveDist;
            SteamVRController.Me.CameraRigTransform.position += direction;
        }
    }

    /// <summary>
    /// 摄像机视角移动
    /// </summary>
    public void lookaround(Vector2 axis)
    {
        if (axis.x != 0)
        {
            // Turn speed falls as the thumb nears the pad's vertical axis: axis (1,0) gives angle
            // 0 and a 0.2-degree turn per call, (1,1) gives 45 and 0.1, and x = 0 turns nothing.
            float angle = Mathf.Atan(axis.y / axis.x) * 180 / Mathf.PI;
            angle = Mathf.Abs(angle);
            float radian = (valRotAngle) * (90f - angle) / 90f;
            if (axis.x < 0)
            {
                radian = -radian;
            }
            SteamVRController.Me.CameraRigTransform.RotateAround(headset.position, Vector3.up, radian);
        }

    }
    /// <summary>
    /// 创建碰撞盒
    /// </summary>
    public void CreateCollider()
    {
        // Create physics controller
        rb = SteamVRController.Me.CameraRigTransform.gameObject.AddComponent<Rigidbody>();
        rb.mass = 100;
        rb.drag = 1;
        rb.angularDrag = 1f;
        rb.freezeRotation = true;
        rb.useGravity = false;

        bc = SteamVRController.Me.CameraRigTransform.gameObject.AddComponent<BoxCollider>();
        bc.center = new Vector3(0f, 1f, 0f);
        bc.size = new Vector3(0.25f, 0.25f, 0.25f);
        SteamVRController.Me.CameraRigTransform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

    }

    /// <summary>
    /// 更新碰撞盒
    /// </summary>
    void UpdateCollider()
    {
        // Update collider size with headset position
        float halfHeight = 0.009f;

        float yClamp = headset.position.y - headsetYOffset - SteamVRController.Me.CameraRigTransform.position.y;
        // Centres the box halfway from the rig up to the headset, plus a small margin; e.g. a
        // headset 1.6 above the rig with zero offset gives centre y 0.809, while x and z follow
        // the headset inside the play area.
        float height = yClamp != 0 ? yClamp / 2f + halfHeight : (0f);

        bc.size = new Vector3(bc.size.x, bc.size.y, bc.size.z);
        bc.center = new Vector3(headset.localPosition.x, height, headset.localPosition.z);
    }
    /// <summary>
    /// 每帧更新
    /// </summary>
    public void Update()
    {
        UpdateCollider();
    }
}
