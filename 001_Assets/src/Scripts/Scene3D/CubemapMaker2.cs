/*
 * Captures a 360° panorama and uploads it face by face. CreateCubemap checks for a main camera and
 * allocates a cubemap. It then starts the startCapture coroutine, which moves the player onto a
 * floor reference point and renders the cubemap from the main camera. Send360ToServer then walks
 * the EnumDir names through the shared index field. Each face is converted to a JPG by
 * ExportSingle and posted by the overload that builds the HTTP form. Only when a face succeeds is
 * the next one uploaded. After the last face or any failure, index is reset to -1 and the loading
 * UI is restored.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;//多线程
using Pathfinding;
using Pathfinding.RVO;
using Debug = UnityEngine.Debug;
using SimpleJSON;
using Oblavel;
using BestHTTP;
using BestHTTP.Forms;
using com.welvilin;

public class CubemapMaker2 : MonoBehaviour {

    /// <summary>
    /// Set in Start, so it stays null until this component has started; if several instances start,
    /// the last one wins.
    /// </summary>
    public static CubemapMaker2 Instance;
    private void Start() {
        Instance = this;
    }

    public string path;  //保存路径
    public string fileName;
    /// <summary>
    /// Edge length in pixels of each cubemap face; ExportSingle builds its textures from this
    /// value, so it must still match the cubemap when faces are read.
    /// </summary>
    public int size = 1024;  //当前贴图大小( help cubemap中的边长大小相同)
    public TextureFormat textureFormat = TextureFormat.ARGB32;
    public bool mipmap;
    private Vector3 rotation;
    public Cubemap cubemap; // help cubemap
    public CameraOptions cameraOption = new CameraOptions();
    private CameraOptions beforeCam;
    public bool is_All;
    /// <summary>
    /// -1 means no upload is running; otherwise it is the position in the EnumDir names of the face
    /// currently being uploaded.
    /// </summary>
    private int index = -1;
    private string tips = "保存";


    private void Update() {
        if (Application.isEditor) {
            // Editor-only shortcut for triggering a capture by hand.
            if (Input.GetKeyDown(KeyCode.F12)) {
                CreateCubemap();
            }
        }
    }

    public void CreateCubemap() {
        // Both listed space values give 1024; any other space_num keeps the size set in the
        // inspector.
        if (Scene3D.Me.space_num == 0) {
            size = 1024;
        } else if (Scene3D.Me.space_num == 1) {
            size = 1024;
        }
        Camera cam = Camera.main;
        if (cam == null) {
            try {
                Oblavel.HomeBarNative.TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("没有正确设置相机main!");
            } catch (System.Exception) {
            }
            return;
        }
        tips = "截图中.";
        Scene3D.Me.SetLoadProgress("截图中..", 0, 0);

        DebugLog("准备截图！初始化");
        // Always ARGB32 with mipmaps, whatever textureFormat and mipmap are set to.
        cubemap = new Cubemap(size, TextureFormat.ARGB32, true);

        DebugLog("准备截图！初始化完成");

        StartCoroutine(startCapture(cubemap, cam));
    }

    void DebugLog(string log) {


    }
    /// <summary>
    /// Order matters: occlusion capture is started, frames are allowed to pass, the player is
    /// moved, and only then is the cube rendered. Capture stops before uploading begins.
    /// </summary>
    IEnumerator startCapture(Cubemap cubemap, Camera cam) {
        SingletonMonoBehaviour<IOCcam>.Instance.StartCapture();

        // Waits for the end of the current frame and then one more frame before rendering.
        yield return new WaitForEndOfFrame();


        yield return null;

        DebugLog("开始截图！");
        TryToSetPlayerPostion();
        // Renders all six faces from the camera's position into the cubemap, at the size it was
        // created with.
        cam.RenderToCubemap(cubemap);

        DebugLog("完成截图！");

        yield return null;

        SingletonMonoBehaviour<IOCcam>.Instance.StopCapture();

        tips = "开始保存.";
        Scene3D.Me.SetLoadProgress("开始保存..", 0.5f, 0.5f);

        DebugLog("开始保存！");
        // Starts the face-by-face upload chain; it continues through callbacks after this
        // coroutine ends.
        Send360ToServer();
    }

    /// <summary>
    /// Casts a ray of at most 3 units from the player on the Floor layer. On a hit, the floor's tag
    /// selects a reflection transform. The player is then moved to that transform's x and z.
    /// </summary>
    void TryToSetPlayerPostion() {

        Transform playerTraans = Util.PlayerRoot.transform;
        // The ray aims at a point with y = -1 and this object's z. The Ray constructor normalises
        // the direction, so only the 3-unit limit bounds the distance.
        Ray ray1 = new Ray(playerTraans.position, (new Vector3(playerTraans.position.x, (float)-1, transform.position.z) - playerTraans.position));
        Debug.DrawRay(ray1.origin, ray1.direction, Color.red, 5f);
        RaycastHit hit;
        if (Physics.Raycast(ray1, out hit, 3f, 1 << LayerMask.NameToLayer("Floor"))) {
            Transform tra = ReflectFatory.Instance.GetReflectionProTransform(hit.transform.tag);
            if (tra != null) {
                // Height is forced to 0, whatever the reference transform's y is.
                playerTraans.position = new Vector3(tra.position.x, 0, tra.position.z);
                Debug.LogError("已经设置好了！");
            }
        } else {
            Debug.LogError("射线无法到达！");
        }
    }

    /// <summary>
    /// Returns a new texture of the same size in which row y takes the source's row height - 1 - y.
    /// The source texture is destroyed, so callers must keep only the returned one.
    /// </summary>
    Texture2D Flip(Texture2D sourceTex) {
        Texture2D flipTex = new Texture2D(sourceTex.width, sourceTex.height, sourceTex.format, true);
        for (int y = 0; y < sourceTex.height; y++) {
            for (int x = 0; x < sourceTex.width; x++) {
                Color color = sourceTex.GetPixel(sourceTex.width + x, sourceTex.height - 1 - y);
                flipTex.SetPixel(x, y, color);
            }
        }

        UnityEngine.Object.DestroyImmediate(sourceTex);
        return flipTex;
    }

    /// <summary>
    /// Returns a same-sized copy in which each pixel is read from column width - x of the same row.
    /// It destroys the source, like Flip.
    /// </summary>
    Texture2D FlipY(Texture2D sourceTex) {
        Texture2D flipTex = new Texture2D(sourceTex.width, sourceTex.height, sourceTex.format, true);
        for (int y = 0; y < sourceTex.height; y++) {
            for (int x = 0; x < sourceTex.width; x++) {
                Color color = sourceTex.GetPixel(sourceTex.width - x, y);
                flipTex.SetPixel(x, y, color);
            }
        }

        UnityEngine.Object.DestroyImmediate(sourceTex);
        return flipTex;
    }

    /// <summary>
    /// Uploads one face per call. On success, the callback advances index and calls this method
    /// again, so faces go up strictly one after another in EnumDir name order.
    /// </summary>
    public void Send360ToServer() {
        string[] dirs = Enum.GetNames(typeof(EnumDir));
        if (index == -1) {
            index = 0;
        }
        // The name is parsed back to its enum value, so ExportSingle receives the face that
        // matches dirs[index].
        Send360ToServer(dirs[index], ExportSingle((EnumDir)((int)System.Enum.Parse(typeof(EnumDir), dirs[index]))), (bool ok) => {
            if (ok) {

                if (index < dirs.Length - 1) {
                    index++;
                    // Progress grows by 0.1 per face from 0.5. For example, after the second face
                    // succeeds index becomes 2, giving 0.7.
                    Scene3D.Me.SetLoadProgress("正在上传..", 0.5f + index * 0.1f, 0.5f + index * 0.1f);
                    Send360ToServer();
                } else {
                    // Resetting to -1 lets the next capture start again from the first face.
                    index = -1;
                    Debug.LogError("提示：上传成功！");
                    tips = "保存成功.";
                    Scene3D.Me.SetLoadProgress("上传成功!", 1, 1);
                    Scene3D.Me.CloseLoadProgress();
                    if (null != UIManagerController.Me) {
                        UIManagerController.Me.ShowPanel("EasyTouchControls");
                        UIManagerController.Me.ShowPanel("Scene3D");
                    }

                    Oblavel.HomeBarNative.TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("上传成功！");
                    Debug.LogError(Scene3D.Me.Share360Url+"  "+Scene3D.Me.platform);

                        // In space 1, jumps to the first listed space when there is one.
                        // Otherwise, and in space 0, the share-platform panel is shown.
                        if (Scene3D.Me.space_num == 1) {
                            if (Scene3D.Me.SpaceId.Count != 0) {
                                Scene3D.Me.QuickGoUIBtnClick((byte)Scene3D.Me.SpaceId[0], Scene3D.Me.zhanList[0]);
                                // This return skips the cubemap destruction and asset unloading
                                // below.
                                return;
                            } else {
                                Scene3D.Me.IsShare = false;//暂时添加
                                Scene3D.Me.transform.FindChild("SharePlatForm").gameObject.SetActive(true);
                            }
                        } else if (Scene3D.Me.space_num == 0) {
                            Scene3D.Me.IsShare = false;//暂时添加
                            Scene3D.Me.transform.FindChild("SharePlatForm").gameObject.SetActive(true);
                        }
                    try {
                        DestroyImmediate(cubemap);
                    } catch (System.Exception) {
                    }
                    // Unloading is dispatched through UnityThreadHelper.Dispatcher instead of
                    // being run inline here.
                    UnityThreadHelper.Dispatcher.Dispatch(() => {
                        try {
                            Resources.UnloadUnusedAssets();
                        } catch (System.Exception) {
                        }
                    });
                }
            } else {
                // Any failed face ends the chain; the remaining faces are not sent.
                index = -1;
                Debug.LogError("提示！上传失败");
                if (null != UIManagerController.Me) {
                    UIManagerController.Me.ShowPanel("EasyTouchControls");
                    UIManagerController.Me.ShowPanel("Scene3D");
                    Scene3D.Me.IsShare = false;//暂时添加
                }
                Scene3D.Me.CloseLoadProgress();

                Oblavel.HomeBarNative.TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("上传失败！");
            }
        });
    }

    /// <summary>
    /// Posts one JPG face as a multipart form and reports success through callBack.
    /// </summary>
    void Send360ToServer(string dir, byte[] data, Action<bool> callBack) {
        string url = TbServerBridge.Singleton.FormRequiredBaseUrl("upload_360img");
        Debug.LogError("url upload=" + new Uri(url).GetLeftPart(UriPartial.Path));
        //创建请求，填充Form，然后发送 
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, (req, res) => {
            // A null response takes the failure path here and returns without invoking callBack,
            // so the chain stops at this point.
            if (res == null) {
                index = -1;
                Debug.LogError("提示！上传失败");
                if (null != UIManagerController.Me) {
                    UIManagerController.Me.ShowPanel("EasyTouchControls");
                    UIManagerController.Me.ShowPanel("Scene3D");
                    Scene3D.Me.IsShare = false;//暂时添加
                }
                Scene3D.Me.CloseLoadProgress();

                Oblavel.HomeBarNative.TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("上传失败！");
                return;
            }

            //释放二进制数据资源的任务
            UnityThreadHelper.TaskDistributor.Dispatch(() => {
                // Disposing the form fields is dispatched through
                // UnityThreadHelper.TaskDistributor so it runs separately from the response
                // handling.
                if (req.FormImplGet != null && req.FormImplGet.HasBinary) {
                    if (req != null && req.FormImplGet != null && req.FormImplGet.Fields != null) {
                        //Get a list of all fields.
                        List<HTTPFieldData> fields = req.FormImplGet.Fields;

                        foreach (var f in fields) {
                            f.Dispose();
                        }
                    }
                }

            });

            bool isSucc = true;
            JSONNode jNode = null;
            try {
                jNode = JSONNode.Parse(res.DataAsText);
            } catch (System.Exception e) {
                isSucc = false;
                Debug.LogError("分享返回有错误" + e.ToString());
            }
            // Success needs both parseable JSON and an HTTP success status; otherwise the callback
            // receives false.
            if (jNode != null && res.IsSuccess) {
                JSONNode jNode2 = jNode["result"];

                // The face counts as uploaded only when the nested result.result equals 1. The
                // returned url overwrites Share360Url after every face, so the last face's url
                // remains.
                bool IsSucc = jNode2["result"].AsInt == 1 ? true : false;
                Scene3D.Me.Share360Url=jNode2["url"].Value;

                callBack(IsSucc);
            } else {
                callBack(false);
            }


        }, false);

        //发送图片二进制
        request.AddBinaryData(dir.ToString(), data, dir + ".jpg", "application/x-jpg");


        // The channel value's enum name is looked up case-insensitively in spaceNameTag.
        // Enum.Parse throws if no member has that name. The matched member's integer is sent as
        // space_id.
        BaseTag.channelTag mchannelTag = (BaseTag.channelTag)TSingleton<UtilParam>.Me.channel;
        BaseTag.spaceNameTag sceneIDEnum = (BaseTag.spaceNameTag)System.Enum.Parse(typeof(BaseTag.spaceNameTag), mchannelTag.ToString(), true);
        Debug.LogError("LoadingPanel.Me.currentSceneID +UtilParam.Me.channel.ToString()"
            + TSingleton<UtilParam>.Me.newOrOverWrittenDesignWorkId + " " + ((int)sceneIDEnum));
        //设置form
        request.AddField("space_id", (((int)sceneIDEnum) + ""));
        request.AddField("work_id", TSingleton<UtilParam>.Me.newOrOverWrittenDesignWorkId); //work_id
        request.AddField("is_all", is_All ? "1" : "0");

        // SendSync is called before OnProgress is assigned.
        request.SendSync();

        request.OnProgress = OnProgress;

        data = null;//清理data内存
    }

    /// <summary>
    /// Logs the upload fraction: for 512 of 1024 units transferred, it logs 0.5.
    /// </summary>
    void OnProgress(HTTPRequest arg1, int arg2, int arg3) {
        Debug.LogError("上传进度" + ((float)arg2 / (float)arg3));
    }

    /// <summary>
    /// Coroutine alternative that posts one face with WWWForm under a fixed room_id. It calls
    /// callBack only when the request has no error, so on error the caller is never notified.
    /// </summary>
    IEnumerator SendImageToServer(string dir, byte[] data, Action<bool> callBack) {

        //创建请求
        string url = TbServerBridge.Singleton.FormRequiredBaseUrl("upload_360img");

        //创建请求，填充Form，然后发送
        WWWForm newForm = new WWWForm();
        //设置POST请求的参数
        newForm.AddField("room_id", "3165");
        //设置二进制数据
        newForm.AddBinaryData(dir, data, dir + ".jpg");

        WWW w = new WWW(url, newForm);

        yield return w;


        if (w.error == null) {
            JSONNode jNode = JSONNode.Parse(w.text);
            bool isSucc = jNode["result"].AsInt == 1 ? true : false;

            callBack(isSucc);
        }
    }

    /// <summary>
    /// Copies one cubemap face into a size×size texture, mirrors it, and encodes it as JPG at
    /// quality 80.
    /// </summary>
    byte[] ExportSingle(EnumDir dir) {
        //截图坐标转换枚举
        CubemapFace CosFace = CubemapFace.NegativeX;
        // left and right map to PositiveX and NegativeX respectively; top and bottom map to the Y
        // faces.
        switch (dir) {
            case EnumDir.back:
                CosFace = CubemapFace.NegativeZ;
                break;
            case EnumDir.forward:
                CosFace = CubemapFace.PositiveZ;
                break;
            case EnumDir.left:
                CosFace = CubemapFace.PositiveX;
                break;
            case EnumDir.right:
                CosFace = CubemapFace.NegativeX;
                break;
            case EnumDir.top:
                CosFace = CubemapFace.PositiveY;
                break;
            case EnumDir.bottom:
                CosFace = CubemapFace.NegativeY;
                break;

        }

        Texture2D last = new Texture2D(size, size, TextureFormat.ARGB32, false);
        // With size 1024, GetPixels returns 1,048,576 colours, which fills the new texture
        // exactly.
        Color[] colors = cubemap.GetPixels(CosFace);
        last.SetPixels(colors, 0);
        // top and bottom are mirrored column-wise by FlipY; every other face goes through Flip.
        switch (dir) {
            case EnumDir.top:
            case EnumDir.bottom:
                last = FlipY(last);
                break;
            default:
                last = Flip(last);
                break;
        }
        last.Apply();
        byte[] bytes = last.EncodeToJPG(80);
        DestroyImmediate(last);
        return bytes;
    }

    /// <summary>
    /// Maps each cubemap face to a fixed Euler rotation; PositiveZ falls into the default case and
    /// gets a 180° turn about Y.
    /// </summary>
    Quaternion RotationOfRevert(CubemapFace face) {
        Quaternion qu;
        switch (face) {
            case CubemapFace.PositiveX:
                qu = Quaternion.Euler(0, -90.0f, 0.0f);
                break;
            case CubemapFace.NegativeX:
                qu = Quaternion.Euler(0, 90, 0);
                break;
            case CubemapFace.PositiveY:
                qu = Quaternion.Euler(90, 0, 0);
                break;
            case CubemapFace.NegativeY:
                qu = Quaternion.Euler(-90, 0, 0);
                break;
            case CubemapFace.NegativeZ:
                qu = Quaternion.identity;
                break;
            default:
                qu = Quaternion.Euler(0, 180, 0.0f);
                break;
        }
        return qu;
    }
}

/// <summary>
/// Plain holder of camera settings.
/// </summary>
public class CameraOptions {
    //相机焦距，相机拍多宽
    public float fieldOfView;
    public float depth;
    public float nearClipPlane;
    public Vector3 rotation;
}
