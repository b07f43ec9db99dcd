/*
 * Describes one asset bundle entry: display and shop fields, bundle name and hash, a file URL, and
 * a tree of dependencies whose nodes may hold further bundle entries. It is built in one of two
 * ways. Either all values are passed at once, or only an ID is given. With only an ID, it attaches
 * a handler to a static server-bridge event, requests the details with itself as the caller token,
 * and fills its fields from the JSON reply. The ID-only path reports its outcome through the
 * static completion event with true or false.
 */
using Oblavel;
using SimpleJSON;
using System;
using UnityEngine;

public class TbAssetBundle_Data_Obj {

    public delegate void On_TTbAssetBundle_Data_Obj_Set(TbAssetBundle_Data_Obj msg);
    /// <summary>
    /// Raised by the fileUrl setter with this object. Since it is an instance event, nothing can be
    /// subscribed while a constructor runs, so only later assignments reach handlers.
    /// </summary>
    public event On_TTbAssetBundle_Data_Obj_Set _on_TTbAssetBundle_Data_Obj_Set;

    /// <summary>
    /// Shared by every instance; handlers get the entry and a success flag, so they must check
    /// which entry finished.
    /// </summary>
    public static event On_AssetBundle_Data_Obj_StartFromIdOnly_Completed _On_AssetBundle_Data_Obj_StartFromIdOnly_Completed;

    public  string  part_1;
    public  string  part_2;
    
    public string fileUrl
    {
        set  { 
            _fileUrl = value;
            if(_on_TTbAssetBundle_Data_Obj_Set != null)
            {
                _on_TTbAssetBundle_Data_Obj_Set(this);
            }
        }
    }      

    public System.Action<TbAssetBundle_Data_Obj> OnFinish;
    
    /// <summary>
    /// Fills every field from the arguments with no server call and no listener, so the finalizer
    /// does nothing for objects made here.
    /// </summary>
    public TbAssetBundle_Data_Obj(string suppliers_id,string abid,string objName,bool notSale,string suppLogo,string objThumb,string objShopPrice,string objCatName,string objSuppliersName,string abName, string abHash, string gSpace, string gThumbImgUrl, AssetType objType,string filURL,TbAssetBundle_Depend_Obj[] depObjs,TestOnly_ForceAssetPlatform platformOption = TestOnly_ForceAssetPlatform.TESTONLY_NOT_TEST) {
        _isInitFromFullStuff = true;
        _isRegisterListener = false;

        P_ID = abid;
        P_Object_Name    = objName;
        P_NotSale = notSale;
        P_SuppLogo = suppLogo;
        P_Suppliers_id = suppliers_id;
        P_Object_Thumb   = objThumb;
        P_Object_ShopPrice = objShopPrice;
        P_Object_CatName = objCatName;
        P_Object_SuppliersName = objSuppliersName;
        P_AB_Name        = abName;

        P_AB_Hash        = abHash;
        P_Goods_Space    = gSpace;

        P_ThumbImg_URL   = gThumbImgUrl;
        P_Obj_Type       = objType;

        fileUrl          = filURL;

        P_Depend_Objs    = depObjs;

        _platformOption  = platformOption;

    }

    /// <summary>
    /// The handler is attached before the request is sent, so a reply raised during the request
    /// call still reaches it. This object is passed as the token the handler compares against.
    /// </summary>
    public TbAssetBundle_Data_Obj(string mattOrTex_abid,TestOnly_ForceAssetPlatform platformOption = TestOnly_ForceAssetPlatform.TESTONLY_NOT_TEST)
    {
        _isInitFromFullStuff = false;

        TbServerBridge._onGet_AB_Detail_MaterialOrTexture_Json += onGetAbDetailMaterialOrTextureJson;

        _isRegisterListener = true;

        P_ID = mattOrTex_abid;

        _platformOption = platformOption;

        TbServerBridge.Singleton.Tb_Get_AB_Detail_MaterialOrTexture(P_ID,this);
    }

    /// <summary>
    /// Detaches only for ID-only objects still flagged as listening. Removing a handler that is
    /// already gone is a no-op for C# events.
    /// </summary>
    ~TbAssetBundle_Data_Obj()
    {
        if(_isInitFromFullStuff)
            return;
        if(!_isRegisterListener)
            return;

        TbServerBridge._onGet_AB_Detail_MaterialOrTexture_Json -= onGetAbDetailMaterialOrTextureJson;

        _isRegisterListener = false;

    }

