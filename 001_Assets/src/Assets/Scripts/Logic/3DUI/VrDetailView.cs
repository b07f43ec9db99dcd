/*
 * Shows a floating product-detail panel beside the currently selected entity. OnEnable subscribes
 * to two TbServerBridge callbacks, finds the main camera and places and scales the panel. It then
 * reads the entity's ID into Util.SpecialID and requests its goods detail and collection state.
 * The two responses arrive asynchronously and fill child TextMesh labels and the collect icon
 * texture. Update keeps the panel facing the camera while the view stays near its opening
 * direction.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel;

public class VrDetailView : MonoBehaviour
{
    GameObject mojingVrHead = null;
    Vector3 lookNormal;
    Vector3 offsetVisual;

    void OnEnable()
    {
        TbServerBridge._onGetGoodDetaill += TbServerBridge__onGetGoodDetaill;
        TbServerBridge._onGetCollectState += TbServerBridge__onGetCollectState;

        if(null == mojingVrHead)
        {
            // Must be found before HandleVrUITransform below, which reads this camera's position.
            mojingVrHead = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead/Main Camera");
        }
        HandleVrUITransform(Util.SpecialSubObj, Util.SpecialEntity, this.gameObject);

        if(null != Util.SpecialEntity)
        {
            Util.SpecialID = Util.SpecialEntity.GetComponent<EntityID>().ID;
            TbServerBridge.Singleton.Tb_GetGoodsDetail(Util.SpecialID, null);
            TbServerBridge.Singleton.Tb_GetCollectState(null,null,Util.SpecialID);
        }
    }

    void OnDisable()
    {
        TbServerBridge._onGetGoodDetaill -= TbServerBridge__onGetGoodDetaill;
        TbServerBridge._onGetCollectState -= TbServerBridge__onGetCollectState;

        TextMesh detailText = CoreUtility.findGameObjectComponent<TextMesh>(this.gameObject, "detailText");
        if(null != detailText)
        {
            // Only the description is cleared here; name and price keep their old text until the
            // next detail response replaces them.
            detailText.text = string.Empty;
        }
    }

    void TbServerBridge__onGetGoodDetaill(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoDetail_NewA goodsDetail)
    {
        // Responses in any other state leave the labels unchanged.
        if (RequestState.DONE == reqState)
        {
            string goodsName = string.Empty;
            if (!string.IsNullOrEmpty(goodsDetail.P_Cat_Name))
            {
                // Names of 12 or more characters break after the twelfth. A 20-character name
                // shows 12 characters, a newline, then 8. A name of exactly 12 ends in an empty
                // second line.
                if (12 <= goodsDetail.P_Cat_Name.Length)
                {
                    string frame1 = goodsDetail.P_Cat_Name.Substring(0, 12);
                    string frame2 = goodsDetail.P_Cat_Name.Substring(12, goodsDetail.P_Cat_Name.Length - 12);
                    goodsName = "<size=18><color=#222222FF>" + frame1 + "\n" + frame2 + "</color></size>";
                }
                else
                {
                    goodsName = "<size=18><color=#222222FF>" + goodsDetail.P_Cat_Name + "</color></size>";
                }
            }
            else
            {
                goodsName = "<size=18><color=#222222FF>" + string.Empty + "</color></size>";
            }

            string goodsPrice = "<size=20><color=#FAC03DFF>价格 ￥" + goodsDetail.P_Shop_Price +"</color></size>";

            string goodsDescription = string.Empty;
            // Builds four labelled lines (supplier name, material, size, type) in one size-12 grey
            // span, closed only after the last line.
            goodsDescription += "<size=12><color=#666666FF> 品牌：" + goodsDetail.P_Supplier_Name + "\n";
            goodsDescription += " 材质：" + goodsDetail.P_Good_Material + "\n";
            goodsDescription += " 尺寸：" + goodsDetail.P_Good_Size + "\n";
            goodsDescription += " 风格：" + goodsDetail.P_Good_Type + "</color></size>\n\n";

            TextMesh detailText = CoreUtility.findGameObjectComponent<TextMesh>(this.gameObject, "detailText");
            if(null != detailText)
            {
                detailText.text = goodsDescription;
            }

            TextMesh detailName = CoreUtility.findGameObjectComponent<TextMesh>(this.gameObject, "detailName");
            if(null != detailName)
            {
                detailName.text = goodsName;
            }

            TextMesh detailPrice = CoreUtility.findGameObjectComponent<TextMesh>(this.gameObject, "detailPrice");
            if(null != detailPrice)
            {
                detailPrice.text = goodsPrice;
            }
        }
    }

    void TbServerBridge__onGetCollectState(RequestState reqState, TbAbsoluteData.ErrType err , string msg, CollectStateOption state)
    {
        // The request state is not checked here, and any state other than HasCollection shows the
        // "no" image.
        MeshRenderer collectRender = CoreUtility.findGameObjectComponent<MeshRenderer>(this.gameObject, "detailCollect");
        if(null != collectRender)
        {
            if(CollectStateOption.HasCollection == state)
            {
                Image yesImage = CoreUtility.findGameObjectComponent<Image>(this.gameObject, "detailCollect/yes");
                // The icon texture is copied from a hidden UI Image child into the mesh material's
                // _DetailAlbedoMap slot.
                collectRender.material.SetTexture("_DetailAlbedoMap", yesImage.mainTexture);
            }
            else
            {
                Image noImage = CoreUtility.findGameObjectComponent<Image>(this.gameObject, "detailCollect/no");
                collectRender.material.SetTexture("_DetailAlbedoMap", noImage.mainTexture);
            }
        }
    }

    /// <summary>
    /// ShowVisualEntity returns a world point at the entity's top-left offset. lookNormal stores
    /// the camera-to-panel direction at that moment, and Update compares against it. Requires
    /// mojingVrHead to be set already.
    /// </summary>
    public void HandleVrUITransform(GameObject subObject, GameObject mainObject, GameObject entityObject)
    {
        offsetVisual = FollowCemeraCenterCross.Me.ShowVisualEntity(subObject, mainObject, entityObject, UtilToolFunction.OffsetEntity.TopLeft);
        lookNormal = offsetVisual - mojingVrHead.transform.position;

        float visualDis = Vector3.Distance(offsetVisual, mojingVrHead.transform.position);
        if(0.8f >= visualDis)
        {
            this.gameObject.transform.localScale = new Vector3(0.3f, 0.3f, 1);
        }
        else if(4.5f <= visualDis)
        {
            this.gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        }   
        else
        {
            // The constant is 1/2.7, so scale rises linearly from 0.5 at distance 1.8 to 1.5 at
            // 4.5, meeting the upper clamp. At 3.15 the scale is 1.0.
            float newValue = (visualDis - 1.8f) * 0.37037036f + 0.5f;
            this.gameObject.transform.localScale = new Vector3(newValue, newValue, 1);
        }
    }

    void Update()
    {
        float angleY = Vector3.Angle(mojingVrHead.transform.forward, lookNormal);
        // Within 30 degrees of the opening direction the panel turns with the camera, using world
        // up. Beyond that its orientation freezes until the view comes back.
        if(30.0f >= angleY)
        {
            this.gameObject.transform.LookAt(this.gameObject.transform.position + mojingVrHead.transform.forward, Vector3.up);
        }
    }
}
