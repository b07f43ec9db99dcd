/*
 * Gaze- and distance-driven visibility state for an object in the VR scene, tied to the IOCcam
 * singleton. UnHide, given a raycast hit, shows the object and records the frame. Update, on a
 * staggered frame interval, hides it again once iocCam.hideDelay frames pass without a fresh hit.
 * Every write to hidden raises global event 213 when hiding and 212 when showing, so listeners
 * follow the state; this class itself touches no renderers.
 */
using System;
using UnityEngine;
using com.welvilin;

public class IOClodDoorInVR : IOClod
{
    /// <summary>
    /// Hides the base member; the event is raised on every assignment, even when the value does not
    /// change, and before _hidden is updated.
    /// </summary>
    public new bool hidden
    {
        get { return _hidden; }
        set
        {
            if (value)
            {
                if (null != UtilGlobalEvent.Me)
                {
                    UtilGlobalEvent.Me.TriggerEvent(213, this.gameObject);
                }
            }
            else
            {
                if (null != UtilGlobalEvent.Me)
                {
                    UtilGlobalEvent.Me.TriggerEvent(212, this.gameObject);
                }
            }
            _hidden = value;
        }
    }
    private Vector3 hitPoint;
    private float hitDistance;
    private float lod_1;
    private float lod_2;
    private float lodMargin;
    private bool realtimeShadows;
    private IOCcam iocCam;
    private int counter;
    private bool _hidden;

    private int currentLod;
    private float prevDist;
    private float distOffset;
    private int lods;
    private float dt;
    private float lodDistanceFromCam;
    private float hitTimeOffset;
    private float prevHitTime;
    private bool sleeping;
    private float distanceFromCam;
    private float shadowDistance;
    private int frameInterval;
    private RaycastHit h;
    private Ray r;
    private bool visible;

    private int currentLayer;
    IOCcam iocCamNormal;
    IOCcam iocCamVR;
    /// <summary>
    /// Disables the component when no IOCcam exists. The current layer is stored with
    /// SelectedEntity treated as Entity, so Update and HideAll act only while the object is on that
    /// layer. seek falls in 10 to 59, because the int overload of Random.Range excludes the
    /// maximum.
    /// </summary>
    protected override void Awake()
    {
        shadowDistance = QualitySettings.shadowDistance * 2;
        iocCam = SingletonMonoBehaviour<IOCcam>.Instance;
        if (iocCam == null)
        {
            enabled = false;

        }
        else
        {
            prevDist = 0;
            prevHitTime = Time.time;
            sleeping = true;
            h = new RaycastHit();
        }
        currentLayer = this.gameObject.layer;
        if(currentLayer == LayerMask.NameToLayer("SelectedEntity"))
        {
            currentLayer = LayerMask.NameToLayer("Entity");
        }
        seek = UnityEngine.Random.Range(10, 60);
    }

    /// <summary>
    /// The object starts hidden. A trigger BoxCollider is added when none exists, and the
    /// two-argument Vector3 makes it 0.5 by 0.5 with zero depth.
    /// </summary>
    protected void Start()
    {
        UpdateValues();
        lods = 0;
        Initialize();
        if (gameObject.GetComponent<BoxCollider>() == null)
        {
            BoxCollider _col = gameObject.AddComponent<BoxCollider>();
            _col.isTrigger = true;
            _col.size = new Vector3(.5f, 0.5f);
        }
        hidden = true;
        counter = 0;
        
    }

    public override void UpdateRender()
    {

    }
    public override void Initialize()
    {
        if (iocCam == null)
        {
            return;
        }

        if (iocCam.enabled)
        {

        }
        else
        {
            enabled = false;
            ShowLod(1f);
        }
    }

