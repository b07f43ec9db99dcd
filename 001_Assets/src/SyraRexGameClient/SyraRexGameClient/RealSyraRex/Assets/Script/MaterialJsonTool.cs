/*
 * Turns JSON material descriptions into Unity materials or textures for scene transforms and hands
 * each result back through a caller-supplied callback. Parse either downloads a single texture, or
 * builds a Material from shader properties and calls the callback at once, while texture
 * properties keep filling in later from the atlas, the local disk cache or an HTTP download. Atlas
 * rectangles and atlas textures live in static dictionaries shared by all instances, filled by
 * LoadAtlas/LoadAtlas2. LoadAtlas should complete before Parse so that atlas lookups can hit. Each
 * instance remembers the MatOrTexture it produced per transform, so a repeated Parse reuses that
 * object and frees its older textures.
 */
using BestHTTP;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

using System.Net;
using System.Net.NetworkInformation;

public class MaterialJsonTool
{
    /// <summary>
    /// One MatOrTexture per transform for this instance; a second Parse of the same transform
    /// reuses the entry instead of adding a new one.
    /// </summary>
    private Dictionary<Transform, MatOrTexture> dicTransformMatOrTexture;

    /// <summary>
    /// Keyed by normalized texture file names such as "wall=abc.jpg", giving the UV offset (x, y)
    /// and scale (width, height) inside an atlas; shared by every instance.
    /// </summary>
    private static Dictionary<string, Rect> dicAltasRect;
    private static Texture2D altlasTexture;
    private static Dictionary<string, Material> dicMat;
    private static Material shareMaterial;
    /// <summary>
    /// Atlas textures keyed by the atlas name passed to LoadAtlas2; LoadAndSetMaterial looks them
    /// up by property kind and DestroyOwnedTexture uses them to avoid freeing shared atlas images.
    /// </summary>
    private static Dictionary<string, Texture2D> dicAltasTexture;
    /// <summary>
    /// Set only when every requested atlas texture arrived, so a failed load lets the next
    /// LoadAtlas call try again.
    /// </summary>
    private static bool AllAtlasWasLoad = false;
    private static Dictionary<string, int> ade;
    private static string shadow = "shadow";
    private static string texture = "texture";
    private static string lightmap = "lightmap";
    private static string previewtexture = "previewtexture";
    private static string maintexture= "maintexture";
    private bool needDebug = false;
    public void Parse(string data, Transform  ts, string url, Action<MatOrTexture, Transform,string> action,int index = 0)
    {
        // Inputs under 20 characters are treated as empty and produce no callback.
        if (data == null || data.Length < 20)
        {
            return;
        }
        // A transform whose name contains this marker switches on extra logging for this instance,
        // including inside later download callbacks.
        if (ts.name.Contains("fuzlbaaach0029"))
        {
            needDebug = true;
            Debug.LogError("找到了-------------------------，" + ts.name);
        }
 
        MaterialData matData = JsonConvert.DeserializeObject<MaterialData>(data);

        if (dicTransformMatOrTexture == null)
        {
            dicTransformMatOrTexture = new Dictionary<Transform, MatOrTexture>();
        }

        MatOrTexture mt = new MatOrTexture();
        bool needDestroy = false;
        // Reusing the earlier MatOrTexture means the caller keeps the same object; needDestroy
        // lets the texture loader free the textures it replaces.
        if (dicTransformMatOrTexture.ContainsKey(ts))
        {
            mt = null;
            mt = dicTransformMatOrTexture[ts];

            needDestroy = true;
        }
        else
        {
            dicTransformMatOrTexture[ts] = mt;
        }
        // This check comes after the dictionary update, so a null deserialization still leaves an
        // entry for the transform.
        if (matData == null)
        {
            return;
        }

        // A plain texture entry short-circuits material building: the callback fires later from
        // the WWW2 completion handler, not before Parse returns.
        if (!string.IsNullOrEmpty(matData.texture))
        {
            WWW2 loader = new WWW2(matData.texture, "1", AssetType.Texture, (www) => {
                mt.type = MaterialTypeEnum.Texture;
                mt.data = www.texture;
                mt.index = index;
                action(mt, ts,url);
            });
            loader._OnProgress += onWWWProgress;
            loader._OnDone += onWWWDone;
            return;
        }
        
        mt.type = MaterialTypeEnum.Material;
        Material mat = new Material(Shader.Find(matData.shaderName));
        mt.data = mat;
        var dataList = matData.data;
        foreach (var pv in dataList)
        {
            switch (pv.type)
            {
                case MShaderPropertyType.Color:
                    // Pulls the four numbers out of a string such as "RGBA(1.000, 0.500, 0.000,
                    // 1.000)" giving 1, 0.5, 0, 1; fewer than four matches would make the indexing
                    // throw.
                    Regex reg_Color = new Regex(@"[0-9]*\.?[0-9]+");
                    var v_c = reg_Color.Matches((string)pv.value);
                    Color color = new Color(float.Parse(v_c[0].Value, CultureInfo.InvariantCulture), float.Parse(v_c[1].Value, CultureInfo.InvariantCulture), float.Parse(v_c[2].Value, CultureInfo.InvariantCulture), float.Parse(v_c[3].Value, CultureInfo.InvariantCulture));

                    mat.SetColor(pv.name, color);
                    break;
                case MShaderPropertyType.Float:
                case MShaderPropertyType.Range:
                  
                    // Float and Range values are stored as JSON text, so deserializing handles a
                    // value like "0.5".
                    mat.SetFloat(pv.name, JsonConvert.DeserializeObject<float>(pv.value));
                    break;
                case MShaderPropertyType.TexEnv:
                    // Normal maps are skipped entirely and never loaded.
                    if (pv.name == "_BumpMap")
                    {
                        continue;
                    }

                    // Two passes for the same property: first an atlas region if the name is known
                    // to the atlas, then the standalone texture from cache or network, which
                    // replaces the atlas one when it loads.
                    LoadAndSetMaterial(ts, pv, mat);
                    LoadAndSetMaterial(pv, mat, needDestroy, pv.name);
                    break;
                case MShaderPropertyType.Vector:
                    // Same as the colour parsing but keeping a leading minus, so "(-1.0, 2, 0,
                    // 0.5)" gives (-1, 2, 0, 0.5).
                    Regex reg_Vector = new Regex(@"-?[0-9]*\.?[0-9]+");
                    var v = reg_Vector.Matches((string)pv.value);
                    Vector4 v4 = new Vector4(float.Parse(v[0].Value, CultureInfo.InvariantCulture), float.Parse(v[1].Value, CultureInfo.InvariantCulture), float.Parse(v[2].Value, CultureInfo.InvariantCulture), float.Parse(v[3].Value, CultureInfo.InvariantCulture));
                    mat.SetVector(pv.name, v4);
                    break;
            }
        }
        mt.index = (index);
        // The material is handed over here even though network textures started above may still be
        // loading and will be set on it afterwards.
        action(mt, ts,url);
        matData = null;
    }
    