    private void onGetAbDetailMaterialOrTextureJson(RequestState reqState,TbAbsoluteData.ErrType err,string msg,string resultJsonString,System.Object callFromWhich)
    {
        // Every instance's handler hears every reply, so replies meant for other callers are
        // dropped by reference comparison.
        if(callFromWhich != this)
            return;

        //常设监听，只需要一次情景监听，用完关闭，避免接受模块反复触发...不涉及ab包加载的话，会造成引擎层泄漏.
        TbServerBridge._onGet_AB_Detail_MaterialOrTexture_Json -= onGetAbDetailMaterialOrTextureJson;

        // No response or an error code ends the ID-only path with false and leaves every data
        // field unset.
        if(reqState != RequestState.Has_Response || err != TbAbsoluteData.ErrType.No_Err)
        {
            if(_On_AssetBundle_Data_Obj_StartFromIdOnly_Completed != null)
            {
                _On_AssetBundle_Data_Obj_StartFromIdOnly_Completed(this,false);
            }

            return;
        }

        //注销持续监听
        _isRegisterListener = false;

        try
        {
            JSONNode rootNode = SimpleJSON.JSONNode.Parse(resultJsonString);

            P_Object_Name            = rootNode["Obj_Name"].Value;
            // Counts as true only when not_sale reads as the number 1; any other value or a
            // missing key gives false.
            P_NotSale = rootNode["not_sale"].AsInt == 1;
            P_SuppLogo               = rootNode["logo"].Value;
            P_Object_Thumb           = rootNode["thumb"].Value;
            P_Object_ShopPrice       = rootNode["shop_price"].Value;
            P_Object_CatName         = rootNode["cat_name"].Value;
            P_Object_SuppliersName   = rootNode["suppliers_name"].Value;

            P_AB_Name                = rootNode["AB_Name"].Value;
            P_AB_Hash                = rootNode["AB_Hash"].Value;
            P_Goods_Space            = rootNode["goods_space"].Value;

            string typeFromSrv       = rootNode["Obj_Type"].Value;
            P_Obj_Type = TbUtils.GetTypeFromString(typeFromSrv);

            // Read from the same thumb key as P_Object_Thumb, so both hold the same text on this
            // path. P_Suppliers_id is not read here and stays null.
            P_ThumbImg_URL           = rootNode["thumb"].Value;

            // Assigned through the setter, so the instance event fires here, before the
            // dependencies are parsed and while P_Depend_Objs is still unset.
            fileUrl                 = rootNode["file"].Value;

            JSONNode depNode = rootNode["AB_Dep"];

            TbAssetBundle_Depend_Obj[] depObjs = null;
            // Each AB_Dep element becomes one dependency. For 2 elements, where the first has 3
            // Dep_Target entries and no Dep_Bundle, depObjs[0] gets a 3-target group and a bundle
            // group wrapping null. An absent or empty AB_Dep leaves depObjs null, so
            // Pb_HasDependancy is false.
            if(depNode != null && depNode.Count > 0)
            {
                depObjs = new TbAssetBundle_Depend_Obj[depNode.Count];
                for(int i = 0; i < depObjs.Length; i++)
                {
                    JSONNode targetArrayNode = depNode[i]["Dep_Target"];

                    TbAssetBundle_Depend_Target[] targetsFromNode = null;

                    if(targetArrayNode != null && targetArrayNode.Count > 0)
                    {
                        targetsFromNode = new TbAssetBundle_Depend_Target[targetArrayNode.Count];
                        
                        for(int j = 0; j < targetsFromNode.Length; j++)
                        {
                            string targName  = targetArrayNode[j]["Target_Name"].Value;
                            string targPath  = targetArrayNode[j]["Struct_Path"].Value;
                            string targBindl = targetArrayNode[j]["In_Bundle"].Value;
                            
                            targetsFromNode[j] = new TbAssetBundle_Depend_Target(targName,targPath,targBindl);
                        }
                    }

                    JSONNode bundleArrayNode = depNode[i]["Dep_Bundle"];

                    TbAssetBundle_Data_Obj[] bundlesFromNode = null;

                    if(bundleArrayNode != null && bundleArrayNode.Count > 0)
                    {
                        bundlesFromNode = new TbAssetBundle_Data_Obj[bundleArrayNode.Count];
                        for(int k = 0; k < bundlesFromNode.Length; k++)
                        {
                             // Nested entries are built with this object's platform option, so the
                             // option carries down the whole tree.
                             bundlesFromNode[k] = TbUtils.Get_AB_DataObj(bundleArrayNode[k],_platformOption);
                        }
                    }

                    depObjs[i] = new TbAssetBundle_Depend_Obj(targetsFromNode,bundlesFromNode);
                }
            }

            P_Depend_Objs = depObjs;

            // Fires only after P_Depend_Objs is set, so success handlers see the complete tree.
            if(_On_AssetBundle_Data_Obj_StartFromIdOnly_Completed != null)
            {
                _On_AssetBundle_Data_Obj_StartFromIdOnly_Completed(this,true);
            }

        }
        catch(Exception e)
        {
            // A parse exception is logged, forwarded to UtilGlobalEvent with code 200 and the
            // message when that singleton exists, and reported as false. Fields assigned before
            // the throw keep their values.
            Debug.LogError("Ab Data Obj Init Only From ABID Parse Json Error Upon ab Data return.....................");

            if(UtilGlobalEvent.Me != null)
            {
                UtilGlobalEvent.Me.TriggerEvent(200,string.Format("In onGetAbDetailMaterialOrTextureJson Function Parse Json Throw Exception,what ?:{0}",e.Message));
            }

            if(_On_AssetBundle_Data_Obj_StartFromIdOnly_Completed != null)
            {
                _On_AssetBundle_Data_Obj_StartFromIdOnly_Completed(this,false);
            }

            return;
        }

    }
    
