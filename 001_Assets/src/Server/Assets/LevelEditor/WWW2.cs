/*
 * Loads remote assets for the level editor by wrapping Unity WWW and BestHTTP requests, and
 * reports start, progress, timeout, retry, error and completion through events and a callback. A
 * WWW2 is built from a URL and an optional hash. Its constructor passes it to
 * WWWHelp.Instance.addToList through the dispatcher, and SetWWW starts either a cached or plain
 * WWW download or, when there is no hash, a BestHTTP image request backed by a local file copy.
 * Callers poll progress, directly or through isDone, error or checkTimeout, and each read checks
 * for errors and stalls and may restart SetWWW with a longer timeout. WWW3 instead fetches a JSON
 * model description, caches it under persistentDataPath, builds a GameObject hierarchy from it and
 * loads each child mesh and material separately, sharing results through WWWHelp's dicMesh and
 * dicMaterial dictionaries. Mesh2, EGameObject and WebReqState only hold data, and ListHelpTool
 * adds an in-place list swap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.welvilin;
using UnityEngine;
using Object = UnityEngine.Object;
using Newtonsoft.Json;
using UnityEngine.Profiling;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using UnityEngine.UI;
using System.Net.Security;
using System.Net;

public class WWW2 : IDisposable
{
    public delegate void OnDone(WWW2 www);
    public delegate void OnError(WWW2 www, string error);
    public delegate void OnProgress(WWW2 www, float whichDesignSetDataObj);
    public delegate void OnRetry(WWW2 www);
    public delegate void OnStart(WWW2 www);
    public delegate void OnTimeout(WWW2 www);

    public event OnProgress _OnProgress;
    public event OnStart _OnStart;
    public event OnError _OnError;
    public event OnRetry _OnRetry;
    public event OnTimeout _OnTimeout;
    public event OnDone _OnDone;

    private WWW _www = null;
    protected WWW www
    {
        get
        {
            return _www;
        }
        set
        {
            _www = value;
        }
    }

    protected string url = null;

    public string Name
    {
        get
        {
            return _name;
        }
    }

    /// <summary>
    /// Bundle hash text; when null or empty, SetWWW skips WWW entirely and sends a BestHTTP image
    /// request instead.
    /// </summary>
    private string hash128 = null;
    private static List<WWW2> listWWW;

    public bool wasLoad = false;

    /// <summary>
    /// 加载超时时间
    /// </summary>
    private float timeOut = 30;
    /// <summary>
    /// Real time of the latest SetWWW call, exposed as startTime.
    /// </summary>
    private float timer = 0;

    /// <summary>
    /// 是否加载失败
    /// </summary>
    private bool failed = false;


    public static int max = 4;
    public static int loadedNo = 0;

    /// <summary>
    /// 失败后强制结束时间
    /// </summary>
    public int forceTimeout = -1;

    /// <summary>
    /// Shared by every instance: SetWWW appends "url*hash" on each call, retries included.
    /// </summary>
    private static List<string> urlList = new List<string>();
    private static string contentList = string.Empty;
    private Texture2D _texture;
    /// <summary>
    /// Completion flag that isDone falls back to when no active WWW is reporting. It is set by the
    /// BestHTTP callback, by SetIsDone and by the short-URL constructor path.
    /// </summary>
    private bool httpReqIsDone;
    private string errorText;
    /// <summary>
    /// Real time of the last observed progress change; progress measures stalls from it against
    /// timeOut.
    /// </summary>
    private float _lastTimeProgress;
    private float _progress;

    public object args
    {
        get
        {
            return _args;
        }
    }

    /// <summary>
    /// Compares args to s with string equality. Any non-string args, null included, gives false.
    /// </summary>
    public bool IsTargetString(string s)
    {
        if (args is string)
        {
            return (string)args == s;
        }
        return false;
    }

    /// <summary>
    /// 重试加载
    /// </summary>
    private bool retry = false;

    /// <summary>
    /// 是否释放掉原始数据
    /// </summary>
    public bool readForDispoing = false;


    /// <summary>
    /// 加载类型
    /// </summary>
    public AssetType loadingType;

    /// <summary>
    /// Counter shared by all instances and bumped on every LoadNo read.
    /// </summary>
    private static int loadNo = 0;
    private string _name;

    /// <summary>
    /// Called from the constructor through the dispatcher, not inline.
    /// </summary>
    public void Startload()
    {
        WWWHelp.Instance.addToList(this);
    }

    /// <summary>
    /// Builds the request state and schedules Startload. Any code that subscribes to events right
    /// after construction depends on the dispatcher running the queued actions later.
    /// </summary>
    public WWW2(string url, string hash128, AssetType loadingType, Action<WWW2> callBack = null, object args = null)
    {
        Debug.Log(1 + " " + url);
        Debug.Log(2 + " " + url);
        wasLoad = false;
        // A URL under 10 characters, such as "a/b.png" (7), takes this path. Error and done are
        // raised through the dispatcher, and loadingType, callBack and args keep their defaults.
        if (string.IsNullOrEmpty(url) || url.Length < 10)
        {
            errorText = "url为空！";
            httpReqIsDone = true;
            UnityThreadHelper.Dispatcher.Dispatch(() =>
                {
                    if (_OnError != null)
                    {
                        _OnError(this, errorText);
                    }
                    if (_OnDone != null)
                    {
                        _OnDone(this);
                    }
                });

            return;
        }
        // Unique name built from the URL and a fresh counter value, for example url + "-3" on the
        // third LoadNo read.
        _name = url + "-" + LoadNo;
        this.url = url;
        // Runs before the hash is stored and before WWWHelp is asked for a WWW, so a local test
        // file replaces url for every later lookup.
        testLocal();
        this.hash128 = hash128;
        httpReqIsDone = false;
        www = WWWHelp.Instance.GetWWW(url, this);
        // Overrides the 30-second field default. Each retry in progress adds 5 more.
        timeOut = 5;
        SwichPlatform();
        this.loadingType = loadingType;
        this.callBack = callBack;
        UnityThreadHelper.Dispatcher.Dispatch(() =>
            {
                Startload();
            });
        _args = args;
    }

    /// <summary>
    /// Used only by WWW3's base call. It sets no fields, so hash128 stays null, httpReqIsDone stays
    /// false and _args stays null, and WWW3 assigns url itself.
    /// </summary>
    public WWW2(string url, Action<WWW3> callback, object args)
    {
    }

    public Action<WWW2> CallBack
    {
        get
        {
            return callBack;
        }
    }

    /// <summary>
    /// Reading has a side effect: the first read returns "1", the next "2", and so on.
    /// </summary>
    public static string LoadNo
    {
        get
        {
            loadNo++;
            return loadNo.ToString();
        }
    }

    private void testLocal()
    {
        if (File.Exists(Application.persistentDataPath + "/TestUnity/" + getLocalUrl()))
        {
            url = "file:///" + Application.persistentDataPath + "/TestUnity/" + getLocalUrl();

        }
        SwichPlatform();
    }
    public string URL
    {
        get
        {
            return url;
        }
    }

    private void SwichPlatform()
    {
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Prefers the WWW texture while a WWW exists without error. Otherwise returns the texture
    /// decoded by the BestHTTP path, which stays null until that request succeeds.
    /// </summary>
    public Texture2D texture
    {
        get
        {
            if (www != null && www.error == null)
            {
                return www.texture;
            }
            return _texture;
        }
    }

    /// <summary>
    /// Returns the text after the last '/', so "a/b/c.png" gives "c.png". A URL with no '/' comes
    /// back whole.
    /// </summary>
    public string getLocalUrl()
    {
        string[] temp = url.Split('/');
        return temp[temp.Length - 1].Substring(0);
    }

    /// <summary>
    /// Starts or restarts loading. The hash path reuses or creates a WWW, and the no-hash path
    /// sends a BestHTTP request. Both paths then reset timer and failed.
    /// </summary>
    public void SetWWW()
    {
        // After a successful start, repeat calls do nothing until progress sets retry for a
        // timeout restart.
        if (wasLoad && !retry)
        {

            return;
        }
        _lastTimeProgress = Time.realtimeSinceStartup;
        httpReqIsDone = false;
        urlList.Add(url + "*" + hash128);
        contentList = string.Empty;

        if (!string.IsNullOrEmpty(hash128))
        {
            www = WWWHelp.Instance.GetWWW(url, this);
            if (www == null && !wasLoad)
            {
                if (loadingType != AssetType.Texture)
                {
                    www = WWW.LoadFromCacheOrDownload(url, Hash128.Parse(hash128));
                }
                else
                {
                    www = new WWW(url);
                }
                // _OnStart fires even if WWW creation produced null; that case is only logged.
                if (_OnStart != null)
                {
                    _OnStart(this);
                }
                if (www != null)
                {
                    wasLoad = true;
                }
                else
                {
                    Debug.LogError("有错误！" + url);
                }
            }
            else if (www != null)
            {
                wasLoad = true;
            }

        }
        else
        {
            // On this path isDone relies on httpReqIsDone, which the response callback below sets
            // in every outcome.
            if (_OnStart != null)
            {
                _OnStart(this);
            }
            //不更新图片
            var req = new BestHTTP.HTTPRequest(new Uri(url), (BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse res) =>
                {
                    // The callback first tries the fresh response and then an existing local copy;
                    // if neither is available, only errorText is set.
                    string localPath = GetLocalCachePath();
                    if (res != null && res.IsSuccess)
                    {
                        // The local copy is written once and never overwritten by later downloads.
                        // Write failures are swallowed so that decoding still proceeds.
                        if (localPath != null && !File.Exists(localPath))
                        {
                            try
                            {
                                File.WriteAllBytes(localPath, res.Data);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // LoadImage resizes the 0x0 texture to the decoded image's dimensions.
                        _texture = new Texture2D(0, 0);
                        _texture.LoadImage(res.Data);
                        // SetIsDone stores "localLoad" in errorText even on success, so error
                        // returns that text instead of null for image loads.
                        SetIsDone(true, "localLoad");

                        if (_OnProgress != null)
                        {
                            _OnProgress(this, 1);
                        }
                    }
                    else if (localPath != null && File.Exists(localPath))
                    {
                        _texture = new Texture2D(0, 0);
                        _texture.LoadImage(File.ReadAllBytes(localPath));
                        SetIsDone(true, "localLoad");
                        if (_OnProgress != null)
                        {
                            _OnProgress(this, 1);
                        }
                    }
                    else
                    {
                        // isDone still becomes true below, so callers must read error to tell
                        // failure from success.
                        errorText = url + "加载失败！";

                    }



                    httpReqIsDone = true;
                });
            req.Send();
        }
        timer = Time.realtimeSinceStartup;
        failed = false;
    }

    /// <summary>
    /// Resolves url under Application.dataPath and keeps it only if the result stays inside that
    /// folder. With baseDir "/game/Data", "img/a.png" maps to "/game/Data/img/a.png", while
    /// "../a.png" resolves to "/game/a.png" and gives null, as does any GetFullPath exception.
    /// </summary>
    private string GetLocalCachePath()
    {
        string baseDir;
        string full;
        try
        {
            baseDir = Path.GetFullPath(Application.dataPath);
            full = Path.GetFullPath(baseDir + "/" + url);
        }
        catch (Exception)
        {
            return null;
        }
        // The trailing separator stops a sibling such as "/game/DataX" from matching the prefix
        // "/game/Data".
        string prefix = baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return full.StartsWith(prefix, StringComparison.Ordinal) ? full : null;
    }

    public float startTime
    {
        get
        {
            return timer;
        }
    }

    public bool isDone
    {
        get
        {
            if (www != null && !retry && progress != 0)
            {
                return www.isDone;
            }
            else
            {
                return httpReqIsDone;
            }
        }
    }

    /// <summary>
    /// Each read advances the loader's state: it reports errors, detects stalls, fires timeouts and
    /// schedules retries.
    /// </summary>
    public float progress
    {
        get
        {
            if (www != null)
            {
                // On a WWW error, the load is marked done, _OnError fires once (guarded by
                // failed), and 1 is returned.
                if (www.error != null)
                {
                    SetIsDone(true, www.error);
                    if (_OnError != null && !failed)
                    {
                        failed = true;
                        _OnError(this, www.error);
                    }
                    return 1;
                }

                // _progress still holds the previous reading here, so _OnProgress receives the
                // prior value; _progress is updated at the end of the getter.
                if (_progress != www.progress)
                {
                    _lastTimeProgress = Time.realtimeSinceStartup;
                    retry = false;
                    if (_OnProgress != null)
                    {
                        _OnProgress(this, _progress);
                    }
                }
                else
                {
                    if (www.progress >= 1)
                    {
                        //已经缓存过了
                        _progress = 1;
                        if (_OnProgress != null)
                        {
                            _OnProgress(this, 1);
                        }
                        return 1;
                    }

                    // Example: timeOut 5, last change at 10.0 s, now 15.5 s, so offset is 5.5 and
                    // the timeout branch runs, but only if some progress above 0 was seen. A load
                    // stuck at 0 never times out here.
                    float offset = Time.realtimeSinceStartup - _lastTimeProgress;


                    if (offset > timeOut && _progress > 0)
                    {
                        if (_OnTimeout != null)
                        {
                            _OnTimeout(this);
                        }


                        Dispose();
                        // With forceTimeout 15, timeOut grows from 5 to 10 to 15 across retries,
                        // and the third stall ends the load as done instead of retrying. SetIsDone
                        // then replaces "timeout!" in errorText with its own text. -1 disables the
                        // cap.
                        if (forceTimeout != -1 && timeOut >= forceTimeout)
                        {
                            errorText = "timeout!";
                            SetIsDone(true, "重复加载！");
                            return _progress;
                        }

                        // The retry runs on the dispatcher. Unless WWWHelp is disposing, it raises
                        // _OnRetry, widens timeOut, sets retry and clears wasLoad so SetWWW passes
                        // its early return, then restarts the stall clock.
                        UnityThreadHelper.Dispatcher.Dispatch(() =>
                            {
                                if (!WWWHelp.Instance.GetDisposing())
                                {
                                    if (_OnRetry != null)
                                    {
                                        _OnRetry(this);
                                    }
                                    timeOut += 5;
                                    retry = true;
                                    wasLoad = false;
                                    SetWWW();
                                    _lastTimeProgress = Time.realtimeSinceStartup;

                                }
                                else
                                {
                                    errorText = "timeout!";
                                    SetIsDone(true, "正在清理，不能加载！");
                                }
                            });
                        // Returning 0 makes isDone and error fall back to httpReqIsDone and
                        // errorText until the retry produces progress.
                        return 0;
                    }
                }

                _progress = www.progress;

                return _progress;
            }
            else
            {
                // A load that started but has since lost its WWW, for example after DisposeAllWWW,
                // is restarted by clearing wasLoad and calling SetWWW.
                if (wasLoad && www == null)
                {
                    if (www == null)
                    {
                        wasLoad = false;
                        SetWWW();
                    }
                    else
                    {
                        _lastTimeProgress = Time.realtimeSinceStartup;
                    }
                }

                return 0;
            }
        }
    }

    /// <summary>
    /// Reads progress as part of its condition, so checking error also runs the timeout and retry
    /// logic.
    /// </summary>
    public string error
    {
        get
        {
            if (www != null && !retry && progress != 0 && (!string.IsNullOrEmpty(www.error)))
            {
                return www.error;
            }
            else
            {
                return errorText;
            }
        }
    }

    /// <summary>
    /// Null when there is no WWW or the WWW reported an error.
    /// </summary>
    public AssetBundle assetBundle
    {
        get
        {
            if (www != null && www.error == null)
            {
                return www.assetBundle;
            }

            return null;
        }
    }

    private bool _isScene = false;

    public bool isScene
    {
        get
        {
            return _isScene;
        }
        set
        {
            _isScene = value;
        }
    }
    private Action<WWW2> callBack;
    private object _args;

    public WWW GetWWW()
    {
        return www;
    }

    /// <summary>
    /// Raises _OnDone and then callBack whenever isDone is true. Nothing here stops repeated calls
    /// from raising them again.
    /// </summary>
    public void isDoneCallBack()
    {
        if (isDone)
        {
            if (_OnDone != null)
            {
                _OnDone(this);
            }
            if (callBack != null)
            {
                callBack(this);

            }
        }
    }

    /// <summary>
    /// Reads progress only for its side effects: error reporting, timeout detection and retry.
    /// </summary>
    public void checkTimeout()
    {
        var a = progress;
    }

    /// <summary>
    /// Marks the load done and replaces errorText with text, whatever b is.
    /// </summary>
    public void SetIsDone(bool b, string text)
    {
        errorText = text;
        httpReqIsDone = true;
    }

    public static bool CheckNetIsConnet()
    {
        return NetworkInterface.GetIsNetworkAvailable();
    }

    /// <summary>
    /// Clears wasLoad, callBack and every handler except _OnDone, then unloads the bundle together
    /// with its loaded objects. It returns true only when a bundle was unloaded, and false if
    /// accessing it throws.
    /// </summary>
    public virtual bool DisposeAll()
    {
        wasLoad = false;
        _OnProgress = null;
        _OnError = null;
        _OnRetry = null;
        _OnTimeout = null;
        _OnStart = null;
        callBack = null;
        try
        {
            if (www != null && www.assetBundle != null)
            {
                www.assetBundle.Unload(true);
                return true;
            }
        }
        catch (Exception)
        {
            return false;
        }

        return false;
    }

    /// <summary>
    /// After this, progress sees www as null and restarts the load if wasLoad is still set.
    /// </summary>
    public void DisposeAllWWW()
    {
        if (www != null)
        {
            www.Dispose();
            www = null;
        }
    }
}
/// <summary>
/// 这个用来直接加载unity3d文件
/// </summary>
public class WWW3 : WWW2
{
    /// <summary>
    /// These delegates and the events below hide WWW2's. The base progress, retry and error logic
    /// raises only the WWW2 events.
    /// </summary>
    public delegate void OnDone(WWW3 www);
    public delegate void OnError(WWW3 www, string error);
    public delegate void OnProgress(WWW3 www, float progress);
    public delegate void OnRetry(WWW3 www);
    public delegate void OnStart(WWW3 www);
    public delegate void OnTimeout(WWW3 www);

    public event OnProgress _OnProgress;
    public event OnStart _OnStart;
    public event OnError _OnError;
    public event OnRetry _OnRetry;
    public event OnTimeout _OnTimeout;
    public event OnDone _OnDone;
    /// <summary>
    /// Model-ready callback, invoked once and then cleared.
    /// </summary>
    private Action<WWW3> callback;
    private BestHTTP.HTTPRequest hp;
    /// <summary>
    /// Counted down by CheckMeshLoad and clamped at 0.
    /// </summary>
    private int meshNeedLoadCount;
    /// <summary>
    /// Hides WWW2.args, so base members such as IsTargetString still read WWW2's _args, which the
    /// base constructor leaves null.
    /// </summary>
    public object args { get; set; }
    public GameObject CurrentGameObject { get; private set; }
    /// <summary>
    /// Sends the JSON request, then raises this class's _OnStart.
    /// </summary>
    void StartLoad()
    {
        hp.Send();
        if (_OnStart != null)
        {
            _OnStart(this);
        }
    }
    /// <summary>
    /// Counts WWW3 constructions.
    /// </summary>
    private static int TempLoadNo = 0;
    /// <summary>
    /// Loads the model description from disk when a cached copy exists, otherwise over HTTP. Both
    /// routes end in ParseModel.
    /// </summary>
    public WWW3(string url, string hash, Action<WWW3> callback, object args)
        : base(url, callback, args)
    {
        this.args = args;
        this.callback = callback;
        // The cache file name below is built from this hash-suffixed URL, so a new hash yields a
        // new file. For example, "m/a.json" with hash "h1" becomes "m/a.json?hash=h1".
        url += "?hash=" + hash;

        hp = new BestHTTP.HTTPRequest(new Uri(url), OnLoadJson, true);

        hp.args = args;
        this.url = url;
        TempLoadNo++;
        if (url.Contains("fuzlbaaach0029_combine"))
        {
            needDebug = true;
        }
        if (File.Exists(Application.persistentDataPath + "/" + url.GetHashCode() + ".unity3d.json"))
        {

            var s = File.ReadAllText(Application.persistentDataPath + "/" + url.GetHashCode() + ".unity3d.json");
            // The response is null here; ParseModel reads only req.Uri and passes the pair on.
            ParseModel(hp, null, s);
        }
        else
        {

            StartLoad();
        }
    }
    /// <summary>
    /// Shared placeholder material. onLoad recognises slots that are still unfilled by comparing
    /// shaders with it.
    /// </summary>
    public static Material unVisibleMat = new Material(Shader.Find("Custom/Invisible"));
    bool needDebug = false;
    public bool isCombine { get; set; }
    /// <summary>
    /// On failure, only WWW3's _OnError fires, and no done event or callback follows. On success,
    /// the text is cached to disk before parsing.
    /// </summary>
    void OnLoadJson(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res)
    {
        if (res == null || !res.IsSuccess)
        {
            Debug.LogError("加载错误！" + req.Uri);
            if (_OnError != null)
            {
                _OnError(this, res != null ? res.Message.ToString() : "加载错误！");
            }
            return;
        }
        var data = res.DataAsText;
        File.WriteAllText(Application.persistentDataPath + "/" + url.GetHashCode() + ".unity3d.json", data);
        ParseModel(req, res, data);
    }
    void ParseModel(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res, string data)
    {

        // Uri.ToString keeps the query, so ".../a.json?hash=h1" yields "a" as the root object's
        // name.
        string name = Path.GetFileNameWithoutExtension(req.Uri.ToString());
        CurrentGameObject = new GameObject(name);
        ReqHelper rh = new ReqHelper();
        rh.req = req;
        rh.res = res;
        // Deserializes the description through ThreadHelper and continues in OnLoadJson2, carrying
        // the request and response in a ReqHelper.
        ThreadHelper.Des<EGameObject>(data, null, OnLoadJson2, rh);
    }

    /// <summary>
    /// Builds one child per mesh name. MeshesName, Transforms, Materials and MaterialsHash are read
    /// in parallel by index, so they must have matching counts.
    /// </summary>
    void OnLoadJson2(EGameObject eg, object arg)
    {
        var rh = (ReqHelper)arg;
        var req = rh.req;
        var res = rh.res;
        var names = eg.MeshesName;
        var trans = eg.Transforms;
        var mats = eg.Materials;
        var hashs = eg.MaterialsHash;
        CurrentGameObject.tag = eg.Tag;
        CurrentGameObject.layer = eg.layer;
        eg.Dispose();
        meshNeedLoadCount = names.Count;
        //遍历添加部件   
        for (int i = 0; i < names.Count; i++)
        {
            // The initial values are overwritten in both branches below.
            GameObject t = tempGameObject;
            MeshFilter mf = tempMeshFilter;
            // Names containing "pz" (case-insensitive) get a MeshCollider and no renderer. All
            // others get a MeshRenderer, which is disabled when the name contains "yy".
            if (!names[i].ToLower().Contains("pz"))
            {
                t = new GameObject(names[i]);
                mf = t.AddComponent<MeshFilter>();
                t.transform.parent = CurrentGameObject.transform;
                t.name = names[i];

                var mr = t.AddComponent<MeshRenderer>();
                if (names[i].ToLower().Contains("yy"))
                {

                    mr.enabled = false;
                }
            }
            else
            {

                t = new GameObject(names[i]);
                t.AddComponent<MeshCollider>();
                mf = t.AddComponent<MeshFilter>();
                t.transform.parent = CurrentGameObject.transform;
            }
            // req.args must be a string or null, or the cast throws.
            string a = (string)req.args;
            if (URL.Contains("_combine"))
            {
                a = a + "_combine";
            }
            // Example: args "sofa", ResourceIP "R", a URL containing "_combine" and mesh "leg"
            // give "R/GameObject/sofa_combine/leg.child.unity3d.json.data". This string is both
            // the download URL and the dicMesh key.
            string combinePath = string.Format("{1}/GameObject/{0}/" + names[i] + ".child.unity3d.json.data", a, WWWHelp.ResourceIP);
            // A mesh already in dicMesh is reused without loading. For a "pz" child, this is also
            // where the model callback fires.
            if (WWWHelp.Instance.dicMesh.ContainsKey(combinePath))
            {

                if (names[i].ToLower().Contains("pz"))
                {
                    if (mf.GetComponent<MeshCollider>())
                    {
                        mf.GetComponent<MeshCollider>().sharedMesh = WWWHelp.Instance.dicMesh[combinePath];
                    }
                    if (callback != null)
                    {
                        if (needDebug)
                        {
                            Debug.LogError("加载成功！");
                        }
                        // Exceptions from the callback are logged and swallowed, and the callback
                        // is cleared only if it returned normally.
                        try
                        {
                            callback(this);
                            callback = null;

                        }
                        catch (Exception e)
                        {
                            Debug.LogError("加载完成遇到问题，忽略=" + e.ToString());
                        }
                    }
                }
                else
                {
                    mf.mesh = WWWHelp.Instance.dicMesh[combinePath];
                    if (mf.gameObject.GetComponent<MeshCollider>())
                    {
                        mf.gameObject.GetComponent<MeshCollider>().sharedMesh = mf.mesh;
                    }
                }
                CheckMeshLoad();
            }
            else
            {
                // Disk cache file named after combinePath's hash code, checked before any
                // download.
                string savePath = Application.persistentDataPath + "/" + combinePath.GetHashCode() + ".data";
                if (File.Exists(savePath))
                {
                    var dt = File.ReadAllBytes(savePath);
                    ParesModelData(dt, combinePath, t.GetComponent<MeshFilter>());
                }
                else
                {
                    var req2 = new BestHTTP.HTTPRequest(new Uri(combinePath), (BestHTTP.HTTPRequest req1, BestHTTP.HTTPResponse resp) =>
                        {
                            // Decrements the counter as soon as the response arrives, whether or
                            // not it succeeded.
                            CheckMeshLoad();
                            if (resp != null && resp.IsSuccess)
                            {
                                float timer = Time.realtimeSinceStartup;
                                var data_2 = resp.Data;
                                var gob_2 = (GameObject)req1.args;
                                // The request carries the child object. Unity's null check catches
                                // a child destroyed while the download ran.
                                if (gob_2 == null)
                                {
                                    Debug.LogError("已经删除！");
                                    return;
                                }
                                File.WriteAllBytes(savePath, data_2);
                                var filter = gob_2.GetComponent<MeshFilter>();
                                ParesModelData(data_2, combinePath, filter);

                            }
                            else
                            {

                                Debug.LogError("加载失败" + req1.Uri);
                            }
                        });
                    // Attaching t lets the response find the right MeshFilter after the loop has
                    // moved on.
                    req2.args = t;
                    //回调
                    req2.OnProgress = onProgress;
                    req2.Send();

                }
            }
            //加载自身变换
            var list = trans[i];
            // Each Transforms entry holds local position, Euler angles and scale, in that order.
            t.transform.localPosition = list[0];
            t.transform.localEulerAngles = list[1];
            t.transform.localScale = list[2];
            // A fresh Standard2 material goes on first and is then replaced by placeholder slots.
            var m = new Material(Shader.Find("Standard2"));
            if (t.GetComponent<Renderer>())
            {
                t.GetComponent<Renderer>().sharedMaterial = m;
            }
            t.layer = eg.layer;
            if (t.GetComponent<Renderer>())
            {
                var arry2 = new List<Material>();
                // One invisible placeholder per material name; for example, three names give three
                // slots, each filled later by onLoad at its index.
                for (int j = 0, t2 = mats[i].Count; j < t2; j++)
                {
                    arry2.Add(unVisibleMat);
                }
                t.transform.GetComponent<Renderer>().sharedMaterials = arry2.ToArray();
                if (t.transform.name == "fuylbaaach0024")
                {
                    Debug.LogError("调试" + t.transform.name);
                }
                LoadAndParseMaterial(mats[i], hashs[i], t.transform);
            }
        }

    }
    /// <summary>
    /// Applies decoded mesh data and records it in dicMesh under the combine path. For "pz"
    /// children it stores the collider mesh and fires the model callback once.
    /// </summary>
    void ParesModelData(byte[] data, string cpath, MeshFilter mf)
    {

        this.Mdata(data, cpath, mf, (target, path) =>
            {
                if (target.name.ToLower().Contains("pz"))
                {
                    if (callback != null)
                    {
                        callback(this);
                        callback = null;
                    }
                    if (target.gameObject.GetComponent<MeshCollider>())
                    {
                        WWWHelp.Instance.dicMesh[path] = target.gameObject.GetComponent<MeshCollider>().sharedMesh;
                    }
                }
                else
                {
                    WWWHelp.Instance.dicMesh[path] = target.mesh;
                }
            });
    }
    /// <summary>
    /// Keeps the pending-mesh count from going below zero.
    /// </summary>
    void CheckMeshLoad()
    {
        meshNeedLoadCount--;
        if (meshNeedLoadCount < 1)
        {
            meshNeedLoadCount = 0;
        }
    }
    private GameObject tempGameObject;
    private MeshFilter tempMeshFilter;
    /// <summary>
    /// Hides WWW2.Dispose for calls made through a WWW3 reference.
    /// </summary>
    new public void Dispose()
    {
    }
    /// <summary>
    /// Raises this class's _OnDone, then asks Unity to unload unused assets.
    /// </summary>
    private void onLoadFinish(WWW3 www)
    {
        if (_OnDone != null)
        {
            _OnDone(this);
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Decodes the bytes, then applies the result on the main thread via the dispatcher. Non-"pz"
    /// objects have their filter mesh cleared and replaced, and "pz" objects only update their
    /// collider.
    /// </summary>
    private void Mdata(byte[] data, string path, MeshFilter mf, Action<MeshFilter, string> action)
    {
        float timeBefore = Time.realtimeSinceStartup;
        DeserializeObject(data, (mm2) =>
            {
                UnityThreadHelper.Dispatcher.Dispatch(() =>
                    {
                        if (!mf.gameObject.name.ToLower().Contains("pz"))
                        {
                            mf.mesh.Clear();
                            mf.mesh = mm2;
                        }
                        else
                        {

                            var mc = mf.gameObject.GetComponent<MeshCollider>();
                            if (mc != null)
                            {
                                mc.sharedMesh = mm2;
                            }
                        }
                        if (action != null)
                        {
                            action(mf, path);
                        }
                    });
            });
    }
    /// <summary>
    /// 解析二进制网格数据
    /// </summary>
    private void DeserializeObject(byte[] data, Action<Mesh> callBack)
    {
        // Decoding and the callback both run synchronously on the calling thread.
        Mesh meshData = MeshSerializer.ReadMeshWithSubMeshes(data);
        if (callBack != null)
        {
            callBack(meshData);
        }

    }
    /// <summary>
    /// Runs the JSON parse and the callback on the TaskDistributor, so callBack must not touch
    /// Unity objects directly.
    /// </summary>
    private void DeserializeObject(string data, Action<Mesh2> callBack)
    {
        UnityThreadHelper.TaskDistributor.Dispatch(() =>
            {
                var meshData = JsonConvert.DeserializeObject<Mesh2>(data);
                if (callBack != null)
                {
                    callBack(meshData);
                }
            });
    }
    private static Mesh Mdata(string data)
    {
        var m = JsonConvert.DeserializeObject<Mesh>(data);
        return m;
    }
    /// <summary>
    /// 进度回调
    /// </summary>
    private void onProgress(BestHTTP.HTTPRequest req, int load, int total)
    {
        // Example: 512 of 2048 bytes reports 0.25. A total of 0 gives NaN or infinity under float
        // division.
        if (_OnProgress != null)
        {
            _OnProgress(this, (float)load / (float)total);
        }
    }
    /// <summary>
    /// 材质解析(组合模型)
    /// </summary>
    public void LoadAndParseMaterial(string name, string msHa, Transform t, bool combine = false, int index = 0)
    {
        // Names containing "Null" are skipped, so their slots keep the invisible placeholder.
        if (name.Contains("Null"))
        {
            return;
        }
        // Example: name "wood" and hash "ab12" give "R/Materials/material/wood=ab12_Mat.json",
        // which also serves as the dicMaterial key.
        string path = WWWHelp.ResourceIP + "/Materials/material/" + name + "=" + msHa + "_Mat.json";
        // A cached result is applied synchronously. Otherwise it is fetched and parsed by
        // MaterialJsonTool, and index is captured so the result lands in the right slot.
        if (WWWHelp.Instance.dicMaterial.ContainsKey(path))
        {
            onLoad(WWWHelp.Instance.dicMaterial[path], t, path, index);
            return;
        }
        var www2 = new BestHTTP.HTTPRequest(new Uri(path), (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    var json = res.DataAsText;
                    var m = new MaterialJsonTool();
                    if(t.transform.name== "fuylbaaach0024")
                    {
                        Debug.LogError("调试这个家具"+t.name);
                    }
                    m.Parse(json, t, req.Uri.ToString(), (obj, tr, u) => onLoad(obj, tr, u, index), 0);
                }
                else
                {
                    Debug.LogError(url + "加载材质失败" + path);
                }
            });
        //回调
        www2.OnProgress = onProgress;
        www2.Send();
    }

    /// <summary>
    /// Pairs name[i] with msHa[i] and slot i; msHa must have at least as many entries as name.
    /// </summary>
    public void LoadAndParseMaterial(List<string> name, List<string> msHa, Transform t)
    {
        for (int i = 0; i < name.Count; i++)
        {
            LoadAndParseMaterial(name[i], msHa[i], t, true, i);
        }
    }

    /// <summary>
    /// Drops the JSON request and model callback before the base cleanup.
    /// </summary>
    public override bool DisposeAll()
    {
        hp = null;
        callback = null;
        return base.DisposeAll();
    }

    /// <summary>
    /// Textures are set as _MainTex on the current shared material. Materials replace the
    /// placeholder at index. The first result per URL is then cached for reuse.
    /// </summary>
    void onLoad(MatOrTexture obj, Transform tr, string url, int index)
    {
        if (tr == null)
        {
            return;
        }
        if (tr.name == "fuylbaaach0024")
        {
            Debug.LogError("正确");
        }
        var re = tr.gameObject.GetComponent<Renderer>();
        if (obj.type == MaterialTypeEnum.Texture)
        {
            //纹理
            var m3 = (Texture2D)obj.data;
            if (m3 == null)
            {
                Debug.LogError("加载出错" + url);
                return;
            }
            re.sharedMaterial.SetTexture("_MainTex", m3);
        }
        else
        {
            bool b = false;
            if (re.sharedMaterials.Length >= 1)
            {
                var lis = new List<Material>();

                for (int k = 0; k < re.sharedMaterials.Length; k++)
                {
                    lis.Add(re.sharedMaterials[k]);
                }
                for (int k = 0; k < lis.Count; k++)
                {
                    // Example: slots [inv, inv, inv] with index 1 replace only slot 1. A later
                    // result for the same index finds a real material there and leaves it alone.
                    if (k == index && lis[k].shader == unVisibleMat.shader && !b)
                    {
                        lis[k] = (Material)obj.data;
                        b = true;
                    }
                }
                re.sharedMaterials = lis.ToArray();
            }
            else
            {
                // A renderer with no slots simply receives the loaded material.
                re.sharedMaterial = null;
                re.sharedMaterial = (Material)obj.data;
            }
        }
        // The cached Material object is the same instance later assigned to every renderer that
        // reuses this URL.
        if (!WWWHelp.Instance.dicMaterial.ContainsKey(url))
        {
            WWWHelp.Instance.dicMaterial[url] = obj;
        }
    }

}
/// <summary>
/// Serializable container for mesh data, parsed from JSON by the string DeserializeObject overload.
/// </summary>
public class Mesh2
{
    public Mesh2()
    {

    }

    public Bounds bounds { get; set; }

    public Vector3[] normals { get; set; }

    public int subMeshCount { get; set; }

    public Vector4[] tangents { get; set; }

    public int[] triangles { get; set; }

    public Vector2[] uv { get; set; }

    public Vector3[] vertices { get; set; }

    public Boolean isReadable;

    public int vertexCount;

    public Vector2[] uv2;
    public string name;
    public void Dispose()
    {

    }
}
/// <summary>
/// Model description from JSON. List fields are indexed in parallel, one entry per child mesh.
/// </summary>
public class EGameObject
{
    public EGameObject()
    {

    }
    /// <summary>
    /// Each name also forms part of the child's mesh download path.
    /// </summary>
    public List<String> MeshesName;
    public List<List<Vector3>> Transforms;
    public string Tag;
    public string name;
    public int layer;
    public List<List<string>> Materials;
    public bool isAlreadyRecalculateTangents;
    public List<List<string>> MaterialsHash;
    public void Dispose()
    {

    }
}
public static class ListHelpTool
{
    /// <summary>
    /// Swaps in place and returns the same list for chaining. Only indexB is range-checked: an
    /// out-of-range indexB does nothing, while an out-of-range indexA throws.
    /// </summary>
    public static List<T> Swap<T>(this List<T> list, int indexA, int indexB)
    {
        if (indexB > -1 && indexB < list.Count)
        {
            T tmp = list[indexA];
            list[indexA] = list[indexB];
            list[indexB] = tmp;
        }
        return list;
    }
}






/// <summary>
/// Holds the buffers and streams for a single web download.
/// </summary>
class WebReqState
{
    /// <summary>
    /// Read chunk size in bytes for Buffer.
    /// </summary>
    public const int BufferSize = 1024;
    public byte[] Buffer;
    public FileStream fs;
    public Stream OrginalStream;
    public HttpWebResponse WebResponse;

    public WebReqState(string path)
    {
        Buffer = new byte[BufferSize];
        // FileMode.Create truncates any existing file at path, and the stream belongs to this
        // object.
        fs = new FileStream(path, FileMode.Create);
    }
}