    private void LoadAndSetMaterial(Transform ts, MaterialBaseJson mjson, Material mat)
    {
        string tex = mjson.value;
        string hash = mjson.hash;
        // Normalizes a serialized texture reference: "wall (UnityEngine.Texture2D)" with hash
        // "abc" becomes "wall.jpg", loses all whitespace, then becomes "wall=abc.jpg".
        tex = tex.Replace(" (UnityEngine.Texture2D)", ".jpg");
        tex = Regex.Replace(tex, @"\s", string.Empty);

        tex = System.IO.Path.GetFileNameWithoutExtension(tex) + "=" + hash + ".jpg";
        // Without a matching atlas rectangle this method does nothing.
        if (dicAltasRect != null && dicAltasRect.ContainsKey(tex))
        {
            Rect rt = dicAltasRect[tex];
            mat.SetTexture(mjson.name, null);

            // Fallback 1x1 texture used when the chosen atlas key has not been loaded.
            Texture2D tt = new Texture2D(1, 1);
            switch (mjson.name)
            {
                case "_MainTex":
                    if (dicAltasTexture.ContainsKey(maintexture))
                    {
                        tt = dicAltasTexture[maintexture];
                    }
                    break;
                case "_BumpMap":
                case "_OcclusionMap":
                    if (dicAltasTexture.ContainsKey(texture))
                    {
                        tt = dicAltasTexture[texture];
                    }
                    break;
                case "_DetailAlbedoMap":
                    // Detail albedo uses the shadow atlas for shaders whose name contains
                    // "Transparent", otherwise the main-texture atlas.
                    if (mat.shader.name.Contains("Transparent"))
                    {
                        if (dicAltasTexture.ContainsKey(shadow))
                        {
                            tt = dicAltasTexture[shadow];
                        }
                    }
                    else if (dicAltasTexture.ContainsKey(maintexture)) {
                        tt = dicAltasTexture[maintexture];
                    }
                    break;
                default:
                    if (dicAltasTexture.ContainsKey(texture))
                    {
                        tt = dicAltasTexture[texture];
                    }
                    break;
            }

            mat.SetTexture(mjson.name, tt);
            mat.SetTextureOffset(mjson.name, new Vector2(rt.x, rt.y));
            mat.SetTextureScale(mjson.name, new Vector2(rt.width, rt.height));

            // Renderers on transforms whose lower-cased name contains "yy" are switched on once an
            // atlas texture is applied.
            if (ts.name.ToLower().Contains("yy"))
            {
                ts.GetComponent<Renderer>().enabled = true;
            }
        }
    }
    private string toSmallSize(string texture)
    {
        // The string must contain a dot; "a/b.jpg" is tried as "a/b_1024.jpg" and kept only if the
        // server answers OK.
        int i = texture.LastIndexOf(".");
        string newTexture = texture.Substring(0, i) + "_1024" + texture.Substring(i);
        if (IsWebResourceAvailable(newTexture))
            return newTexture;
        return texture;
    }

