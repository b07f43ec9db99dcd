/*
 * Links a UI Slider to the rotation of Util.SpecialEntity in 15-degree units:
 * EntityRotationAngleChange events set the slider to angle/15, and SliderValueChange turns the
 * entity to slider*15 degrees about local z for walls and windows or local y otherwise. The static
 * setSliderValue flag, shared by every instance, makes an event-driven slider update skip the
 * rotation path. AddForceForLimitExtent turns the selected sub-object into a kinematic trigger the
 * same way Rotation3DCircle does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RotationSlider : MonoBehaviour {
    public GameObject SubObject {
        set {
            subObject = value;
            // A null sub-object leaves the previously resolved parentObject unchanged.
            if (null == subObject) {
                return;
            }
            BaseTag parentTag = CoreUtility.FindInParents<BaseTag>(subObject);
            if (null == parentTag) {
                parentObject = null;
                return;
            }
            parentObject = parentTag.gameObject;
        }
        get {
            return subObject;
        }
    }
    public static bool SetSliderValue { get => setSliderValue; set => setSliderValue = value; }

    private GameObject parentObject;
    private GameObject subObject;
    private static bool setSliderValue = false;
    private Slider mainSlider;

	// Use this for initialization
	void Start ()
    {
        // The slider is cached and the event registered here; OnDestroy unregisters it.
        mainSlider = gameObject.GetComponent<Slider>();
        if (TSingletonX<UtilGlobalEvent>.Me != null) {
            TSingletonX<UtilGlobalEvent>.Me.RegisterEvent((int)UtilEventID.EntityRotationAngleChange, EntityRotationAngleChange);
        }
    }

    void OnDestroy() {
        if (TSingletonX<UtilGlobalEvent>.Me != null) {
            TSingletonX<UtilGlobalEvent>.Me.UnregisterEvent((int)UtilEventID.EntityRotationAngleChange, EntityRotationAngleChange);
        }
    }

    public void EntityRotationAngleChange(object angle) {
        // Cleared before the assignment so a SliderValueChange triggered by it skips rotating the
        // entity and only rearms the flag.
        setSliderValue = false;
        if (angle is float) {
            // Example: an angle of 90 becomes slider value 6.
            float val = (float)angle / (float)15;
            if (val == mainSlider.value) {
                setSliderValue = true;                                          // 参数未变更会导致OnValueChanged()不会被触发
            }
            mainSlider.value = val;
        }
    }

    public void SliderValueChange() {
        // setSliderValue is false only when the value came from an event; the entity is then left
        // as it is.
        if (setSliderValue && null != Util.SpecialEntity) {
            if (null != Util.SpecialSubObj) {
                EntityTouchMe entityTouch = Util.SpecialSubObj.GetComponent<EntityTouchMe>();
                if (null != entityTouch) {
                    BaseTag baseTag = Util.SpecialEntity.GetComponent<BaseTag>();
                    if (null != baseTag) {
                        AddForceForLimitExtent(Util.SpecialSubObj, baseTag);
                    }
                }
            }

            // 偏转角度每次15度
            float val = mainSlider.value * 15;
            // Example: slider value 3 gives 45 degrees.
            switch (Util.SpecialEntity.tag)
            {
                case "OnWindow":
                case "OnWall":
                    // Walls and windows keep their local x and y Euler angles and take val as z;
                    // other entities keep x and z and take val as y.
                    Util.SpecialEntity.transform.localRotation = Quaternion.Euler(Util.SpecialEntity.transform.localRotation.eulerAngles.x, Util.SpecialEntity.transform.localRotation.eulerAngles.y, val);
                    break;
                default:
                    Util.SpecialEntity.transform.localEulerAngles = new Vector3(Util.SpecialEntity.transform.localRotation.eulerAngles.x, val, Util.SpecialEntity.transform.localRotation.eulerAngles.z);
                    break;
            }
        }

        // Rearmed so the next user change of the slider rotates the entity.
        setSliderValue = true;
    }

    public void AddForceForLimitExtent(GameObject subObject, BaseTag parentObjectBasetTag)
    {
        // Walks the entity and its attachments to SelectedEntity, makes the sub-object's colliders
        // convex triggers, adds the tag's trigger component and a kinematic, gravity-free
        // Rigidbody.
        BaseTag parentObjectBasetTag1 = parentObjectBasetTag;
        Queue<BaseTag> queue = new Queue<BaseTag>();
        queue.Enqueue(parentObjectBasetTag1);
        while (queue.Count != 0 )
        {
            parentObjectBasetTag1 = queue.Dequeue();
            CoreUtility.setGameObject_layer(parentObjectBasetTag1.gameObject.transform, LayerMask.NameToLayer("SelectedEntity"), "Shadow");
            foreach (GameObject obj in parentObjectBasetTag1.attached)
            {
                BaseTag objBaseTag = obj.GetComponent<BaseTag>();
                if (objBaseTag != null)
                {
                    queue.Enqueue(objBaseTag);
                }
            }
        }


        if (subObject.GetComponent<MeshCollider>())
        {
            subObject.GetComponent<MeshCollider>().convex = true;
            subObject.GetComponent<MeshCollider>().isTrigger = true;
        }

        if (subObject.GetComponent<BoxCollider>())
        {
            subObject.GetComponent<BoxCollider>().isTrigger = true;
        }
        switch (parentObjectBasetTag.gameObject.tag)
        {
            case "OnFloor":
            case "OnDesk":
                FloorTrigger floorTrigger = subObject.GetComponent<FloorTrigger>();
                if (null == floorTrigger)
                {
                    subObject.AddComponent<FloorTrigger>();
                }
                else
                {
                    subObject.GetComponent<FloorTrigger>().autoDestroy = false;
                }
                break;
            case "OnWall":
                WallTrigger wallTrigger = subObject.GetComponent<WallTrigger>();
                if (null == wallTrigger)
                {
                    subObject.AddComponent<WallTrigger>();
                }
                else
                {
                    subObject.GetComponent<WallTrigger>().autoDestroy = false;
                }
                break;
            default:
                break;
        }


        if (null == subObject.GetComponent<Rigidbody>())
        {
            Rigidbody rigid1 = subObject.AddComponent<Rigidbody>();
            rigid1.useGravity = false;
            rigid1.isKinematic = true;
        }
        else
        {
            Rigidbody rigid = subObject.GetComponent<Rigidbody>();
            rigid.useGravity = false;
            rigid.isKinematic = true;
        }
    }
}
