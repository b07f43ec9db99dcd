/*
 * Holds, in static lists, the catalogue data and thumbnails the UI screens read, so every screen
 * shares one copy with no reference to a DataSave instance. Only the design-works and weekly-new
 * lists are filled here: Start subscribes to the server bridge events and each successful answer
 * rebuilds its list from scratch. Each entry is created at once with its index and info, and its
 * texture arrives later through an asynchronous load, so readers must allow a null texture. The
 * nested classes all derive from Tex, which carries the index, parent id and texture each grid
 * cell needs.
 */
using System.Collections.Generic;
using UnityEngine;
using Oblavel;
using System;

public class DataSave : MonoBehaviour
{
    //保存首页-最近新增的TEXTURE2D
    public static List<DesignWeeklyNew> Data_DesignWeeklyNew = new List<DesignWeeklyNew>();
    // 保存首页-最近热门的TEXTURE2D
    public static List<DesignHot> Data_DesignHot = new List<DesignHot>();
    // 保存厂商的TEXTURE2D
    public static List<SupplierList> Data_SupplierList = new List<SupplierList>();
    // 保存厂商详细的数据信息
    public static List<SupplierDetails> Data_SupplierDetails = new List<SupplierDetails>();
    // 保存作品列表的TEXTURE2D
    public static List<DesignWorks> Data_DesignWork = new List<DesignWorks>();
    // 保存作品详细的新数据信息
    public static List<NewDesignWorksDetail> Data_NewDesignWorksDetail = new List<NewDesignWorksDetail>();
    // 保存设计师详细的数据信息(旧数据)
    public static List<DesignerDetail> Data_DesignerDetail = new List<DesignerDetail>();
    // 保存设计师详细的数据信息
    public static List<DesignerDetail_NewA> Data_DesignerDetail_NewA = new List<DesignerDetail_NewA>();
    // 保存生成物品
    public static List<GameObject> Obj_DesignerWorks = new List<GameObject>();
    // 保存商品详细的数据
    public static List<GoodDetaill> Data_GoodDetaill = new List<GoodDetaill>();
    // 保存商品详细的纹理
    public static List<GameObject> Obj_GoodDetaillTexture = new List<GameObject>();
    // 保存查询类型数据列表
    public static List<QueryList> Data_QueryList = new List<QueryList>();
    // 保存查询类型GameObject对象
    public static List<GameObject> Obj_QueryList = new List<GameObject>();


    void Start()
    {
        // Subscription lives as long as this component; OnDestroy removes the same handlers so a
        // destroyed instance is not called back.
        TbServerBridge._onGetDesignWorksReturn += OnGetDesignWorks;
        TbServerBridge._onGetDesignWorksWeeklyReturn += OnGetDesignWorksWeekly;
    }

    void OnDestroy()
    {
        TbServerBridge._onGetDesignWorksReturn -= OnGetDesignWorks;
        TbServerBridge._onGetDesignWorksWeeklyReturn -= OnGetDesignWorksWeekly;
    }

    // The works answers fill the lists that the designer and discover grids show, each with its thumbnail.
    void OnGetDesignWorks(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfo[] infos)
    {
        // A failed request, a server error or a null array leaves the previous list untouched
        // rather than emptying it.
        if (reqState == RequestState.Ok && err == TbAbsoluteData.ErrType.E_Err_NoErr && infos != null)
        {
            // Clearing first makes the list mirror only the latest answer; results are replaced,
            // not appended.
            Data_DesignWork.Clear();
            foreach (TbDesignWorkInfo info in infos)
            {
                // Index is the count before Add, so it equals the entry's position: three infos
                // get 0, 1 and 2.
                DesignWorks data = new DesignWorks { Index = Data_DesignWork.Count, Info = info };
                Data_DesignWork.Add(data);
                // data is declared inside the loop, so each lambda writes into its own entry; the
                // texture is stored whatever ok is, and if the list is cleared before the load
                // ends, the texture lands on an entry no longer in the list.
                ApplicationUiTool.Singleton.LoadTexture2DByPath(info.ThumbUrl, (ok, tex) => data.texture = tex);
            }
        }
    }

    void OnGetDesignWorksWeekly(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfo[] infos)
    {
        if (reqState == RequestState.Ok && err == TbAbsoluteData.ErrType.E_Err_NoErr && infos != null)
        {
            // Same rebuild as OnGetDesignWorks, but into the weekly-new list.
            Data_DesignWeeklyNew.Clear();
            foreach (TbDesignWorkInfo info in infos)
            {
                DesignWeeklyNew data = new DesignWeeklyNew { Index = Data_DesignWeeklyNew.Count, Info = info };
                Data_DesignWeeklyNew.Add(data);
                ApplicationUiTool.Singleton.LoadTexture2DByPath(info.ThumbUrl, (ok, tex) => data.texture = tex);
            }
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Base record for one image slot: Index is its position in its list and texture stays null
    /// until loading finishes.
    /// </summary>
    public class Tex
    {
        public int Index;
        public int parentId;
        public Texture2D texture;
    }

    //最近新增的TEXTURE2D
    public class DesignWeeklyNew : Tex
    {
        public Texture2D headtexture;
        public TbDesignWorkInfo Info;
    }

    // 保存首页-最近热门的TEXTURE2D
    public class DesignHot : Tex
    {
        public TbDesignWorkInfo Info;
    }

    // 保存厂商信息
    public class SupplierList : Tex
    {
        public TbSupplierInfoLite Info;
    }

    // 保存作品列表
    public class DesignWorks : Tex
    {
        public Texture2D headtexture;
        public TbDesignWorkInfo Info;
    }
    
    // 保存作品详细
    public class NewDesignWorksDetail : Tex
    {
        public TbDesignWorkInfo_NewDetail Info;
        /// <summary>
        /// Nested lists allow a group of thumbnails per item, while maxtextures holds one flat list
        /// of large images.
        /// </summary>
        public List<List<Tex>> mintextures = new List<List<Tex>>();
        public List<Tex> maxtextures = new List<Tex>();
    }

    //保存设计师旧数据信息
    public class DesignerDetail : Tex
    {
        public TbDesignerInfoLite Info;
    }
    //保存设计师新数据信息
    public class DesignerDetail_NewA : Tex
    {
        public TbDesignerDetail_NewA Info;
        public List<Tex> WorksTextures = new List<Tex>();
    }

    //保存产品详细的信息
    public class GoodDetaill : Tex
    {
        public TbProductInfoDetail_NewA Info;
        public List<Tex> mintextures = new List<Tex>();
    }

    // 保存厂商详细的信息
    public class SupplierDetails : Tex
    {
        public TbSupplierInfoDetail Info;
    }

    // 保存查询类型列表
    public class QueryList
    {
        public List<TbQueryInfoLite> design_type = new List<TbQueryInfoLite>();
        public List<TbQueryInfoLite> house_type = new List<TbQueryInfoLite>();
        public List<TbQueryInfoLite> space_type = new List<TbQueryInfoLite>();
        public List<TbQueryInfoLite> area_type = new List<TbQueryInfoLite>();
        public List<TbQueryInfoLite> price_type = new List<TbQueryInfoLite>();
    }


}