    private void OnCameraChange(object _isVR)
    {
    }
    protected override void Update()
    {
        if(!(bool)iocCam)
        {
            return;
        }

        if(iocCam.isCapturing)
        {
            ShowLodForCapture();
            return;
        }

        if (this.gameObject.layer != currentLayer)
        {
            return;
        }

        if (!iocCam.enabled)
        {
            return;
        }
        if (!this.enabled)
        {
            this.enabled = true;
        }

        
        // Staggers checks per object over a period of 10 + seek frames, which is 20 to 69; with
        // seek 25 the hide check runs on frames 35, 70 and 105, and the shadow distance update
        // runs where the remainder is 5.
        frameInterval = Time.frameCount % (10 + seek);
        if (frameInterval == 0)
        {
            bool lodOnly = LodOnly;
            if (!lodOnly)
            {
                // Hides only after iocCam.hideDelay frames have passed since counter was last
                // refreshed. A visible hit beyond 100 units is re-tested by a ray from the last
                // hit point toward the camera: a blocker with a tag other than the camera's hides
                // the object, otherwise the timer restarts.
                if (!hidden && Time.frameCount - counter > iocCam.hideDelay)
                {
                    currentLod = -1;
                    if (visible && hitDistance > 100)
                    {
                        r = new Ray(hitPoint, iocCam.transform.position - hitPoint);
                        if (Physics.Raycast(r, out h, iocCam.viewDistance))
                        {
                            if (h.transform.tag != iocCam.tag)
                            {
                                Hide();
                            }
                            else
                            {
                                counter = Time.frameCount;
                                depth = h.distance;
                            }
                        }
                    }
                    else if (currentLayer == this.gameObject.layer)
                    {
                        Hide();
                    }
                }
            }
            else if (lodOnly == true)
            {
                // In LOD-only mode the object is not hidden; it is shown at depth 3000 and marked
                // sleeping until UnHide wakes it.
                if (!sleeping && Time.frameCount - counter > iocCam.hideDelay)
                {
                    ShowLod(3000f);
                    sleeping = true;
                }
            }

        }
        else if (realtimeShadows && frameInterval == 5)
        {
            distanceFromCam = Vector3.Distance(transform.position, iocCam.transform.position);
        }

    }

    /// <summary>
    /// A per-object Lod1, Lod2 or LodMargin of 0 means the camera's default is used.
    /// </summary>
    public override void UpdateValues()
    {
        if (!iocCam)
        {
            return;
        }
        if (Lod1 != 0)
        {
            lod_1 = Lod1;
        }
        else
        {
            lod_1 = iocCam.lod1Distance;
        }
        if (Lod2 != 0)
        {
            lod_2 = Lod2;
        }
        else
        {
            lod_2 = iocCam.lod2Distance;
        }
        if (LodMargin != 0)
        {
            lodMargin = LodMargin;
        }
        else
        {
            lodMargin = iocCam.lodMargin;
        }
        realtimeShadows = iocCam.realtimeShadows;
    }

    /// <summary>
    /// Refreshing counter here postpones the hide in Update. A hidden object is shown at the hit
    /// distance. Otherwise, when lods is positive, the depth is refreshed if the distance changed
    /// by more than lodMargin or more than a second passed since the previous hit.
    /// </summary>
    public override void UnHide(RaycastHit h)
    {

        

        if (!this.enabled)
        {
            this.enabled = true;
        }
        counter = Time.frameCount;
        hitPoint = h.point;
        hitDistance = h.distance;
        if (hidden)
        {

            hidden = false;
            ShowLod(h.distance);
        }
        else if (lods > 0)
        {
            distOffset = (prevDist - h.distance);
            hitTimeOffset = Time.time - prevHitTime;
            prevHitTime = Time.time;
            if (Mathf.Abs(distOffset) > lodMargin | hitTimeOffset > 1f)
            {
                ShowLod(h.distance);
                prevDist = h.distance;
                sleeping = false;
            }
        }
    }

    public override void ShowLodForCapture(){
        hidden = true;
    }
    public override void ShowLod(float d){
        hidden = false;
        depth = d;}
    /// <summary>
    /// Objects on the SelectedEntity layer are never hidden; the call logs an error instead.
    /// </summary>
    public override void Hide()
    {
        if(this.gameObject.layer == LayerMask.NameToLayer("SelectedEntity"))
        {
            Debug.LogError("LayerDefine.SelectEntity won't hide!");
            return;
        }
        hidden = true;
    }

    void OnDestroy()
    {
        if (null != UtilGlobalEvent.Me)
        {
            UtilGlobalEvent.Me.UnregisterEvent(205, new UtilEventHandler(OnCameraChange));
        }
    }
    /// <summary>
    /// Ignored while capturing or while the object is off the stored layer. In LOD-only mode it
    /// moves prevHitTime back 3 seconds, so the next UnHide sees more than 1 second elapsed and
    /// refreshes the depth whatever the distance.
    /// </summary>
    public override void HideAll()
    {
        bool lodOnly = LodOnly;
        if (this.gameObject.layer != currentLayer)
        {
            return;
        }
        if(iocCam.isCapturing)
        {
            return;
        }
        if (!lodOnly) {
            hidden = true;
        } else if (lodOnly == true ) {
            prevHitTime = prevHitTime - 3f;
            ShowLod(3000f);
        }
    }

    private int seek = 0;
    private float depth;
}
