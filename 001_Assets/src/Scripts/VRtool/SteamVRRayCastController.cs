/*
 * Builds and drives a laser pointer for a SteamVR tracked controller. A holder parented to the
 * controller carries a stretched cube as the beam and a small sphere as the tip. Init must run
 * after construction, because it creates these objects and the material before Update,
 * TogglePointer or any tint change can use them. Each Update while the beam is visible casts
 * forward from the controller, first against the VrUI layer and then against scene layers.
 * GetPointerBeamLength records the contact target and picks a tint, and SetPointerTransform
 * stretches the beam to the result. RaycastBounds offers a separate cast with movement masks that
 * leaves the beam alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class SteamVRRayCastController
{
    /// <summary>
    /// Whether the pointer is meant to be shown; SwitchToggleRayCast and CheckTogglePointer keep it
    /// in step with the beam's active state.
    /// </summary>
    private bool switchRaycastGrip;
    public bool SwitchRaycastGrip
    {
        get { return switchRaycastGrip; }
        set
        {
            switchRaycastGrip = value;
        }
    }

    /// <summary>
    /// Init, Update and RaycastBounds all dereference this, so the constructor must have received a
    /// non-null tracked object before they are called.
    /// </summary>
    private GameObject SteamVR_TrackedObject;
    public float pointerThickness = 0.002f;
    /// <summary>
    /// Beam length on a miss and the cap on a hit; every cast here reaches only 10 units, so with
    /// the default 100 a hit always shortens the beam.
    /// </summary>
    public float pointerLength = 100f;
    public bool showPointerTip = true;
    /// <summary>
    /// The tip's local z scale is also used to pull it back by half its depth so it sits at the
    /// beam's end.
    /// </summary>
    private Vector3 pointerTipScale = new Vector3(0.05f, 0.05f, 0.05f);
    private GameObject pointerHolder;
    private GameObject pointer;
    private GameObject pointerTip;
    private float pointerContactDistance = 0f;

    private Transform pointerContactTarget = null;

    /// <summary>
    /// Taken from the tip's world position before the beam is resized, so it holds where the tip
    /// was after the previous frame's resize.
    /// </summary>
    private Vector3 destinationPosition;
    public Color pointerHitColor = new Color(0f, 0.5f, 0f, 1f);
    public Color pointerHitTouchColor = new Color(0f, 0f, 0.6f, 1f);
    public Color pointerMissColor = new Color(0.8f, 0f, 0f, 1f);
    public Color pointerVRUIColor = new Color(0.3f, 0.7f, 0.9f, 1f);
    /// <summary>
    /// One material is shared by beam and tip, so a single tint change recolours both.
    /// </summary>
    protected Material pointerMaterial;
    public GameObject SteamVR_TrackedGameObject
    {
        get
        {
            return SteamVR_TrackedObject;
        }
    }
    public Transform PointerContactTarget
    {
        get
        {
            return pointerContactTarget;
        }
    }
    private Ray pointerRaycast;
    /// <summary>
    /// Each mask sets one bit per layer index, resolved by name when the instance is created.
    /// </summary>
    private int rayLayermaskForUI = 1 << LayerMask.NameToLayer("VrUI");
  
    private int rayLayermask = 1 << LayerMask.NameToLayer("Entity") | 1 << LayerMask.NameToLayer("SelectedEntity")| 
        1 << LayerMask.NameToLayer("Wall")|1 << LayerMask.NameToLayer("Floor")|1 << LayerMask.NameToLayer("Ceiling")
        | 1 << LayerMask.NameToLayer("Door")| 1 << LayerMask.NameToLayer("DoorController") |1 << LayerMask.NameToLayer("Window") 
        | 1 << LayerMask.NameToLayer("Curtain") | 1 << LayerMask.NameToLayer("Ceiling");

    /// <summary>
    /// Leaves out Entity and SelectedEntity, so the placement cast passes through entities and
    /// finds only room surfaces.
    /// </summary>
    private int rayLayermaskForMoving = 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Floor") 
        | 1 << LayerMask.NameToLayer("Ceiling")
        | 1 << LayerMask.NameToLayer("Door") | 1 << LayerMask.NameToLayer("DoorController") | 1 << LayerMask.NameToLayer("Window") 
        | 1 << LayerMask.NameToLayer("Curtain") | 1 << LayerMask.NameToLayer("Ceiling");
    /// <summary>
    /// Adds Entity but not SelectedEntity; RaycastBounds uses it when called with isRayEntity true.
    /// </summary>
    private int rayLayermaskNotContainSelectForMoving = 1 << LayerMask.NameToLayer("Entity") | 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Floor")
        | 1 << LayerMask.NameToLayer("Ceiling")
        | 1 << LayerMask.NameToLayer("Door") | 1 << LayerMask.NameToLayer("DoorController") | 1 << LayerMask.NameToLayer("Window")
        | 1 << LayerMask.NameToLayer("Curtain") | 1 << LayerMask.NameToLayer("Ceiling");

    private int m_HitTouchLayer;
    /// <summary>
    /// When true, every beam state (hit, miss or UI) is tinted with pointerHitTouchColor instead of
    /// its usual colour.
    /// </summary>
    private bool raycastForHitTouch = false;
    /// <summary>
    /// The public call switch ray and touch pad layer function. Note: the vr ui layer is VrUI. 
    /// If select the UI object and process this object.
    /// </summary>
    public bool RaycastForHitTouch
    {
        get { return raycastForHitTouch; }
        set { raycastForHitTouch = value; }
    }

    /// <summary>
    /// Starts the hit touch layer and this layer object.
    /// </summary>
    /// <param name="layerObject">Layer object.</param>
    public void StartHitTouchLayer(GameObject layerObject)
    {
        // A null object switches hit-touch tinting off rather than failing.
        if (layerObject == null)
        {
            raycastForHitTouch = false;
            return;
        }
        m_HitTouchLayer = layerObject.layer;
        raycastForHitTouch = true;
    }

    /// <summary>
    /// Only stores the controller's GameObject; no pointer objects exist until Init runs.
    /// </summary>
    public SteamVRRayCastController(SteamVR_TrackedObject trackedObject)
    {
        if (null != trackedObject)
        {
            SteamVR_TrackedObject = trackedObject.gameObject;
        }
    }

    public void Init()
    {
        InitPointer();
        // Created after InitPointer, so the beam keeps the primitive's default material until the
        // first UpdatePointerMaterial call assigns this one.
        pointerMaterial = new Material(Shader.Find("Oblavel/TbOverlayShade_Transparent"));
        pointerMaterial.SetColor("_ColorTint", pointerMissColor);
    }

    /// <summary>
    /// Handles the private trackedobj.
    /// </summary>
    /// <returns>The index.</returns>
    public int DeviceID()
    {
        // Returned when there is no controller or it lacks a SteamVR_TrackedObject component;
        // otherwise the component's index is returned as an int.
        int who_know = -1;
        if (null != SteamVR_TrackedObject)
        {
            SteamVR_TrackedObject trackedObj = SteamVR_TrackedObject.GetComponent<SteamVR_TrackedObject>();
            if (null != trackedObj)
            {
                return (int)trackedObj.index;
            }
        }
        return who_know;
    }

    public void Update()
    {
        // Skipped while the beam is hidden, so the last contact target is kept until the beam is
        // shown again.
        if (pointer.gameObject.activeSelf)
        {
            pointerRaycast = new Ray(SteamVR_TrackedObject.transform.position, SteamVR_TrackedObject.transform.forward);
            RaycastHit hit;
            // UI is checked first with its own mask, so a UI panel 5 units away wins over a wall
            // at 2 units and the beam reaches 5.
            bool bHit = Physics.Raycast(pointerRaycast, out hit, 10, rayLayermaskForUI);
            if (bHit)
            {
                float setPointerLength = GetPointerBeamLength(bHit, hit);
                SetPointerTransform(setPointerLength, pointerThickness);
            }
            else
            {
                // Only on a UI miss; this result, hit or miss, feeds the same length and tint
                // logic.
                bHit = Physics.Raycast(pointerRaycast, out hit, 10, rayLayermask);
                float setPointerLength = GetPointerBeamLength(bHit, hit);
                SetPointerTransform(setPointerLength, pointerThickness);
            }
        }
    }

    /// <summary>
    /// Raycasts the bounds.
    /// </summary>
    /// <param name="isRayEntity">If set to <c>true</c> is ray entity.</param>
    /// <param name="pointerCollidedWith">Pointer collided with.</param>
    /// <param name="rayHit">If set to <c>true</c> ray hit.</param>
    public void RaycastBounds(bool isRayEntity, out RaycastHit pointerCollidedWith, out bool rayHit)
    {
        // Rebuilds the ray from the current pose, so it works without Update; it changes neither
        // the beam nor the contact target.
        pointerRaycast = new Ray(SteamVR_TrackedObject.transform.position, SteamVR_TrackedObject.transform.forward);
        if (isRayEntity)
            rayHit = Physics.Raycast(pointerRaycast, out pointerCollidedWith, 10f, rayLayermaskNotContainSelectForMoving);
        else
            rayHit = Physics.Raycast(pointerRaycast, out pointerCollidedWith, 10f, rayLayermaskForMoving);
    }

    private void InitPointer()
    {
        // The holder sits at the controller's origin, so the beam follows the controller's
        // movement.
        pointerHolder = new GameObject(string.Format("[{0}]PlayerObject_WorldPointer_SimplePointer_Holder",SteamVR_TrackedObject.name));
        pointerHolder.transform.parent = SteamVR_TrackedObject.transform;
        pointerHolder.transform.localPosition = Vector3.zero;

        pointer = GameObject.CreatePrimitive(PrimitiveType.Cube);
        pointer.transform.name = string.Format("[{0}]PlayerObject_WorldPointer_SimplePointer_Pointer", SteamVR_TrackedObject.name);
        pointer.transform.parent = pointerHolder.transform;
        // Trigger colliders with kinematic bodies do not push physics objects. Layer 2 is Unity's
        // built-in Ignore Raycast layer, which keeps the pointer out of casts that use default
        // masks.
        pointer.GetComponent<BoxCollider>().isTrigger = true;
        pointer.AddComponent<Rigidbody>().isKinematic = true;
        pointer.layer = 2;

        pointerTip = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        pointerTip.transform.name = string.Format("[{0}]PlayerObject_WorldPointer_SimplePointer_PointerTip", SteamVR_TrackedObject.name);
        pointerTip.transform.parent = pointerHolder.transform;
        pointerTip.transform.localScale = pointerTipScale;
        pointerTip.GetComponent<SphereCollider>().isTrigger = true;
        pointerTip.AddComponent<Rigidbody>().isKinematic = true;
        pointerTip.layer = 2;
      
        // Starts at full length and hidden until TogglePointer(true).
        SetPointerTransform(pointerLength, pointerThickness);
        TogglePointer(false);
    }

    private void SetPointerMaterial()
    {
        pointer.GetComponent<MeshRenderer>().material = pointerMaterial;
        pointerTip.GetComponent<MeshRenderer>().material = pointerMaterial;
    }

    public void SwitchToggleRayCast(bool isRay)
    {
        // Flips the stored state and applies it; the argument is not read.
        SwitchRaycastGrip = !SwitchRaycastGrip;
        TogglePointer(SwitchRaycastGrip);
    }

    public void CheckTogglePointer(bool state)
    {
        // Acts only on a change, so repeated calls with the same state do nothing.
        if (state != SwitchRaycastGrip)
        {
            SwitchRaycastGrip = state;
            TogglePointer(state);
        }
    }

    public void TogglePointer(bool state)
    {
        pointer.gameObject.SetActive(state);
        // The tip follows the beam only when showPointerTip is set; changing that flag takes
        // effect on the next toggle.
        bool pointerTipActiveState = showPointerTip ? state : false;
        pointerTip.gameObject.SetActive(pointerTipActiveState);
    }

    private void SetPointerTransform(float setLength, float setThicknes)
    {
        // A Cube primitive is unit-sized and centred, so scaling z to the length and moving its
        // centre to about half of it makes it run from the holder outward: length 4 gives scale 4
        // and centre near 2, spanning 0 to 4.
        float zValue = setLength / 2.00001f;

        pointer.transform.localScale = new Vector3(setThicknes, setThicknes, setLength);
        pointer.transform.localPosition = new Vector3(0f, 0f, zValue);

        // With the default 0.05 tip scale and length 4, the tip centre lands at 3.975, so the
        // sphere ends at the beam's far end.
        pointerTip.transform.localPosition = new Vector3(0f, 0f, setLength - (pointerTip.transform.localScale.z / 2f));

        pointerHolder.transform.localRotation = Quaternion.identity;
    }

    private float GetPointerBeamLength(bool hasRayHit, RaycastHit collidedWith)
    {
        float setLength = pointerLength;

        // Drops the old contact when nothing is hit or a different object is hit, and sets a
        // fallback tint; on a hit the block below immediately sets the new target and tint.
        if (!hasRayHit || (pointerContactTarget && pointerContactTarget != collidedWith.transform))
        {
            if (pointerContactTarget != null)
            {
                PointerOut();
            }

            pointerContactDistance = 0f;
            pointerContactTarget = null;
            destinationPosition = Vector3.zero;
            if (raycastForHitTouch)
            {
                UpdatePointerMaterial(pointerHitTouchColor);
            }
            else
            {
                UpdatePointerMaterial(pointerMissColor);
            }
        }


        if (hasRayHit)
        {
            pointerContactDistance = collidedWith.distance;
            pointerContactTarget = collidedWith.transform;
            destinationPosition = pointerTip.transform.position;
            // Entity, SelectedEntity, Wall, Floor and Curtain count as interactive and get the hit
            // colour; other hit layers get the VrUI colour or the miss colour.
            if (IsInteraLayer(pointerContactTarget.gameObject.layer))
            {
                if (raycastForHitTouch)
                {
                    UpdatePointerMaterial(pointerHitTouchColor);
                }
                else
                {
                    UpdatePointerMaterial(pointerHitColor);
                }
                PointerIn();
            }
            else
            {
                if (raycastForHitTouch)
                {
                    UpdatePointerMaterial(pointerHitTouchColor);
                }
                else if (pointerContactTarget.gameObject.layer == LayerMask.NameToLayer("VrUI"))
                {
                    UpdatePointerMaterial(pointerVRUIColor);
                }
                else
                {
                    UpdatePointerMaterial(pointerMissColor);
                }
                PointerOut();
            }
            
        }

        // For example, a hit at 3.2 gives a 3.2 beam, while a miss keeps pointerLength.
        if (hasRayHit && pointerContactDistance < pointerLength)
        {
            setLength = pointerContactDistance;
        }

        return setLength;
    }

    private bool IsInteraLayer(int layer)
    {
        if (layer == LayerMask.NameToLayer("Entity") || layer == LayerMask.NameToLayer("SelectedEntity")||
            layer == LayerMask.NameToLayer("Wall") || layer == LayerMask.NameToLayer("Floor") || layer == LayerMask.NameToLayer("Curtain") )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Writes the tint and then reassigns the material to both renderers on every call.
    /// </summary>
    protected void UpdatePointerMaterial(Color color)
    {
        pointerMaterial.SetColor("_ColorTint", color);
        SetPointerMaterial();
        
    }

    private void PointerIn()
    {
    }

    private void PointerOut()
    {
    }
}
