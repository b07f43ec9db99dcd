/*
 * Drives the product-details panel: each ExpandProductDetails call flips the open/closed flag and
 * starts a timer-driven slide, and when given an id it clears the shared detail list and asks the
 * server for that product. The server answer arrives in onGetGoodDetaill, which stores it, builds
 * one thumbnail cell per album photo, starts a coroutine that downloads the photos one at a time,
 * and writes the text parameters once. Each finished download raises ImageDone, whose handler puts
 * the image into the grid cell named by its index. DataSave.Data_GoodDetaill is the state shared
 * across these steps, and its first entry is always the one shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Oblavel;
using System;
using UnityEngine.UI;

/// <summary>
/// 产品详细的动画效果
/// </summary>
public class ProductDetailsPanelAnimation : MonoBehaviour {

    /// <summary>
    /// This object's own RectTransform, moved by ExpandFrame to slide the panel.
    /// </summary>
    private RectTransform expandFrame;

    /// <summary>
    /// Persistent host for LoadImage coroutines, so stopping its coroutines cancels only image
    /// downloads, not anything else on this panel.
    /// </summary>
    Bradetia_PicLoaderObj GoodDetaill;

    /// <summary>
    /// true means the panel is or is heading closed (slide down to -800); false means open (slide
    /// up to 0).
    /// </summary>
    bool load = true;
    /// <summary>
    /// Lets SetValue write the text fields once per server answer; the answer handler re-arms it.
    /// </summary>
    bool Is_GetGoodDetaill = true;

    delegate void LoadImageDone(DataSave.Tex data, string err);
    event LoadImageDone ImageDone;

    public bool Load { get { return load; } set { load = value; } }

    void Awake()
    {
        GameObject gameObj = new GameObject("GGoodDetaill");
        GoodDetaill = gameObj.AddComponent<Bradetia_PicLoaderObj>();
        // Kept across scene loads so downloads continue after a scene change.
        DontDestroyOnLoad(GoodDetaill);
        expandFrame = gameObject.GetComponent<RectTransform>();
    }

    void RegisterEvent()
    {
        TbServerBridge._onGetGoodDetaill += onGetGoodDetaill;

        ImageDone += ProductDetailsPanelAnimation_ImageDone;
    }

    void DestroyEvent()
    {
        TbServerBridge._onGetGoodDetaill -= onGetGoodDetaill;

        ImageDone -= ProductDetailsPanelAnimation_ImageDone;
    }

    void Start()
    {
        RegisterEvent();
    }

    void OnDestroy()
    {
        DestroyEvent();
    }

    /// <summary>
    /// 展开拉伸变化
    /// </summary>
    public void ExpandProductDetails(string Id)
    {
        // Flipping before the timer starts decides the direction: from the initial true, the first
        // call opens the panel.
        load = !load;
        // ExpandFrame removes itself from the timer once its target is reached, so until then it
        // keeps being called.
        TSingletonX<UtilGlobalTimer>.Me.AddTimer(0.02f, ExpandFrame);

        // A null id only animates; the detail data already loaded stays as it is.
        if (Id == null)
        {
            return;
        }
        // Clearing here leaves the new answer as element 0, which the rest of this class reads.
        DataSave.Data_GoodDetaill.Clear();
        TbServerBridge.Singleton.Tb_GetGoodsDetail(Id, null);
    }

    void onGetGoodDetaill(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoDetail_NewA goodsDetail)
    {
        Debug.Log(reqState + " !! " + err);
        if (reqState == RequestState.Ok && err == TbAbsoluteData.ErrType.E_Err_NoErr)
        {
            // Cancels downloads still running for an earlier product so they cannot fill this
            // product's grid.
            GoodDetaill.StopAllCoroutines();
            DataSave.GoodDetaill data = new DataSave.GoodDetaill();
            data.Info = goodsDetail;
            DataSave.Data_GoodDetaill.Add(data);
            // Must run after the Add, since it reads Data_GoodDetaill[0], and before LoadImage, so
            // the named cells exist when images arrive.
            InstProductDetailsTexture();
            GoodDetaill.StartCoroutine(LoadImage(data));

            Is_GetGoodDetaill = true;
            SetValue();
        }
    }

    /// <summary>
    /// 数据赋值
    /// </summary>
    void SetValue()
    {
        if (DataSave.Data_GoodDetaill.Count != 0 && Is_GetGoodDetaill)
        {
            Is_GetGoodDetaill = false;
            Set_ProductDetails_Value(DataSave.Data_GoodDetaill);
        }

    }

    /// <summary>
    /// 赋值产品详细的产品参数
    /// </summary>
    public void Set_ProductDetails_Value(List<DataSave.GoodDetaill> info)
    {
        transform.FindChild("Content/Scheme/DownDivision/产品参数/产品尺寸/text").GetComponent<Text>().text = info[0].Info.P_Good_Size;
        transform.FindChild("Content/Scheme/DownDivision/产品参数/使用环境/text").GetComponent<Text>().text = info[0].Info.P_Environment;
        transform.FindChild("Content/Scheme/DownDivision/产品参数/结构/text").GetComponent<Text>().text = info[0].Info.P_Structure;
        transform.FindChild("Content/Scheme/DownDivision/产品参数/执行标准/text").GetComponent<Text>().text = info[0].Info.P_Gb_Number;
        transform.FindChild("Content/Scheme/DownDivision/产品参数/产地/text").GetComponent<Text>().text = info[0].Info.P_Region_Name;
        transform.FindChild("Content/Scheme/DownDivision/产品参数/材料/text").GetComponent<Text>().text = info[0].Info.P_Good_Material;
        transform.FindChild("Content/Scheme/DownDivision/产品参数/油漆/text").GetComponent<Text>().text = info[0].Info.P_Paint;
        transform.FindChild("Content/Scheme/DownDivision/产品参数/立刻购买Btn/text").GetComponent<Text>().text = "立刻购买/￥" + info[0].Info.P_Shop_Price;
    }

    void ProductDetailsPanelAnimation_ImageDone(DataSave.Tex data, string err)
    {
        var v_data = data;
        var grid = transform.FindChild("Content/Scheme/UpDivision/Goods_Thumb/Grid");
        // Failed loads pass a non-empty error and are ignored, leaving that cell as it is.
        if (err == string.Empty)
        {
            for (int i = 0; i < grid.childCount; i++)
            {
                // A cell is filled only when both its position and its name equal the image's
                // index, which relies on the cells created by InstProductDetailsTexture being
                // named 0, 1, 2 in order.
                if (i == v_data.Index)
                {
                    if (grid.GetChild(i).name == v_data.Index.ToString())
                    {
                        grid.GetChild(i).gameObject.SetActive(true);
                        // Pivot (0,0) puts the sprite's origin at its bottom-left corner.
                        grid.GetChild(i).GetComponent<Image>().sprite = Sprite.Create(v_data.texture, new Rect(0, 0, v_data.texture.width, v_data.texture.height), new Vector2(0, 0));
                    }
                }
            }
        }
    }

    IEnumerator LoadImage(DataSave.Tex data)
    {
        // The cast comes before the null check; a null data casts to null without throwing.
        DataSave.GoodDetaill v_GoodDetaillTexture = (DataSave.GoodDetaill)data;
        if (data != null)
        {
            if (v_GoodDetaillTexture.Info.P_Goods_Photo_Album != null && v_GoodDetaillTexture.Info.P_Goods_Photo_Album.Length > 0)
            {
                for (int i = 0; i < v_GoodDetaillTexture.Info.P_Goods_Photo_Album.Length; i++)
                {
                    DataSave.Tex WorksTemp = new DataSave.Tex();
                    WorksTemp.Index = i;
                    WorksTemp.parentId = i;
                    // The slot is added before its download, so mintextures[i] lines up with album
                    // entry i even when a load fails.
                    v_GoodDetaillTexture.mintextures.Add(WorksTemp);

                    Debug.Log("需要加载的商品详细图片地址：    " + v_GoodDetaillTexture.Info.P_Goods_Photo_Album[i].Img_URL);
                    if (!string.IsNullOrEmpty(v_GoodDetaillTexture.Info.P_Goods_Photo_Album[i].Img_URL))
                    {

                        WWW www = new WWW(v_GoodDetaillTexture.Info.P_Goods_Photo_Album[i].Img_URL);
                        // Waiting here makes the downloads run one after another in album order,
                        // not in parallel.
                        yield return www;
                        if (www.error == null)
                        {
                            v_GoodDetaillTexture.mintextures[i].texture = www.texture;
                            Debug.Log("加载商品详细图片成功");
                            ImageDone(v_GoodDetaillTexture.mintextures[i], string.Empty);
                        }
                        else
                        {
                            ImageDone(v_GoodDetaillTexture.mintextures[i], "err");
                            Debug.Log("加载商品详细图片出错");
                        }
                    }
                    else
                    {
                        // An empty URL reports the whole detail record instead of a slot; its
                        // error text makes the handler ignore it.
                        ImageDone(data, "err");
                        Debug.Log("加载商品详细图片出错");
                    }
                }
            }
        }
        else
        {
            ImageDone(data, "err");
            Debug.Log("加载商品详细图片出错");
        }

    }

    /// <summary>
    /// 实例化产品图片
    /// </summary>
    public void InstProductDetailsTexture()
    {
        // Precondition: Data_GoodDetaill holds at least one entry, which onGetGoodDetaill ensures
        // by adding before calling.
        if (DataSave.Data_GoodDetaill[0].Info.P_Goods_Photo_Album != null)
        {
            for (int i = 0; i < DataSave.Data_GoodDetaill[0].Info.P_Goods_Photo_Album.Length; i++)
            {
                GameObject Tg = Instantiate(transform.FindChild("Image").gameObject, Vector3.zero, Quaternion.identity) as GameObject;
                Tg.transform.parent = transform.FindChild("Content/Scheme/UpDivision/Goods_Thumb/Grid");
                Tg.transform.localScale = Vector3.one;
                Tg.transform.localPosition = Vector3.zero;
                // The name is the album index that the ImageDone handler matches against.
                Tg.name = i.ToString();

                // Called from onGetGoodDetaill before LoadImage starts, mintextures is still
                // empty, so this branch is skipped there and images come through ImageDone.
                if (DataSave.Data_GoodDetaill[0].mintextures.Count > 0)
                {
                    if (DataSave.Data_GoodDetaill[0].mintextures[i].texture != null)
                    {
                        Tg.transform.GetComponent<Image>().sprite = Sprite.Create(DataSave.Data_GoodDetaill[0].mintextures[i].texture, new Rect(0, 0, DataSave.Data_GoodDetaill[0].mintextures[i].texture.width, DataSave.Data_GoodDetaill[0].mintextures[i].texture.height), Vector2.zero);
                    }
                }
                DataSave.Obj_GoodDetaillTexture.Add(Tg);
            }

            // Height is 376 for the header, 556 per photo and 1080 for the lower part: two photos
            // give 376 + 1112 + 1080 = 2568, and DownDivision sits at -376 - 1112 = -1488.
            transform.FindChild("Content/Scheme").GetComponent<RectTransform>().sizeDelta = new Vector2(1334, (float)(376 + DataSave.Data_GoodDetaill[0].Info.P_Goods_Photo_Album.Length * 556 + 1080));
            transform.FindChild("Content/Scheme/DownDivision").GetComponent<RectTransform>().localPosition = new Vector3(0, -376 - DataSave.Data_GoodDetaill[0].Info.P_Goods_Photo_Album.Length * 556);
        }
        else
        {
            // 1456 is the same formula with no photos, 376 + 1080.
            transform.FindChild("Content/Scheme").GetComponent<RectTransform>().sizeDelta = new Vector2(1334, 1456);
            transform.FindChild("Content/Scheme/DownDivision").GetComponent<RectTransform>().localPosition = new Vector3(0, -376);
        }
    }

    void ExpandFrame()
    {
        if (load)
        {
            // Each tick moves by a tenth of the distance from 0 plus 10: from 0 the steps are 10,
            // then 11 (to -21), then about 12.
            expandFrame.anchoredPosition = new Vector3(expandFrame.anchoredPosition3D.x,
                expandFrame.anchoredPosition3D.y - (Mathf.Abs(expandFrame.anchoredPosition3D.y) / 10 + 10));

            // Closing clamps exactly to -800, stops the timer and collapses the content height to
            // 0.
            if (expandFrame.anchoredPosition3D.y <= -800)
            {
                expandFrame.anchoredPosition = new Vector3(expandFrame.anchoredPosition3D.x, -800);
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(ExpandFrame);
                expandFrame.transform.FindChild("Content/Scheme").GetComponent<RectTransform>().sizeDelta = new Vector2(1334, 0);
            }
        }
        else
        {
            // Opening from -800 moves up 90 to -710, with steps shrinking toward 10 near 0.
            expandFrame.anchoredPosition = new Vector3(expandFrame.anchoredPosition3D.x,
                expandFrame.anchoredPosition3D.y + (Mathf.Abs(expandFrame.anchoredPosition3D.y) / 10 + 10));
            // Opening stops once y reaches 0 or above, without setting y back to exactly 0, then
            // restores the collapsed height of 1456.
            if (expandFrame.anchoredPosition3D.y >= 0)
            {
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(ExpandFrame);
                expandFrame.transform.FindChild("Content/Scheme").GetComponent<RectTransform>().sizeDelta = new Vector2(1334, 1456);
            }
        }
    }
}
