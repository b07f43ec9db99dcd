/*
 * A clickable tile that shows a material thumbnail downloaded over HTTP and reports clicks to
 * whoever set its callback. Assigning data after Awake starts the download at once. Data assigned
 * before Awake is picked up in Start instead. The NGUI click listener forwards to callBack with
 * the tile itself, so the owner can read Index, name and data from it.
 */
using System;
using BestHTTP;
using Oblavel;
using UnityEngine;

public class MaterialItem : MonoBehaviour {
    public UITexture uiTexture;
    public Action<MaterialItem> callBack;

    /// <summary>
    /// Set in Awake so the data setter knows whether it may load the thumbnail right away or must
    /// leave it to Start.
    /// </summary>
    private bool init;

    private ItemMaterial _data;

    public ItemMaterial data {
        get { return _data; }
        set {
            _data = value;
            if (init) {
                SetThumb();
            }
        }
    }

    /// <summary>
    /// This field hides Component.name. Callers that write tt.name set this string, not the
    /// GameObject's name.
    /// </summary>
    public string name;
    public int Index;
    /// <summary>
    /// Counts finished thumbnail downloads. Clean uses it to unload unused assets only on multiples
    /// of ten.
    /// </summary>
    int loadFinish;

    void Awake() {
        init = true;
    }

    void Start() {
        if (data == null) {
            return;
        }
        SetThumb();
    }

    public void AddEventlistner() {
        Debug.LogError("gameobjt添加eventlist" + gameObject);
        UIEventListener.Get(gameObject).onClick += onButtonClick;
    }

    /// <summary>
    /// Requires data to be non-null; an empty thumb URL only logs and leaves the current texture in
    /// place.
    /// </summary>
    private void SetThumb() {
        if (string.IsNullOrEmpty(data.thumb)) {
            Debug.LogError("没有预览图");
            return;
        }
        // The response callback runs later. It looks up the UITexture again at that point and only
        // assigns the texture if one is found.
        HTTPRequest request = new HTTPRequest(new Uri(data.thumb), (req, rep) => {
            Texture2D tex = rep.DataAsTexture2D;
            uiTexture = GetComponent<UITexture>();
            if (uiTexture != null) {
                uiTexture.mainTexture = tex;
            }

            loadFinish++;
        });
        request.Send();
    }

    /// <summary>
    /// Runs the unload when the count is 0, 10, 20 and so on, so at most one unload happens per ten
    /// downloads.
    /// </summary>
    void Clean() {
        if (loadFinish % 10 == 0) {
            Resources.UnloadUnusedAssets();
        }
    }

    public void onButtonClick(GameObject go) {
        if (callBack != null) {
            callBack(this);
        }
    }

    /// <summary>
    /// Detaches the click handler added by AddEventlistner and drops the callback reference.
    /// </summary>
    void OnDistory() {
        UIEventListener.Get(gameObject).onClick -= onButtonClick;
        callBack = null;
    }
}
