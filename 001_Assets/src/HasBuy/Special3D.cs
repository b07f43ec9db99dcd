/*
 * While enabled, this panel shows the Remove, Comment and Detail buttons of the 3D scene's
 * EditorTool along with its own SpecialLayer, and makes a special camera mirror another camera.
 * OnEnable shows these and starts a 0.02 s timer on the global timer that copies the followed
 * camera's position, rotation and field of view. OnDisable hides them, removes that timer and
 * deactivates the special camera. Awake only records the singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel;
using UnityEngine.SceneManagement;
using Common;

public class Special3D : PanelBase
{

    #region Singleton class: Special3D
    static Special3D ms_instance = null;
    public static Special3D Me
    {
        get
        {
            return ms_instance;
        }
    }
    #endregion

    public override void Awake()
    {
        ms_instance = this;
    }

    public override void OnEnable()
    {
        ShowSpecialLayerPanel();
    }

    public override void OnDisable()
    {
        // Me is set only by Awake, so the close step is skipped when no Special3D has awakened.
        if (null != Special3D.Me)
        {
            CloseSpeciallayerPanel();
        }
    }

    void ShowSpecialLayerPanel()
    {
        //Reused the edit panel
        if (null != Scene3D.Me)
        {
            GameObject editorTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/Remove");
            if (null != editorTool)
            {
                editorTool.SetActive(true);
            }

            editorTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/Comment");
            if (null != editorTool)
            {
                editorTool.SetActive(true);
                //Special3D couldn't see the commont,hide it
                EditorTool.Me.msgBoxGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(-325f, 444f);
                EditorTool.Me.msgBoxGrid.GetComponent<RectTransform>().sizeDelta = new Vector2(650f, 0f);
                EditorTool.Me.msgBox.SetActive(false);

                // The comment count is written as a fixed 0 in red rich text.
                CoreUtility.findGameObjectComponentX<Text>(editorTool, "Text").text = string.Format("评论(<color=#FF0000FF>{0}</color>)", 0);
            }

            editorTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/Detail");
            if (null != editorTool)
            {
                editorTool.SetActive(true);
            }
        }

        //Show Interface
        CoreUtility.findGameObject(this.gameObject, "SpecialLayer").SetActive(true);

        //StartFollowcamera
        StartFollowCamera(null);

        // StartFollowCamera must run first because FollowCameraUpdate reads the followCamera field
        // it sets; the timer callback then keeps the special camera in step.
        TSingletonX<UtilGlobalTimer>.Me.AddTimer(0.02f, FollowCameraUpdate);
    }

    void CloseSpeciallayerPanel()
    {
        //Reused the edit panel
        if (null != Scene3D.Me)
        {
            GameObject editorTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/Remove");
            if (null != editorTool)
            {
                editorTool.SetActive(false);
            }

            editorTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/Comment");
            if (null != editorTool)
            {
                editorTool.SetActive(false);
                // Show and close apply the same grid layout, with zero height, and both hide the
                // message box.
                EditorTool.Me.msgBoxGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(-325f, 444f);
                EditorTool.Me.msgBoxGrid.GetComponent<RectTransform>().sizeDelta = new Vector2(650f, 0f);
                EditorTool.Me.msgBox.SetActive(false);
            }

            editorTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/Detail");
            if (null != editorTool)
            {
                editorTool.SetActive(false);
            }
        }
        GameObject closeAct = CoreUtility.findGameObject(this.gameObject, "SpecialLayer");
        if (null != closeAct)
        {
            closeAct.SetActive(false);
        }
        if (null != TSingletonX<UtilGlobalTimer>.Me)
        {
            // RemoveTimer gets the same method group on the same instance, which compares equal to
            // the delegate passed to AddTimer.
            TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(FollowCameraUpdate);
        }
        if (null != Util.SpecialCameraObj)
        {
            Util.SpecialCameraObj.SetActive(false);
        }
    }

    void StartFollowCamera(Camera followCamera)
    {
        // A null argument falls back to Util.MainCamera, which is what ShowSpecialLayerPanel
        // passes.
        if (null != followCamera)
        {
            this.followCamera = followCamera;
        }
        else
        {
            this.followCamera = Util.MainCamera;
        }

        // Pose and field of view are copied before activation, so the special camera starts
        // aligned before the first timer tick.
        Util.SpecialCameraObj.transform.position = this.followCamera.transform.position;
        Util.SpecialCameraObj.transform.rotation = this.followCamera.transform.rotation;
        Util.SpecialCameraObj.GetComponent<Camera>().fieldOfView = this.followCamera.GetComponent<Camera>().fieldOfView;
        Util.SpecialCameraObj.SetActive(true);
    }

    void FollowCameraUpdate()
    {
        Util.SpecialCameraObj.transform.position = followCamera.transform.position;
        Util.SpecialCameraObj.transform.rotation = followCamera.transform.rotation;
        Util.SpecialCameraObj.GetComponent<Camera>().fieldOfView = followCamera.GetComponent<Camera>().fieldOfView;
    }

    /// <summary>
    /// Camera mirrored by FollowCameraUpdate; assigned only in StartFollowCamera.
    /// </summary>
    private Camera followCamera;
}
