// The server bridge's result enums and the delegate types of its events, as the pieces and their subscribers use them.
using UnityEngine;

namespace Oblavel
{
    /// <summary>
    /// Two members with implicit values 0 and 1, so an unset field of this type reads as NativeUI.
    /// </summary>
    public enum AppUIType
    {
        NativeUI,
        UnityUI
    }

    /// <summary>
    /// CanEdit has value 0, so default(EditOption) and any field left unset read as CanEdit, not
    /// View.
    /// </summary>
    public enum EditOption
    {
        CanEdit,
        View
    }

    /// <summary>
    /// All three names share the value 0, because DefaultOption and TESTONLY_NOT_TEST are aliases
    /// of AUTO_SELECTED. Any comparison between them is equal, and ToString on the value may yield
    /// any of the three names.
    /// </summary>
    public enum TestOnly_ForceAssetPlatform
    {
        AUTO_SELECTED,
        DefaultOption = AUTO_SELECTED,
        TESTONLY_NOT_TEST = AUTO_SELECTED
    }

    /// <summary>
    /// unknown is 0, so a default value is neither Success nor Failure; a check written as !=
    /// Failure also passes on unknown.
    /// </summary>
    public enum CollectOption
    {
        unknown,
        Success,
        Failure
    }

    /// <summary>
    /// Same pattern: unknown is 0 and the three real states take 1 to 3, so an unset state never
    /// reads as HasCollection or NoCollection.
    /// </summary>
    public enum CollectStateOption
    {
        unknown,
        HasCollection,
        NoCollection,
        NoId
    }

    /// <summary>
    /// unknown is 0 and AddSuccess is 1; OnAddCartPostData delivers this value next to
    /// fail_goodsNum.
    /// </summary>
    public enum AddCartOption
    {
        unknown,
        AddSuccess
    }

    /// <summary>
    /// Ignored is 0, so default(AddResult) is Ignored, not Succeed.
    /// </summary>
    public enum AddResult
    {
        Ignored,
        Succeed
    }

    /// <summary>
    /// The values are Unknown 0, Succeed 1, Error 2, BeenUsed 3 and AlreadyAuthenticated 4.
    /// Anything that stores or exchanges these as integers depends on this order: JsonHolder reads
    /// enums with Enum.ToObject from an int, and JsonSerialize writes them with Convert.ToInt32.
    /// </summary>
    public enum IdCardAuthResult
    {
        Unknown,
        Succeed,
        Error,
        BeenUsed,
        AlreadyAuthenticated
    }

    /// <summary>
    /// This enum and the next three each have a single name with value 0. A value other than 0 that
    /// reaches a callback still converts without error, but it has no name and prints as its
    /// number.
    /// </summary>
    public enum ConfirmOrderResult
    {
        Ignored
    }

    public enum DeleteDesignWorkResult
    {
        Ignored
    }

    /// <summary>
    /// Its single name is Unknown rather than Ignored; both OnAddFavourDesign and
    /// OnAddFavourDesigner report with this type.
    /// </summary>
    public enum AddFavourResult
    {
        Unknown
    }

    public enum DesignWorkIsHallOption
    {
        Ignored
    }

    /// <summary>
    /// The values are Ignored 0, Hot 1, Best 2 and Time 3. An int outside 0..3 passed through
    /// Enum.ToObject still gives a value, just an unnamed one.
    /// </summary>
    public enum DesignWorkIsOrderOption
    {
        Ignored,
        Hot,
        Best,
        Time
    }

