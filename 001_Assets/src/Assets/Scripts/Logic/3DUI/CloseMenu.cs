/*
 * Keeps a world-space menu floating in front of the VR head and fades it as the head tilts away
 * from the pitch it had when the menu opened. OnEnable finds the head, places the menu at a fixed
 * offset and records the starting pitch. From then on, Update re-aims and re-places it every
 * frame. It also listens to ray-cast events from FollowCemeraCenterCross and hides itself once the
 * ray-cast animation completes on it.
 */
using UnityEngine;

public class CloseMenu : MonoBehaviour
{
    GameObject mojingVrHead = null;
    public float offsetAngle = -40.0f;
    public float offsetDistance = 1.7f;
    public float cameraStartHorizoltal = 0.0f;
    /// <summary>
    /// Fetched on first use in StartForwardAngle and then reused, so the GetComponent lookup runs
    /// once per instance.
    /// </summary>
    MeshRenderer start_menu_MeshRender;

    void Start ()
    {

    }

    void OnEnable()
    {
        // Runs before the event subscriptions, so the menu is already positioned when the first
        // ray-cast callback arrives.
        AwakeEntityMenu();

        FollowCemeraCenterCross.On_RayCastStart += FollowCemeraCenterCross_On_RayCastStart;
        FollowCemeraCenterCross.On_RayCastCompleteAnimator += FollowCemeraCenterCross_On_RayCastCompleteAnimator;
    }

    void OnDisable()
    {
        // Deactivating the menu in the complete handler lands here, so a hidden menu gets no
        // further ray-cast callbacks.
        FollowCemeraCenterCross.On_RayCastStart -= FollowCemeraCenterCross_On_RayCastStart;
        FollowCemeraCenterCross.On_RayCastCompleteAnimator -= FollowCemeraCenterCross_On_RayCastCompleteAnimator;
    }

    void FollowCemeraCenterCross_On_RayCastStart(RayCastInfo rayInfo)
    {
        if(rayInfo.currentRayCastObject == this.transform)
        {
            Debug.LogErrorFormat("FollowCemeraCenterCross_On_RayCastStart,{0}", rayInfo.currentRayCastObject.name);
        }
    }

    void FollowCemeraCenterCross_On_RayCastCompleteAnimator(RayCastInfo rayInfo)
    {
        // Exits the entity button's state before hiding itself, because SetActive(false) triggers
        // OnDisable and ends the subscriptions.
        if(rayInfo.currentRayCastObject == this.gameObject)
        {
            VrEntityEventBtn eventBtn = CoreUtility.findGameObjectComponent<VrEntityEventBtn>(Util.UIRootObject, "Vr3DUI/entity");
            if(null != eventBtn)
            {
                eventBtn.ExitVrEntityEventBtnExtextCall();
            }

            this.gameObject.SetActive(false);
        }
    }

    void AwakeEntityMenu()
    {
        if (null == mojingVrHead)
        {
            mojingVrHead = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead");
        }

        // Overwrites the inspector values (field default -40) on every enable, so the menu always
        // opens 20 degrees above the gaze at 1.7 units.
        offsetAngle = -20.0f;
        offsetDistance = 1.7f;
        StartForwardAngle(offsetAngle, offsetDistance);

        // eulerAngles.x lies in [0,360); values above 180 are mapped to negatives, so 350 becomes
        // -10 and the stored pitch is continuous around level.
        if(mojingVrHead.transform.rotation.eulerAngles.x > 180.0f)
        {
            cameraStartHorizoltal = mojingVrHead.transform.rotation.eulerAngles.x - 360.0f;
        }
        else
        {
            cameraStartHorizoltal = mojingVrHead.transform.rotation.eulerAngles.x;
        }
    }

    void Update()
    {
        LookCamera();
    }

    void LookCamera()
    {
        if (null != mojingVrHead)
        {
            // Aligns the menu's forward and up with the head's, so it stays parallel to the view
            // plane rather than turning toward the head position.
            this.gameObject.transform.LookAt(this.gameObject.transform.position + mojingVrHead.transform.forward, mojingVrHead.transform.up);
            UpdateForwardAngle();
        }
    }

    /// <summary>
    /// The extra offset is 1.5 times the change in pitch since opening. For example, with start 0
    /// and head pitch 10, the angle becomes -20 - 15 = -35.
    /// </summary>
    void UpdateForwardAngle()
    {
        if (mojingVrHead.transform.rotation.eulerAngles.x > 180.0f)
        {
            StartForwardAngle(offsetAngle - 1.5f*(mojingVrHead.transform.rotation.eulerAngles.x-360.0f-cameraStartHorizoltal), offsetDistance);
        }
        else
        {
            StartForwardAngle(offsetAngle - 1.5f*(mojingVrHead.transform.rotation.eulerAngles.x-cameraStartHorizoltal), offsetDistance);
        }
    }

    /// <summary>
    /// Rotates the head's forward about its local x axis by angle and places the menu distance
    /// units along it. It then sets the _ColorTint alpha from how far angle is from zero.
    /// </summary>
    void StartForwardAngle(float angle,float distance)
    {
        Quaternion qu = mojingVrHead.transform.rotation * Quaternion.Euler(new Vector3(angle, 0.0f, 0.0f));
        this.gameObject.transform.position = mojingVrHead.transform.position + qu * Vector3.forward * distance;
        if (null == start_menu_MeshRender)
        {
            start_menu_MeshRender = this.gameObject.GetComponent<MeshRenderer>();
        }

        Color color = start_menu_MeshRender.material.GetColor("_ColorTint");
        float abs_angle = Mathf.Abs(angle);
        float abs_offsetAngle = Mathf.Abs(offsetAngle);

        if (abs_angle < 5)
        {
            start_menu_MeshRender.material.SetColor("_ColorTint", new Color(color.r, color.g, color.b, 1.0f));
        }
        else
        {
            // Alpha falls by 0.25 for every (|offsetAngle| - 5) degrees beyond 5. With offsetAngle
            // -20: angle -20 gives 0.75 and -35 gives 0.5.
            float newAlpha = 1.0f - ((abs_angle-5) *(0.25f/(abs_offsetAngle-5)));
            start_menu_MeshRender.material.SetColor("_ColorTint", new Color(color.r, color.g, color.b, newAlpha));
        }
    }
}
