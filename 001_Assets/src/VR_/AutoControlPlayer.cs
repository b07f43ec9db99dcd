/*
 * Turns pointer drags on this object into first-person looking: a one-finger press starts a
 * repeating 0.02-second timer whose callback reads the touch or mouse position and turns the
 * player root around world up and the main camera around its local right axis by the screen-space
 * change. Fingers are counted through FingerManager under "JoystickRight", so a second finger
 * blocks rotation, stops the timer and triggers the CameraAutoScale two-finger handler.
 * currentScreenPosition and beforeScreenPosition carry the previous sample between timer ticks,
 * and a zero value means no sample yet. A press also raycasts to a world point kept in moveTarget,
 * which places an optional marker quad.
 */
using System.Collections.Generic;
using com.welvilin;
using UnityEngine;
using UnityEngine.EventSystems;

public class AutoControlPlayer : MonoBehaviour, IPointerDownHandler,IPointerUpHandler
{
    /// <summary>
    /// World point picked by the last press on floor, ceiling or wall, moved down to the floor when
    /// the hit was a ceiling or wall; read by the marker quad and by PlayerMoveTargetPosition.
    /// </summary>
    private Vector3 moveTarget = Vector3.zero;
    float horizoltal_rotation_angle = 0;
    float vertical_rotation_angle = 0;
    /// <summary>
    /// Degrees per pixel, set once in Start: 180/width horizontally and 150/height vertically, so
    /// on a 1920-wide screen one pixel is 0.09375 degrees before the 0.8 factor.
    /// </summary>
    float horizal_screen_distance_of_rotation_angle = 0;
    float vertical_screen_distance_of_rotation_angle = 0;
    private Vector2 currentScreenPosition = Vector2.zero;
    private Vector2 beforeScreenPosition = Vector2.zero;
    private CameraAutoScale cameraScaleControl;
    /// <summary>
    /// Set while two or more fingers are down; FixUpdateEvent checks it first and removes its own
    /// timer when it is set.
    /// </summary>
    public bool forbitRotate = false;
    CharacterController playerController;
    List<string> mList = new List<string>() { "SelectedEntity".ToString(), "UI", "WallSelectStatr", "CurtainSeletStatr" };

    GameObject newQuad;

    bool simulate = true;
    /// <summary>
    /// Sign applied to movement in PlayerMoveTargetPosition; CheckDir sets it to -1 or 1.
    /// </summary>
    int dir = 1;

    void Start()
    {
        // Added before the lookup below so GetComponent finds it and the two-finger branch has a
        // scale handler.
        this.gameObject.AddComponent<CameraAutoScale>();
        // Factors come from the screen size at Start; a later resolution change keeps the old
        // values.
        ScreenDistanceToRotationAngle();
        if (null == cameraScaleControl)
        {
            cameraScaleControl = this.gameObject.GetComponent<CameraAutoScale>();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Presses that EasyTouch reports as landing on NGUI are ignored so UI taps do not start
        // rotation; _OnPointerDown is public and skips this check.
        if (com.welvilin.SingletonMonoBehaviour<EasyTouch>.Instance.GetIsTouchNGUI(Input.mousePosition))
        {
            return;
        }
        _OnPointerDown(eventData);
    }

    public void _OnPointerDown(PointerEventData eventData)
    {
        // The finger is registered before counting, so count includes this press: 1 means
        // single-finger look, 2 means a pinch begins.
        TSingleton<FingerManager>.Me.AddFingerID("JoystickRight");
        int count = TSingleton<FingerManager>.Me.GetTouchCount();
        if (count <= 1)
        {
            Util.EasyTouch.SetActive(true);
            forbitRotate = false;
            // Picks moveTarget from the press position and eases the marker quad toward it.
            ScreenPositionToTargetPosition(eventData.position);
            // Both samples start at the press point so the first tick yields a zero delta instead
            // of a jump from an old position.
            currentScreenPosition = eventData.position;
            beforeScreenPosition = eventData.position;
            if (TSingletonX<UtilGlobalTimer>.Me != null)
            {
                // Removing before adding keeps FixUpdateEvent registered once if a press arrives
                // while the timer is still running.
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(FixUpdateEvent);
                TSingletonX<UtilGlobalTimer>.Me.AddTimer(0.02f, FixUpdateEvent);
            }
        }
        else
        {
            forbitRotate = true;
            // Zeroed samples make Camera360Rotation treat its next call as a fresh start.
            beforeScreenPosition = Vector2.zero;
            currentScreenPosition = Vector2.zero;
            // With three or more fingers nothing else happens here; a running timer still removes
            // itself on its next tick because forbitRotate is set.
            if (count == 2)
            {
                if (TSingletonX<UtilGlobalTimer>.Me != null)
                {
                    TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(FixUpdateEvent);
                }
                if (null != cameraScaleControl)
                {
                    cameraScaleControl.TriggerTwoFingerHandle();
                }
            }
        }
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        _OnPointerUp(eventData);
        if (com.welvilin.SingletonMonoBehaviour<EasyTouch>.Instance.GetIsTouchNGUI(Input.mousePosition))
        {
            return;
        }
    }
    public void _OnPointerUp(PointerEventData eventData)
    {
        // RemoveFingerID returns the count after removal; at one or zero fingers rotation is
        // unblocked but the timer is stopped, so the remaining finger does not rotate until a new
        // press.
        int count = TSingleton<FingerManager>.Me.RemoveFingerID("JoystickRight");
        if (count <= 1)
        {
            forbitRotate = false;
            if (TSingletonX<UtilGlobalTimer>.Me != null)
            {
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(FixUpdateEvent );
            }
        }

        TSingleton<FingerManager>.Me.CheckNoFingerID();
    }

    /// <summary>
    /// Timer callback. On iOS and Android it uses the single touch, or the JoystickRight finger
    /// point when JoystickRight and JoystickLeft each hold one reference; elsewhere it uses the
    /// mouse while any of its three buttons is held; in every other case the tick does nothing.
    /// </summary>
    void FixUpdateEvent()
    {
        if (forbitRotate)
        {           
            if (TSingletonX<UtilGlobalTimer>.Me != null)
            {
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(FixUpdateEvent);
            }
            return;
        }
        Vector3 scenePoint = Vector3.zero;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            if (Input.touchCount != 1)
            {
                int count_right = TSingleton<FingerManager>.Me.GetFingerRefCount("JoystickRight");
                int count_left = TSingleton<FingerManager>.Me.GetFingerRefCount("JoystickLeft");
                if (count_right == 1 && count_left == 1)
                {   //--当存在右手和左手的JoystickLeft和JoystickRight都为1时，直接计算JoystickRight的位置
                    scenePoint = TSingleton<FingerManager>.Me.CurrentFingerMousePoint("JoystickRight");
                }
                else
                {   //--否则，不进行屏幕到世界计算处理
                    return;
                }
            }
            else
            {
                scenePoint = Input.touches[0].position;
            }
        }
        else if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
        {
            scenePoint = Input.mousePosition;
        }
        else
        {
            return;
        }
        Camera360Rotation(scenePoint);
    }