    /// <summary>
    /// Private setters: only the constructors and the reply handler write these.
    /// </summary>
    public string P_ID                 {      get; private set;   }
    public bool   P_NotSale             {      get; private set;   }
    public string P_SuppLogo             {      get; private set;   }
    public string P_Suppliers_id       {      get; private set;   }
    public string P_Object_Name        {      get; private set;   }
    public string P_Object_Thumb       {      get; private set;   }
    public string P_Object_ShopPrice   {      get; private set;   }
    public string P_Object_CatName     {      get; private set;   }
    public string P_Object_SuppliersName {     get; private set;   }    
    public string P_AB_Name            {      get; private set;   }
    public string P_AB_Hash            {      get; private set;   }
    public string P_Goods_Space        {      get; private set;   }
    public string P_ThumbImg_URL       {      get; private set;   }
    public AssetType      P_Obj_Type          {      get; private set;   }

    //不同材质的情况,给场景信号.
    public string P_ColorID            {      get; set;   }
    /// <summary>
    /// Unlike the fields above, these two have public setters and are never written by this class.
    /// </summary>
    public string P_MaterialID         {      get; set;   }

    public string P_File_URL           {   get {  return _fileUrl;    }  }

    public TbAssetBundle_Depend_Obj[] P_Depend_Objs { get; private set;   }
    
    public bool   Pb_HasDependancy     {    get {  return P_Depend_Objs != null && P_Depend_Objs.Length > 0;   }    }
    
    string _fileUrl;

    /// <summary>
    /// Set in both constructors and handed down to nested entries during parsing.
    /// </summary>
    private readonly TestOnly_ForceAssetPlatform _platformOption;

    /// <summary>
    /// True only for the full-argument constructor; tells the finalizer that no handler was
    /// attached.
    /// </summary>
    private bool _isInitFromFullStuff;
    /// <summary>
    /// True from subscription until a reply passes the error check; the finalizer reads it to
    /// decide whether to detach.
    /// </summary>
    private bool _isRegisterListener;
    
#region debug ickme.

    string lastResult = "kk";
    
    /// <summary>
    /// Logs this entry, then each dependency's targets, then recurses into that dependency's nested
    /// bundle entries. TbAssetBundle_Depend_Obj always creates both groups, so only their arrays
    /// need null checks.
    /// </summary>
    public      void        PrintDebugString()
    {
        //out put 这一层数据.
        
        string  outMsg = string.Format("ID = [{6}] | Object_Name = [{0}] | AB_Name = [{1}] | AB_Hash = [{2}] | Goods_Space = [{3}] | Obj_Type = [{4}] | File_URL = [{5}]",this.P_Object_Name,this.P_AB_Name,this.P_AB_Hash,this.P_Goods_Space,this.P_Obj_Type,this.P_File_URL,this.P_ID);
        
        Debug.LogWarning("Asset Bundle :" + outMsg);
        
        if(P_Depend_Objs != null && P_Depend_Objs.Length > 0)
        {
            for(int i = 0; i < P_Depend_Objs.Length; i++)
            {
                //依赖节点
                TbAssetBundle_Depend_Target[] targetGrp = P_Depend_Objs[i].P_TargetGroup_Obj.P_TargetGrp;

                if(targetGrp != null && targetGrp.Length > 0)
                {
                    for(int j = 0; j < targetGrp.Length; j++)
                    {
                        string depMsg = string.Format("{0} || Target_Name = [{1}] | Struct_Path = [{2}] | In_Bund = [{3}]",i,targetGrp[j].P_Target_Name,targetGrp[j].P_Struct_Path,targetGrp[j].P_In_Bundle);
                        Debug.Log("Dependancy Obj : " + depMsg);
                    }
                }

                //依赖节点中，包含的ab包数据.递归输出
                TbAssetBundle_Data_Obj[] bundGrp = P_Depend_Objs[i].P_AssetBundleDataGroup_Obj.P_AllBundleDatas;

                if(bundGrp != null && bundGrp.Length > 0)
                {
                    for(int j = 0; j < bundGrp.Length; j++)
                    {
                        bundGrp[j].PrintDebugString();
                    }
                }

            }

        }
        
    }

#endregion
    
}
