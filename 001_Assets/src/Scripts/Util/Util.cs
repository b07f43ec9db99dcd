// The app's scene roots: each is found by its path on first use, below its root even while that root is hidden
// (SceneRoot and the Special* selection are set by callers).
using UnityEngine;

public static class Util
{
    /// <summary>
    /// Cached lookups, one per property below. Each stays null until its object is found. Unity's
    /// null test also treats a destroyed object as null, so a cache whose object was destroyed is
    /// searched again.
    /// </summary>
    private static GameObject ms_mainRootObj;
    private static GameObject ms_playerRoot;
    private static GameObject ms_mainCameraObj;
    private static GameObject ms_easyTouch;
    private static GameObject ms_sceneEntity;
    private static GameObject ms_entityRoot;
    private static GameObject ms_entityProductRoot;
    private static GameObject ms_entityCameraObject;
    private static GameObject ms_specialCameraObj;
    private static GameObject ms_tranController;
    private static GameObject ms_uiRootObject;
    private static GameObject ms_uiCameraObject;

    public static GameObject SceneRoot;
    public static GameObject SpecialEntity;
    public static GameObject SpecialSubObj;
    public static string SpecialID;

    /// <summary>
    /// Returns the cached object and searches only while the cache is null. A failed search leaves
    /// the cache null, so the next call searches again.
    /// </summary>
    private static GameObject Find(ref GameObject cached, string path)
    {
        if (null == cached)
        {
            // Scene3D.quanjing hides WorldRoot before SceneEntity is first looked up
            int slash = path.IndexOf('/');
            // The first path segment picks the root, which is looked up through its own cached
            // property; a path with no slash, such as WorldRoot, gets no root. Example: in
            // WorldRoot/Player/Camera the slash is at 9, so MainRootObj is searched for
            // Player/Camera.
            GameObject root = slash < 0 ? null : path.StartsWith("UIRoot/") ? UIRootObject : path.StartsWith("EntityRoot/") ? EntityRoot : MainRootObj;
            // Transform.Find walks below the root and also finds inactive children, which
            // GameObject.Find does not.
            Transform t = null == root ? null : root.transform.Find(path.Substring(slash + 1));
            // Fallback when there is no root or nothing under it. GameObject.Find only sees active
            // objects, so a root with no slash must be active when it is first asked for.
            cached = null != t ? t.gameObject : GameObject.Find(path);
        }
        return cached;
    }

    public static GameObject MainRootObj
    {
        get { return Find(ref ms_mainRootObj, "WorldRoot"); }
    }

    public static GameObject PlayerRoot
    {
        get { return Find(ref ms_playerRoot, "WorldRoot/Player"); }
    }

    public static GameObject MainCameraObj
    {
        get { return Find(ref ms_mainCameraObj, "WorldRoot/Player/Camera"); }
    }

    /// <summary>
    /// Reads the Camera component on every call and gives null when the camera object isn't found.
    /// </summary>
    public static Camera MainCamera
    {
        get { return null == MainCameraObj ? null : MainCameraObj.GetComponent<Camera>(); }
    }

    public static GameObject EasyTouch
    {
        get { return Find(ref ms_easyTouch, "WorldRoot/EasyTouch"); }
    }

    public static GameObject SceneEntity
    {
        get { return Find(ref ms_sceneEntity, "WorldRoot/SceneEntity"); }
    }

    public static GameObject EntityRoot
    {
        get { return Find(ref ms_entityRoot, "EntityRoot"); }
    }

    public static GameObject EntityProductRoot
    {
        get { return Find(ref ms_entityProductRoot, "EntityRoot/Product"); }
    }

    public static GameObject EntityCameraObject
    {
        get { return Find(ref ms_entityCameraObject, "EntityRoot/EntityCamera"); }
    }

    public static GameObject SpecialCameraObj
    {
        get { return Find(ref ms_specialCameraObj, "WorldRoot/SpecialCamera"); }
    }

    public static GameObject TranController
    {
        get { return Find(ref ms_tranController, "WorldRoot/TranController"); }
    }

    public static GameObject UIRootObject
    {
        get { return Find(ref ms_uiRootObject, "UIRoot"); }
    }

    public static GameObject UICameraObject
    {
        get { return Find(ref ms_uiCameraObject, "UIRoot/UICamera"); }
    }

    public static Camera UICamera
    {
        get { return null == UICameraObject ? null : UICameraObject.GetComponent<Camera>(); }
    }

    /// <summary>
    /// Real seconds since startup, unaffected by Time.timeScale.
    /// </summary>
    public static float systemTime
    {
        get { return Time.realtimeSinceStartup; }
    }

    /// <summary>
    /// Scaled game time at the start of the frame, the same clock the global timer schedules on.
    /// </summary>
    public static float systemTime1
    {
        get { return Time.time; }
    }
}
