/*
 * Lists the goods tied to a product as EquipButtons, requested from the server bridge and built
 * when its response event arrives. SetEquipView reads the current design work id and a local id
 * for the product. If either is empty, the panel hides; otherwise it clears the grid and sends the
 * request with itself as the caller. The static isShow mirrors the last Show or Hide call made on
 * any instance.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel;
using Oblavel.AssetBundleManager;

public class EquipView : MonoBehaviour {
    /// <summary>
    /// 装备数据按钮预制体
    /// </summary>
    GameObject btnPre;
    Transform gridTran;
  public   static  bool isShow;
    private string designWorkId;
    void Awake()
    {
        this.btnPre = this.transform.Find("ButtonPre").gameObject;
        this.gridTran = this.transform.Find("Grid");
        // Subscribing in Awake means responses to requests sent later from SetEquipView are
        // caught.
        TbServerBridge._onGetWorkGoodsTo += TbServerBridge__onGetWorkGoodsTo;
    }
    /// <summary>
    /// 设置装备的信息
    /// </summary>
    /// <param name="productObj"></param>
    public void SetEquipView(TbProduct_Rep_Obj productObj)
    {
        designWorkId =  TbAssetsManager.Singleton.Get_CurrentDesignWorkId();
        string AannelId = TbAssetsManager.Singleton.AskToGet_LocalId_FromProductRep(productObj);
        if (string.IsNullOrEmpty(designWorkId)||string.IsNullOrEmpty(AannelId))
        {
            Hide();
            return;
        }
        ClearChild();
        TbServerBridge.Singleton.Tb_GetWorkGoodTo(AannelId, productObj.P_ID, this);
    }

    private void TbServerBridge__onGetWorkGoodsTo(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] products, object callFromWhichObj)
    {
        // The event is shared by all listeners, so replies to requests made by other callers are
        // ignored here.
        if (callFromWhichObj !=this)
        {
            return;
        }         
         if (reqState==RequestState.Success&&err==TbAbsoluteData.ErrType.NoError)
        {
            Debug.Log(string.Format("this is DEVDEBUG ---------------------------:  reqState={0}, err={1}, msg={2}, products.Length={3}, callFromWhichObj={4}",
                reqState, err, msg, products != null ? products.Length : 0, callFromWhichObj));
            // A null or empty list leaves the panel's visibility as it was, with the grid already
            // cleared by SetEquipView.
            if (products != null && products.Length > 0)
            {
                Show();
                for (int index = 0; index < products.Length; index++)
                {
                    GameObject go = ApplicationUiTool.Singleton.AddChild(this.gridTran.gameObject, btnPre);
                    EquipButton equipButton = go.GetComponent<EquipButton>();
                    Debug.Log("添加了Equip："+products[index].Name);
                    equipButton.SetEquipDate(products[index]);
                }
            }
        }
    }

    void ClearChild()
    {
        int Num = gridTran.childCount;
        for (int index = Num - 1; index >= 0; index--)
        {
            Destroy(gridTran.GetChild(index).gameObject);
        }
    }
    public void Hide()
    {
        isShow = false;
        this.gameObject.SetActive(false);
    }
    public void Show()
    {
        isShow = true;
        this.gameObject.SetActive(true); 
    }
}
