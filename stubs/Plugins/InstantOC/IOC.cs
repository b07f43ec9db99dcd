// Stand-in for InstantOC occlusion culling (IOCcam, IOClod, IOClodDoor) as the app's modified copy is called: settings and hidden/capture state kept, nothing culled.
using System.Collections.Generic;
using UnityEngine;

public class IOCcam : MonoBehaviour
{
    public static IOCcam Instance { get; private set; }

    public int hideDelay = 50;
    public float viewDistance = 1000f;
    public float lod1Distance;
    public float lod2Distance;
    public float lodMargin;
    public bool realtimeShadows;

    public bool isCapturing { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void StartCapture()
    {
        isCapturing = true;
    }

    public void StopCapture()
    {
        isCapturing = false;
    }

    // Every active object with an IOClod counts as seen by the camera.
    public List<Transform> GetTransformsOnCamera()
    {
        List<Transform> result = new List<Transform>();
        foreach (IOClod lod in FindObjectsOfType<IOClod>())
        {
            if (lod.gameObject.activeInHierarchy)
            {
                result.Add(lod.transform);
            }
        }
        return result;
    }
}

public class IOClod : MonoBehaviour
{
    public float Lod1;
    public float Lod2;
    public float LodMargin;
    public bool LodOnly;
    public bool hidden;

    protected virtual void Awake()
    {
    }

    protected virtual void Update()
    {
    }

    public virtual void Initialize()
    {
    }

    public virtual void UpdateValues()
    {
    }

    public virtual void UpdateRender()
    {
    }

    public virtual void UnHide(RaycastHit h)
    {
        hidden = false;
    }

    public virtual void ShowLod(float d)
    {
        hidden = false;
    }

    public virtual void ShowLodForCapture()
    {
        hidden = false;
    }

    public virtual void Hide()
    {
        hidden = true;
    }

    public virtual void HideAll()
    {
        hidden = true;
    }
}

public class IOClodDoor : MonoBehaviour
{
}
