// Stand-in for EasyTouch (Hedgehog Team, global-namespace version): the gesture events the app subscribes, raised by the Player/tests; taps pick the object under the screen point with a real Physics.Raycast.
using System.Collections.Generic;
using UnityEngine;

public class Gesture
{
    public Vector2 position;
    public GameObject pickedObject;
}

public class ECamera
{
    public Camera camera;
    public bool guiCamera;

    public ECamera(Camera cam, bool gui)
    {
        camera = cam;
        guiCamera = gui;
    }
}

public class EasyTouch : MonoBehaviour
{
    public delegate void TouchHandler(Gesture gesture);

    public static event TouchHandler On_SimpleTap;
    public static event TouchHandler On_DoubleTap;
    public static event TouchHandler On_LongTap;

    public static EasyTouch instance;

    public static EasyTouch Instance
    {
        get { return instance; }
    }

    static bool s_Enabled = true;

    public LayerMask pickableLayers3D = ~(1 << 2);
    public List<ECamera> touchCameras = new List<ECamera>();

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static void SetEnabled(bool enable)
    {
        s_Enabled = enable;
    }

    /// <summary>
    /// Always false in this stub, so no screen point ever counts as over an NGUI widget; EasyTouch
    /// instead checks the point against its NGUI cameras.
    /// </summary>
    public bool GetIsTouchNGUI(Vector2 position)
    {
        return false;
    }

    // Hooks for the Player/tests: a tap at a screen position, picked through the touch cameras (Camera.main when none).
    public static Gesture RaiseSimpleTap(Vector2 position)
    {
        return Raise(On_SimpleTap, position);
    }

    public static Gesture RaiseDoubleTap(Vector2 position)
    {
        return Raise(On_DoubleTap, position);
    }

    public static Gesture RaiseLongTap(Vector2 position)
    {
        return Raise(On_LongTap, position);
    }

    static Gesture Raise(TouchHandler handler, Vector2 position)
    {
        Gesture gesture = new Gesture();
        gesture.position = position;
        gesture.pickedObject = Pick(position);
        if (s_Enabled && handler != null)
        {
            handler(gesture);
        }
        return gesture;
    }

    static GameObject Pick(Vector2 position)
    {
        List<Camera> cameras = new List<Camera>();
        int mask = ~(1 << 2);
        if (instance != null)
        {
            mask = instance.pickableLayers3D;
            foreach (ECamera e in instance.touchCameras)
            {
                if (e != null && e.camera != null && !e.guiCamera)
                {
                    cameras.Add(e.camera);
                }
            }
        }
        if (cameras.Count == 0 && Camera.main != null)
        {
            cameras.Add(Camera.main);
        }
        foreach (Camera cam in cameras)
        {
            RaycastHit hit;
            if (Physics.Raycast(cam.ScreenPointToRay(position), out hit, Mathf.Infinity, mask))
            {
                return hit.collider.gameObject;
            }
        }
        return null;
    }
}
