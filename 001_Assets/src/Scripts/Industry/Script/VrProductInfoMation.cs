/*
 * Fills the VR furniture details panel when the server bridge reports a goods-detail result. It
 * subscribes to the static TbServerBridge._onGetGoodDetaill event in Awake and unsubscribes in
 * OnDestroy. The handler writes the product fields into labelled Text components under
 * VrProductInfoBg, and uses the price to choose between the add-to-cart button and a not-for-sale
 * marker.
 */
using Oblavel;
using UnityEngine;
using UnityEngine.UI;

public class VrProductInfoMation : MonoBehaviour {

    private GameObject furnitureInformation;
    void Awake()
    {
        TbServerBridge._onGetGoodDetaill += TbServerBridge_onGetGoodDetaill;
        // The root for all text lookups, found once under the UI root.
        furnitureInformation = CoreUtility.findGameObject(Util.UIRootObject, "VRMenu/Menu/MainMenu/FurnitureInformation");
    }
    void OnDestroy()
    {
        TbServerBridge._onGetGoodDetaill -= TbServerBridge_onGetGoodDetaill;
    }
    private void TbServerBridge_onGetGoodDetaill(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoDetail_NewA goodsDetail)
    {
        // Both the request state and the error code must report success; any other result only
        // shows a tip containing the error.
        if (reqState == RequestState.eRequestState_Success && err == TbAbsoluteData.ErrType.OK)
        {
            GameObject ObjDetailsPanel = CoreUtility.findGameObject(furnitureInformation, "VrProductInfoBg/");
            Text ProductNameTe = CoreUtility.findGameObjectComponentX<Text>(furnitureInformation, "VrProductInfoBg/ProductNameTe");
            // Each Text is looked up by path on every call, and each value is written after a
            // fixed label prefix.
            ProductNameTe.text = goodsDetail.P_Cat_Name;
            Text BrandTe = CoreUtility.findGameObjectComponentX<Text>(furnitureInformation, "VrProductInfoBg/BrandTe");
            BrandTe.text = "品牌：" + goodsDetail.P_Supplier_Name;
            Text MaterialTe = CoreUtility.findGameObjectComponentX<Text>(furnitureInformation, "VrProductInfoBg/MaterialTe");
            MaterialTe.text = "材质：" + goodsDetail.P_Good_Material;
            Text WeightTe = CoreUtility.findGameObjectComponentX<Text>(furnitureInformation, "VrProductInfoBg/WeightTe");
            WeightTe.text = "毛重：" + goodsDetail.P_Good_Weight;
            Text SizeTe = CoreUtility.findGameObjectComponentX<Text>(furnitureInformation, "VrProductInfoBg/SizeTe");
            SizeTe.text = "尺寸：" + goodsDetail.P_Good_Size;
            Text StyleTe = CoreUtility.findGameObjectComponentX<Text>(furnitureInformation, "VrProductInfoBg/StyleTe");
            StyleTe.text = "风格：" + goodsDetail.P_Good_Type;
            Text ShopPriceTe = CoreUtility.findGameObjectComponentX<Text>(furnitureInformation, "VrProductInfoBg/ShopPriceTe");
            ShopPriceTe.text = "价格 ￥" + goodsDetail.P_Shop_Price;
            // float.Parse reads the price string using the current culture and throws on
            // non-numeric text. A price of exactly 0, such as "0.00", marks the item as not for
            // sale.
            if (float.Parse(goodsDetail.P_Shop_Price) == 0)
            {
                CoreUtility.findGameObject(this.gameObject, "AddToShoppingCartBtn").SetActive(false);
                CoreUtility.findGameObject(this.gameObject, "NotForSale").SetActive(true);
                // Red with zero alpha, so the price text is invisible while the item is not for
                // sale.
                ShopPriceTe.color = new Color32(255, 0, 0, 0);
            }
            else
            {
                CoreUtility.findGameObject(this.gameObject, "AddToShoppingCartBtn").SetActive(true);
                CoreUtility.findGameObject(this.gameObject, "NotForSale").SetActive(false);
                // Opaque red makes the price text visible again.
                ShopPriceTe.color = new Color32(255, 0, 0, 255);
            }
        }
        else
        {
            ApplicationUiTool.Singleton.ShowTip("获取产品信息失败" + err);
        }
    }
}