    void CheckDir(Vector3 screenPosition)
    {
        // Reads Input.mousePosition, not the screenPosition argument; y below 64 pixels reverses
        // movement.
        if (Input.mousePosition.y < 64)
        {
            dir = -1;
        }
        else
        {
            dir = 1;
        }
    }

    void PlayerMoveTargetPosition()
    {
        if (playerController == null)
        {
            playerController = Util.PlayerRoot.GetComponent<CharacterController>();
        }
        Vector3 moveDirection = Vector3.zero;
        // Only the horizontal offset to the target is kept, so height differences do not affect
        // the distance test or direction.
        moveDirection = Vector3.ProjectOnPlane(moveTarget - Util.PlayerRoot.transform.position, Vector3.up);
        // Within 0.6 units the player stops and the marker hides; beyond that it moves 0.52 units
        // per second toward the target, away from it when dir is -1.
        if (moveDirection.magnitude > 0.6f)
        {
            if (null != newQuad)
            {
                if (!newQuad.activeSelf)
                {
                    newQuad.SetActive(true);
                }
            }
            playerController.Move(0.52f * Time.deltaTime * moveDirection.normalized * dir);
        }
        else
        {
            if (null != newQuad)
            {
                if (newQuad.activeSelf)
                {
                    newQuad.SetActive(false);
                }
            }
        }
    }

    void Camera360Rotation(Vector2 touchScreenPosition)
    {
        // After a reset the first sample is only recorded. Example on a 1920-wide screen: moving
        // from x 100 to x 148 gives 48 * 0.09375 * 0.8 = 3.6 degrees of yaw.
        if (currentScreenPosition == Vector2.zero)
        {
            currentScreenPosition = touchScreenPosition;
            beforeScreenPosition = currentScreenPosition;
            return;
        }
        beforeScreenPosition = currentScreenPosition;
        currentScreenPosition = touchScreenPosition;
        Vector2 currentMoveDirection = (currentScreenPosition - beforeScreenPosition);
        // Y is negated so dragging upward gives a negative local x rotation, tilting the camera
        // up.
        horizoltal_rotation_angle = currentMoveDirection.x * horizal_screen_distance_of_rotation_angle * 0.8f;
        vertical_rotation_angle = -currentMoveDirection.y * vertical_screen_distance_of_rotation_angle * 0.8f;
        // Yaw goes on the player root and pitch on the camera, so pitch never tilts the body; yaw
        // stays applied even when pitch is refused below.
        Util.PlayerRoot.transform.Rotate(Vector3.up, horizoltal_rotation_angle);
        // Euler x runs 0 to 360: between 80 and 180 the camera is pitched far down and further
        // downward turns are refused; between 180 and 300 it is pitched far up and further upward
        // turns are refused.
        if (Util.MainCameraObj.transform.localRotation.eulerAngles.x > 80)
        {
            if (Util.MainCameraObj.transform.localRotation.eulerAngles.x < 180 && vertical_rotation_angle > 0)
            {
                return;
            }
        }
        if (Util.MainCameraObj.transform.localRotation.eulerAngles.x > 180)
        {
            if (Util.MainCameraObj.transform.localRotation.eulerAngles.x < 300 && vertical_rotation_angle < 0)
            {
                return;
            }
        }
        Util.MainCameraObj.transform.Rotate(Vector3.right * vertical_rotation_angle, Space.Self);
    }

