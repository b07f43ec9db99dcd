/*
 * Fills a product-detail panel of Text labels from a server response. Awake finds the child labels
 * by name and subscribes to the bridge's static detail event, and OnDestroy unsubscribes.
 * SetProInfo clears the labels to their prefixes, sets a waiting flag and sends the request. The
 * handler acts only while that flag is set, then appends each field to its prefix or shows a
 * failure tip.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 对产品信息的赋值
/// </summary>
public class SingleShpwProductInfo : MonoBehaviour
{
    private Text proNameTe;
    private Text brandTe;
    private Text materialTe;
    private Text weightTe;
    private Text sizeTe;
    private Text styleTe;
    private Text colorTe;
    private Text userByTe;

    /// <summary>
    /// Responses to requests from other subscribers also reach the handler, so this flag makes it
    /// act only on one request started here.
    /// </summary>
    private bool isGetDetailWaitingRes = false;

    private void Awake()
    {
        // Each child must exist under exactly this name; otherwise Find returns null and
        // GetComponent throws.
        proNameTe = transform.Find("ProductNameTe").GetComponent<Text>();
        brandTe = transform.Find("BrandTe").GetComponent<Text>();
        materialTe = transform.Find("MaterialTe").GetComponent<Text>();
        weightTe = transform.Find("WeightTe").GetComponent<Text>();
        sizeTe = transform.Find("SizeTe").GetComponent<Text>();
        styleTe = transform.Find("StyleTe").GetComponent<Text>();
        colorTe = transform.Find("ColorTe").GetComponent<Text>();
        userByTe = transform.Find("UserByTe").GetComponent<Text>();

        Oblavel.TbServerBridge._onGetGoodDetaill += TbServerBridge_onGetGoodDetaill;
    }

    private void OnDestroy()
    {
        Oblavel.TbServerBridge._onGetGoodDetaill -= TbServerBridge_onGetGoodDetaill;
    }

    /// <summary>
    /// Labels keep only their prefixes so the handler can append with +=; without this reset,
    /// repeated responses would pile text onto the labels.
    /// </summary>
    private void Init()
    {
        proNameTe.text = string.Empty;
        brandTe.text = "品牌：";
        materialTe.text = "材质：";
        weightTe.text = "毛重：";
        sizeTe.text = "大小：";
        styleTe.text = "风格：";
        colorTe.text = "颜色：";
        userByTe.text = "适用空间：";
    }

    public void SetProInfo(TbProduct_Rep_Obj  proObj)
    {
        Init();
        isGetDetailWaitingRes = true;

        Oblavel.TbServerBridge.Singleton.Tb_GetGoodsDetail(proObj.P_ID, null);
    }

    void TbServerBridge_onGetGoodDetaill(Oblavel.RequestState reqState, Oblavel.TbAbsoluteData.ErrType err, string msg, Oblavel.TbProductInfoDetail_NewA goodsDetail)
    {
        if (!isGetDetailWaitingRes)
        {
            return;
        }

        isGetDetailWaitingRes = false;
        Init();
        
        Debug.Log(string.Format("reqState={0},err={1},msg={2},goodsDetail={3}", reqState, err, msg, goodsDetail));
        // Only this state and error pair counts as success; any other combination goes to the tip.
        if (reqState == Oblavel.RequestState.Finished && err == Oblavel.TbAbsoluteData.ErrType.UnknownError)
        {
            Oblavel.TbGoodColorInfo[] goodColors = goodsDetail.Good_Colors;
            proNameTe.text += goodsDetail.P_Good_Name;
            brandTe.text += goodsDetail.P_Supplier_Name;
            materialTe.text += goodsDetail.P_Good_Material;
            weightTe.text += goodsDetail.P_Good_Weight;
            sizeTe.text += goodsDetail.P_Good_Size;
            styleTe.text += goodsDetail.P_Paint;
            // With null colors the label keeps just its prefix; two names such as 红 and 白 give
            // "颜色：红 白".
            if (goodColors != null)
            {
                colorTe.text += string.Join(" ", System.Array.ConvertAll(goodColors, c => c.Color_Name));
            }
            userByTe.text += goodsDetail.P_Structure;


        }
        else
        {
            ApplicationUiTool.Singleton.ShowTip("获取产品信息失败" + err, Oblavel.AlertViewDuration.Time_STD);

        }
        
    }

}