    /// <summary>
    /// Most delegates below share the shape (request state, error type, message, payload) and
    /// differ only in the payload. They are still distinct types: one method can be subscribed to
    /// several of them, but an instance of one delegate type can't be assigned to a variable of
    /// another.
    /// </summary>
    public delegate void OnFindPassword(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSent);
    public delegate void OnEditUserCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed);
    public delegate void OnGetBank(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbBankInfoLite[] bankInfo);
    public delegate void OnGetCommunity(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbCommunityNode[] communities);
    public delegate void OnGetBlocks(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbBlockNode[] blocks);
    public delegate void OnGetAptBuildingInBlock(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbBuildingNode[] buildings);
    public delegate void OnGetHouseNumber(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbHouseNode[] houses);
    public delegate void OnGetCommunityList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbRegionNode[] cities);
    public delegate void OnGetHouseNumberList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbHouseNode_Full[] houses);
    /// <summary>
    /// This is the one request callback here without an ErrType argument, so its outcome is carried
    /// only by reqState and msg, with the image in captChaImg.
    /// </summary>
    public delegate void OnGetCaptCha(RequestState reqState, string msg, Texture2D captChaImg);

    public delegate void OnDeleteMyDesignWork(RequestState reqState, TbAbsoluteData.ErrType err, string msg, DeleteDesignWorkResult result);
    /// <summary>
    /// Both an AddResult and a string array of ids come back, so a handler gets the overall result
    /// and the ids in one call.
    /// </summary>
    public delegate void OnAddToCart(RequestState reqState, TbAbsoluteData.ErrType err, string msg, AddResult aRes, string[] gIds);
    public delegate void OnAddToOrder(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed, string[] failedIdsOrNull);
    public delegate void OnConfirmOrderCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, ConfirmOrderResult result);
    /// <summary>
    /// The payload is a single TbBasicAccountInfo object rather than an array.
    /// </summary>
    public delegate void OnAccountInfoReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbBasicAccountInfo accInfo);

    public delegate void OnAddFavourDesign(RequestState reqState, TbAbsoluteData.ErrType err, string msg, AddFavourResult result);
    public delegate void OnGetFavourDesignWorksReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfoLite[] infosLite);
    public delegate void OnDeleteFavourDesign(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isDeleted);
    public delegate void OnAddFavourDesigner(RequestState reqState, TbAbsoluteData.ErrType err, string msg, AddFavourResult result);
    public delegate void OnGetFavourDesignersReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbUserInfoLite[] infos);
    public delegate void OnDeleteFavourDesigner(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isDeleted);

    public delegate void OnGetDesignerDetail(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignerInfoLite designerDetail);
    /// <summary>
    /// This variant carries a TbDesignerDetail_NewA rather than the TbDesignerInfoLite of
    /// OnGetDesignerDetail. Both types exist side by side, so a subscriber must use the one that
    /// matches the event it joins.
    /// </summary>
    public delegate void OnGetDesignerDetail_NewA(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignerDetail_NewA designerDetailNewA);
    public delegate void OnGetDesignerAssociatedWorks(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfoSimple[] works);
    /// <summary>
    /// These three delegates have identical TbDesignWorkInfo[] payloads but are separate types, so
    /// each event can only be wired to its own delegate type.
    /// </summary>
    public delegate void OnGetDesignWorksReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfo[] infos);
    public delegate void OnGetDesignWorksWeeklyReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfo[] infos);
    public delegate void OnGetDesignWorksHotReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfo[] infos);
    public delegate void OnGetDesignWorksDetailReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfoDetail detailInfo);
    public delegate void OnGetDesignStyleListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignStyleInfoLite[] styleInfos);
    public delegate void OnGetAreaListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAreaStyleInfoLite[] styleInfos);
    public delegate void OnGetGoodsListReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] goodsInfos);
    /// <summary>
    /// These three carry no RequestState, ErrType or message; the only data a handler receives is
    /// which TbServerBridge instance raised them.
    /// </summary>
    public delegate void OnUpdateDesignWork_WriteJson_Failed(TbServerBridge bridge);
    public delegate void OnUpdateDesignWork_WriteZip_TimeOut_Failed(TbServerBridge bridge);
    public delegate void OnUpdateDesignWork_ReadZip_Failed(TbServerBridge bridge);

    public delegate void OnAddCartPostData(RequestState reqState, TbAbsoluteData.ErrType err, string msg, AddCartOption result, int fail_goodsNum);
    public delegate void OnGetCollectState(RequestState reqState, TbAbsoluteData.ErrType err, string msg, CollectStateOption state);
    public delegate void OnCollectAddAndDelete(RequestState reqState, TbAbsoluteData.ErrType err, string msg, CollectOption state);
    /// <summary>
    /// Hands back raw JSON text instead of parsed objects. The subscriber must parse
    /// returnJsonString itself, for example with SimpleJSON, and then read the fields through
    /// JsonHolder.
    /// </summary>
    public delegate void OnGetCollectCategories(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString);
    /// <summary>
    /// The supplier list callbacks pass an array plus a separate int. Nothing in the signature ties
    /// length to goodsInfo.Length, so handlers should not assume they are equal.
    /// </summary>
    public delegate void OnGetCollectListFromSupplier(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] goodsInfo, int length);
    public delegate void OnGetBrandListFromSupplier(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] goodsInfo, int length);
    public delegate void OnGetGoodListFromSupplier(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] goodsInfo, int length);
    public delegate void OnGetGoodsToList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbGoodsToList[] goodsToList);
    /// <summary>
    /// count arrives apart from the commentInfo array, in the same way length does for the supplier
    /// lists.
    /// </summary>
    public delegate void OnGetCommentListFromSupplier(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoComment[] commentInfo, int count);
    public delegate void OnAddGoodsComment(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string contentId);
    /// <summary>
    /// Like OnGetCollectCategories, this hands back unparsed JSON text.
    /// </summary>
    public delegate void OnGetGoodCategories(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString);
    public delegate void OnGetGoodDetaill(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoDetail_NewA goodsDetail);
    public delegate void OnGetGoodColor(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbGoodColorInfo[] goodsColor);
    public delegate void OnGetGoodMaterial(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbGoodMaterialInfo[] goodsMatts);
    public delegate void OnGetHouseRand(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string randId);

    /// <summary>
    /// Same shape as the supplier list callbacks: an abInfo array plus an independent length.
    /// </summary>
    public delegate void OnGetABListFromCatId(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbMattOrTexABBasicInfo[] abInfo, int length);
    public delegate void OnGetABRelation(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAbRelationNode[] relationNodes);

    public delegate void OnDeleteUserAddress(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isDeleted);
    /// <summary>
    /// Add and edit share one signature, a success flag plus an address id string, so one handler
    /// method can serve both events.
    /// </summary>
    public delegate void OnAddNewAddressComplete(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isChangedSucceed, string addId);
    public delegate void OnEditAddressComplete(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isChangedSucceed, string addId);
    public delegate void OnGetArticleCategoryList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbArticleInfoLite[] articleInfo);
    public delegate void OnGetArticle(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbArticleInfo[] articles);
    public delegate void OnGetArticleDetail(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbArticleInfoDetail article);
}