    private bool IsWebResourceAvailable(string webResourceAddress)
    {
        try
        {
            // Blocking HEAD request with a one-second timeout; only HTTP 200 counts, and only
            // WebException is turned into false.
            HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.CreateDefault(new System.Uri(webResourceAddress));
            webRequest.Method = "HEAD";      // 使用HEAD,只请求HTTP头。
            webRequest.Timeout = 1000;
            using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
            {
                return webResponse.StatusCode == HttpStatusCode.OK;
            }
        }
        catch (WebException)
        {
            return false;    // Web资源不可达
        }
    }
    private void LoadAndSetMaterial(MaterialBaseJson mjson, Material mt, bool dispose, string name)
    {
        // Empty texture references load nothing.
        if (string.IsNullOrEmpty(mjson.value))
        {
            return;
        }

        string  url = mjson.value ;
        string hash = mjson.hash;
        url = url.Replace(" (UnityEngine.Texture2D)", ".jpg");
        url = Regex.Replace(url, @"\s", string.Empty);

        url = System.IO.Path.GetFileNameWithoutExtension(url) + "=" + hash+ ".jpg";
        // Main textures and all other maps are fetched from separate server folders.
        if (name == "_MainTex")
        {
            url = WWWHelp.ResourceIP + "/Materials/maintexture/" + url;
        }
        else
        {
            url = WWWHelp.ResourceIP + "/Materials/texture/" + url;
        }

        var chkPath = url;


        // The disk cache name is the hash code of the full remote URL, the same key the download
        // callback writes under.
        var isExit = System.IO.File.Exists(Application.persistentDataPath + "/" + chkPath.GetHashCode() + ".jpg");
        if (isExit)
        {
            url = Application.persistentDataPath + "/" + chkPath.GetHashCode() + ".jpg";
            byte[] b = System.IO.File.ReadAllBytes(url);
            Texture2D _t = new Texture2D(2,2);
            _t.LoadImage(b);
            // Cached images narrower than 128 pixels are rejected and the property keeps whatever
            // texture it had.
            if (_t.width < 128)
            {
                Debug.LogError(url+"贴图错误！");
                return;
            }
            // When re-parsing a transform, the old texture is freed before being replaced, unless
            // it belongs to an atlas.
            if (dispose)
            {
                DestroyOwnedTexture(mt.GetTexture(mjson.name));
            }
            mt.SetTexture(mjson.name, null);
            mt.SetTexture(mjson.name, _t);
            mt.SetTextureOffset(mjson.name, new Vector2(mjson.Offset.x, mjson.Offset.y));
            mt.SetTextureScale(mjson.name, new Vector2(mjson.Scale.x, mjson.Scale.y));
        }
        else
        {
            HTTPRequest request = new HTTPRequest(new Uri(url), (req, res) => {
                if (needDebug)
                {
                    Debug.LogError("找到了，看");
                }
                if (res != null && res.IsSuccess && res.Data!=null)
                {
                    try
                    {
                        // Cache write failures are ignored; the downloaded bytes are still
                        // applied.
                        System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + url.GetHashCode() + ".jpg", res.Data);
                    }
                    catch (Exception)
                    {
                    }
                    byte[] b = res.Data;
                    SetTexture(mjson, mt, b);
                }
                else
                {
                    Debug.LogError("加载失败" + url);
                }
            },false);
            request.Send();
        }
    }
    /// <summary>
    /// Decodes image bytes and assigns them with the JSON offset and scale.
    /// </summary>
    private static void SetTexture(MaterialBaseJson mjson, Material mt, byte[] data)
    {
        Texture2D _t = new Texture2D(1, 1);
        _t.LoadImage(data);
        _t.Apply();

        // Main textures are copied into a mipmapped RGB24 texture, dropping alpha, and the
        // temporary decode is destroyed.
        if (mjson.name == "_MainTex")
        {
            TextureFormat ff = TextureFormat.RGB24;
            Texture2D _newTexture = new Texture2D(_t.width, _t.height, ff, true);
            _newTexture.SetPixels(_t.GetPixels());
            _newTexture.Apply(true);
            UnityEngine.Object.DestroyImmediate(_t);
            _t = _newTexture;
  
        }
        mt.SetTexture(mjson.name, null);
        Debug.LogError("设置名称"+mjson.name+"---" + mt.name);
        mt.SetTexture(mjson.name, _t);
        mt.SetTextureOffset(mjson.name, new Vector2(mjson.Offset.x, mjson.Offset.y));
        mt.SetTextureScale(mjson.name, new Vector2(mjson.Scale.x, mjson.Scale.y));
    }
    /// <summary>
    /// Frees a texture only when it is not one of the shared atlas textures, which other materials
    /// may still reference.
    /// </summary>
    private static void DestroyOwnedTexture(Texture tex)
    {
        if (tex != null && (dicAltasTexture == null || !dicAltasTexture.ContainsValue(tex as Texture2D)))
        {
            UnityEngine.Object.DestroyImmediate(tex);
        }
    }
    public static List<HttpHelper> LoadList { get; set; }
    private void onWWWProgress(WWW2 www,float progress)
    {

    }

    private void Clean(WWW2 www2)
    {
        int a = 4;
    }

    private void onWWWDone(WWW2 www)
    {

    }

    /// <summary>
    /// Invokes callBack once all requested atlases have either succeeded or failed; a counter
    /// shared by the closures detects the last completion.
    /// </summary>
    public static void LoadAtlas(Action callBack)
    {
        if (AllAtlasWasLoad)
        {
            callBack();
            return;
        }
        var atlasList = new List<string>();
        // Only the shadow atlas is requested here.
        atlasList.Add(shadow);
        int wasLoad = 0;
        for (int i = 0; i < atlasList.Count;i++) {
            LoadAtlas2(atlasList[i], () => {
                wasLoad += 1;
                if (wasLoad == atlasList.Count)
                {
                    if (callBack != null)
                    {
                        // Completion counts both successes and failures, so the flag compares
                        // stored textures against requests; if the shadow atlas failed it stays
                        // false.
                        AllAtlasWasLoad = dicAltasTexture.Count == atlasList.Count;
                        callBack();
                    }
                }
            });
        }
    }
    /// <summary>
    /// Loads an atlas in two sequential requests: the rectangle JSON first, then the image, which
    /// is requested even if the JSON failed; callBack runs on either outcome of the image request.
    /// </summary>
    public static void LoadAtlas2(string fName,Action callBack)
    {
        string jsonPath = WWWHelp.ResourceIP + "/Materials/altas/" + fName + "=rects.json";
        // The shadow atlas is a PNG, which keeps alpha; other atlases are JPEGs.
        var lastName = fName == "shadow" ? "png" : "jpg";
        string altasPath = WWWHelp.ResourceIP + "/Materials/altas/"+fName+"=altas."+ lastName;



        if (dicAltasRect == null)
        {
            dicAltasRect = new Dictionary<string, Rect>();
        }

        if (dicAltasTexture == null)
        {
            dicAltasTexture = new Dictionary<string, Texture2D>();
        }


        HTTPRequest request = new HTTPRequest(new Uri(jsonPath), (req, res) => {
            if (res != null && res.IsSuccess)
            {
                // Parse the resulting text
                Dictionary<string, Rect> dd = JsonConvert.DeserializeObject<Dictionary<string,Rect>>(res.DataAsText);

                foreach (var d in dd)
                {
                    // On duplicate rectangle keys the first entry is kept and the duplicate only
                    // logged.
                    if (!dicAltasRect.ContainsKey(d.Key))
                    {
                        dicAltasRect.Add(d.Key, d.Value);
                    }
                    else
                    {
                        Debug.LogError("重复了？"+d.Key);
                    }

                }
            }
            else {
                Debug.LogError("请求错误。" + jsonPath);
            }
            HTTPRequest request2 = new HTTPRequest(new Uri(altasPath), (req2, res2) => {
                if (res2 != null && res2.IsSuccess)
                {
                    Texture2D tx = new Texture2D(1,1, TextureFormat.ARGB32, true);
                   
                    tx.LoadImage(res2.Data);
                    // Clamp stops atlas regions sampling pixels that wrap round from the opposite
                    // edge; Apply(true) builds mipmaps.
                    tx.wrapMode = TextureWrapMode.Clamp;
                    tx.Apply(true);
                    dicAltasTexture[fName] = tx;
                    if (callBack!=null) {
                        callBack();
                    }
                }
                else {
                    Debug.LogError("load error" + altasPath);
                    if (callBack != null) {
                        callBack();
                    }
                }
            }, false);

            request2.Send();
            request2.OnProgress = onAltasProgress;
        }, false);
        request.Send();
    }

    static void onAltasProgress(HTTPRequest arg1, int arg2, int arg3)
    {
        // Logs the second count divided by the third as a fraction.
        Debug.LogError("progress="+(float)arg2/(float)arg3);
    }
}