    void TargetPositionAndDirector(Vector3 moveTarget)
    {
        if (null != newQuad)
        {
            // Moves the quad 4 * deltaTime of the remaining gap per call rather than snapping it.
            newQuad.transform.position = Vector3.Lerp(newQuad.transform.position, moveTarget, 4 * Time.deltaTime);
            // Forward pointing straight down lays the quad flat, and the up hint aligns it along
            // the line from player to target.
            newQuad.transform.LookAt(newQuad.transform.position + Vector3.down, newQuad.transform.position - Util.PlayerRoot.transform.position);
        }

    }

    void NewQuadForDirection()
    {
        if (null != Util.SceneRoot)
        {
            Vector3 pos = Vector3.zero;                                        
            // An existing object named NewQuad is reused, so repeated calls share one marker.
            newQuad = GameObject.Find("NewQuad");
            if (null == newQuad)
            {                    
                newQuad = GameObject.CreatePrimitive(PrimitiveType.Quad);
                newQuad.name = "NewQuad";
                newQuad.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                MeshRenderer newQuadRender = newQuad.GetComponent<MeshRenderer>();
                if (null != newQuadRender)
                {
                    newQuadRender.material = new Material(Shader.Find("Oblavel/TbOverlayShade_Transparent"));
                    newQuadRender.material.SetTexture(TbAmConstantData.MattChangableSlotName, Resources.Load("Texture/gogo") as Texture);
                }
                CoreUtility.setGameObject_layer(newQuad.transform, LayerMask.NameToLayer("MoveController"));
                // The primitive's collider is removed so later raycasts pass through the marker.
                MeshCollider mesh = newQuad.GetComponent<MeshCollider>();
                if (null != mesh)
                {
                    DestroyImmediate(mesh);
                }               
            }
            newQuad.transform.position = moveTarget;
            newQuad.transform.LookAt(moveTarget + Vector3.down, moveTarget - Util.PlayerRoot.transform.position);           
        }
    }
    void DeleteQuadForDirection()
    {
        if (null != Util.SceneRoot && null != newQuad)
        {
            // After DestroyImmediate, newQuad compares equal to null through Unity's overloaded
            // operator, so the hide and show methods skip it.
            DestroyImmediate(newQuad);
        }
    }

    public void HideQuadForDirection()
    {
        if (null != Util.SceneRoot && null != newQuad)
        {
            newQuad.SetActive(false);
        }

    }

    public void VisualQuadForDirection()
    {
        if (null != Util.SceneRoot && null != newQuad)
        {
            newQuad.SetActive(true);
        }

    }

    void ScreenPositionToTargetPosition(Vector3 screenPosition)
    {
        Ray ray = Util.MainCamera.ScreenPointToRay(screenPosition);
        RaycastHit hitInfo;
        // 10-unit ray against floor, ceiling and wall layers; a miss leaves moveTarget and the
        // quad unchanged.
        if (Physics.Raycast(ray, out hitInfo, 10, 1 << LayerMask.NameToLayer("Floor") | 1 << LayerMask.NameToLayer("Ceiling") | 1 << LayerMask.NameToLayer("Wall")))
        {
            moveTarget = hitInfo.point;
            // A ceiling or wall hit is projected up to 6 units down onto the floor; if no floor is
            // found the original hit point is kept.
            if (hitInfo.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling") || hitInfo.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
            {
                ray = new Ray(moveTarget, Vector3.down);
                if (Physics.Raycast(ray, out hitInfo, 6, 1 << LayerMask.NameToLayer("Floor")))
                {
                    moveTarget = hitInfo.point;
                }
            }
            TargetPositionAndDirector(moveTarget);
        }
    }

    void ScreenDistanceToRotationAngle()
    {
        float screenWidth = Screen.width;
        horizal_screen_distance_of_rotation_angle = (float)180 / screenWidth;
        float screenHeight = Screen.height;
        vertical_screen_distance_of_rotation_angle = (float)150 / screenHeight;
    }
}
