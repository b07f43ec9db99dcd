/*
 * Exercises the design-work side of TbServerBridge against the local host's fixed data: listing
 * and filtering works, filter lookup lists, a user's own works and deletes, and work detail. It
 * also covers publishing and editing, designers, articles, and fetching and saving 3D scene data.
 * Each Kit.Call waits for the named event and returns its arguments; index 3 is mostly the
 * payload, and some events add an echoed option, caller object or URL at later indices. Tests that
 * need a user log in with Kit.LogIn, some with a named account so that user's works are seen.
 */
using System;
using System.IO;
using Oblavel;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Tests.Bridge
{
    // B20-B28: design works (browse, filters, my works, detail, publish), designers, articles, 3D scene data down and up.
    public class WorksTests
    {
        /// <summary>
        /// Casts a payload to TbDesignWorkInfoLite[] and keeps only the names, so lists can be
        /// compared in order.
        /// </summary>
        static string[] Names(object works)
        {
            return Array.ConvertAll((TbDesignWorkInfoLite[])works, w => w.Name);
        }

        [Fact]
        public void B20_BrowseAndSearchDesignWorks()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.Start(host);
                // Community 1 ordered by Hot gives exactly these two works in this order.
                Assert.Equal(new[] { "Oak & Co showroom", "Warm oak living" }, Names(Kit.Call(host, "_onGetDesignWorksReturn",
                    () => bridge.Tb_GetDesignWorks(communityId: "1", orderOpt: DesignWorkIsOrderOption.Hot))[3]));
                // Keyword r with ShowMyWorkOption.Both matches three works.
                Assert.Equal(new[] { "Warm oak living", "Nordic bedroom", "Study draft" }, Names(Kit.Call(host, "_onGetDesignWorksReturn",
                    () => bridge.Tb_GetDesignWorks(keywordSearch: "r", option: ShowMyWorkOption.Both))[3]));
                // WantNext(true) asks for the following page, which here holds one work.
                Assert.Equal(new[] { "Oak & Co showroom" }, Names(Kit.Call(host, "_onGetDesignWorksReturn", () => bridge.Tb_GetDesignWorks_WantNext(true))[3]));
                Assert.Equal(3, ((TbDesignWorkInfo[])Kit.Call(host, "_onGetDesignWorksWeeklyReturn", bridge.Tb_GetDesignWeeklyNew)[3]).Length);
                Assert.Equal("Oak & Co showroom", Names(Kit.Call(host, "_onGetDesignWorksHotReturn", bridge.Tb_GetDesignHot)[3])[0]);
                Kit.LogIn(host);
                // After login the search list is read through TbServerBridge.Singleton; its third
                // entry is the room_type catalog.
                TbSearchInfo[] search = (TbSearchInfo[])Kit.Call(host, "_onSearchWorkReturn", TbServerBridge.Singleton.Tb_SearchWork)[3];
                Assert.Equal("room_type", search[2].Catalog);
            }
        }

        [Fact]
        public void B21_WorkFilterLookupLists()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.Start(host);
                // Each lookup list arrives as its own typed array at index 3; each assert picks
                // one known entry by position or checks the length.
                Assert.Equal("Nordic", ((TbDesignStyleInfoLite[])Kit.Call(host, "_onGetDesignStyleListReturn", bridge.Tb_GetDesignTypeList)[3])[1].Name);
                Assert.Equal(3, ((TbRoomStyleInfoLite[])Kit.Call(host, "_onGetRoomStyleListReturn", bridge.Tb_GetRoomTypeList)[3]).Length);
                Assert.Equal("Render", ((TbRoomImageTypeLite[])Kit.Call(host, "_onGetRoomImageTypeListReturn", bridge.Tb_GetRoomImageTypesList)[3])[1].Name);
                Assert.Equal("under 60 m2", ((TbAreaStyleInfoLite[])Kit.Call(host, "_onGetAreaListReturn", bridge.Tb_GetDesignWorkAreaList)[3])[0].Name);
                Assert.Equal("over 100k", ((TbPriceInfoLite[])Kit.Call(host, "_onGetPriceListReturn", bridge.Tb_GetDesignWorkPriceList)[3])[2].Name);
                Assert.Equal("design_type", ((TbQueryInfoLite[])Kit.Call(host, "_onGetQueryListReturn", bridge.Tb_GetDesignWorkQueryList)[3])[0].Catalog);
            }
        }

        [Fact]
        public void B22_MyWorks()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.LogIn(host, "13800000003", "333333");
                // For this event index 3 echoes the option passed and index 5 holds the works, so
                // the draft filter returns only the draft.
                object[] drafts = Kit.Call(host, "_onGetMyDesignWorks", () => bridge.Tb_GetMyDesignWorks(ShowMyWorkOption.DraftOnly));
                Assert.Equal(new object[] { ShowMyWorkOption.DraftOnly, new[] { "Study draft" } }, new[] { drafts[3], Names(drafts[5]) });
                Assert.Equal(new[] { "Study draft", "Oak & Co showroom" }, Names(Kit.Call(host, "_onGetMyDesignWorks", () => bridge.Tb_GetMyDesignWorks(ShowMyWorkOption.Both))[5]));
                // Asking for a next page of my works with nothing left raises the no-more-page
                // event with true as its first argument.
                Assert.Equal(true, Kit.Call(host, "_on_ThereIsNoMorePage", () => bridge.Tb_GetMyDesignWorks_WantNext(true, ShowMyWorkOption.Both))[0]);
                // Delete results are compared as ints: 2 for work 31, 1 for work 33.
                Assert.Equal(2, (int)(DeleteDesignWorkResult)Kit.Call(host, "_OnDeleteMyDesignWork", () => bridge.Tb_DeleteMyDesignWork("31"))[3]);
                Assert.Equal(1, (int)(DeleteDesignWorkResult)Kit.Call(host, "_OnDeleteMyDesignWork", () => bridge.Tb_DeleteMyDesignWork("33"))[3]);
                JSONNode names = JSONNode.Parse((string)Kit.Call(host, "_onGetMyWorkNames", () => bridge.Tb_GetMyWorkNames(ShowMyWorkOption.Both))[3]);
                // After the two delete calls the names JSON holds a single entry, with id 34.
                Assert.Equal(new[] { 1, 34 }, new[] { names.Count, names[0]["id"].AsInt });
            }
        }

        [Fact]
        public void B23_WorkDetailRoomsAndGoods()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.LogIn(host);
                TbRoomSpaceLite[] rooms = (TbRoomSpaceLite[])Kit.Call(host, "_onGetWorkSpace", () => bridge.Tb_GetWorkSpace("31"))[3];
                Assert.Equal(new[] { "Living room", "Dining room" }, Array.ConvertAll(rooms, r => r.P_SpaceName));
                // A fresh object passed as caller comes back unchanged at index 4, so a listener
                // can match a reply to its request.
                object caller = new object();
                object[] goodsTo = Kit.Call(host, "_onGetWorkGoodsTo", () => bridge.Tb_GetWorkGoodTo("1", "101", caller));
                Assert.Equal(new object[] { new[] { "102", "103" }, caller }, new[] { Array.ConvertAll((TbProductInfoBase[])goodsTo[3], g => g.Good_ID), goodsTo[4] });
                TbDesignWorkInfoDetail detail = (TbDesignWorkInfoDetail)Kit.Call(host, "_onGetDesignWorksDetailReturn", () => bridge.Tb_GetDesignWorkDetail("32"))[3];
                // Work 32 belongs to community 2 and is published, and for this user it is not
                // editable.
                Assert.Equal(new object[] { "Nordic bedroom", "2", true, false }, new object[] { detail.Name, detail.CommunityId, detail.IsPublishedWork, detail.IsEditable });
                TbDesignWorkInfo_NewDetail newDetail = (TbDesignWorkInfo_NewDetail)Kit.Call(host, "_onGetNewDesignWorksDetailReturn", () => bridge.Tb_GetNewDesignWorkDetail("31"))[3];
                Assert.Equal(new[] { "101", "104" }, Array.ConvertAll(newDetail.RoomSpaces[0].Goods_List, g => g.Good_ID));
                TbProductInfoBase[] goods = (TbProductInfoBase[])Kit.Call(host, "_onGetGoodsListReturn", () => bridge.Tb_GetDesignAssociatedGoodsList("31"))[3];
                // Prices arrive as strings with two decimals, in the server's order.
                Assert.Equal(new[] { "2999.00", "899.00", "1999.00" }, Array.ConvertAll(goods, g => g.Good_Price));
            }
        }

        [Fact]
        public void B24_PublishAndUpdateAWork()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.LogIn(host, "13800000003", "333333");
                // Publishing work 31 is refused for this account and reported as false at index 3.
                Assert.Equal(false, Kit.Call(host, "_onMakeDesignWorkPublic", () => bridge.Tb_MakeDesignWorkPublic("31"))[3]);
                string thumb = Path.Combine(Application.persistentDataPath, "study_cover.jpg");
                // A four-byte file in persistentDataPath serves as the thumbnail; its path goes
                // both into the info and into the upload list.
                File.WriteAllBytes(thumb, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
                TbUpdateWorkInfo_FullInfo info = new TbUpdateWorkInfo_FullInfo("33", "Study, finished", "3", "1", "2", "1", thumb, "Desk by the window.",
                    new[] { new TbUpdateWorkInfo_RoomInfo("12", "Study", "Quiet corner", "") });
                Assert.Equal(true, Kit.Call(host, "_onUpdateDesignWorkInfo", () => bridge.Tb_Update_DesignWork_Info(info, new[] { thumb }))[3]);
                TbDesignWorkInfoDetail draft = (TbDesignWorkInfoDetail)Kit.Call(host, "_onGetDesignWorksDetailReturn", () => bridge.Tb_GetDesignWorkDetail("33"))[3];
                Assert.Equal(new object[] { "Study, finished", "1", false }, new object[] { draft.Name, draft.DesignType, draft.IsPublishedWork });
                // The thumbnail was uploaded: the detail points to it under /files/, and fetching
                // that URL returns the same four bytes.
                Assert.EndsWith("/files/study_cover.jpg", draft.ThumbUrl);
                Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }, new System.Net.Http.HttpClient().GetByteArrayAsync(draft.ThumbUrl).Result);
                // The room given in the update is now the work's first space.
                Assert.Equal("Study", ((TbRoomSpaceLite[])Kit.Call(host, "_onGetWorkSpace", () => bridge.Tb_GetWorkSpace("33"))[3])[0].P_SpaceName);

                // After the update, work 33 can be published, and its detail then reports it as
                // published.
                Assert.Equal(true, Kit.Call(host, "_onMakeDesignWorkPublic", () => bridge.Tb_MakeDesignWorkPublic("33"))[3]);
                Assert.True(((TbDesignWorkInfoDetail)Kit.Call(host, "_onGetDesignWorksDetailReturn", () => bridge.Tb_GetDesignWorkDetail("33"))[3]).IsPublishedWork);
            }
        }

        [Fact]
        public void B25_DesignersAndShareLinks()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.LogIn(host);
                TbDesignerInfoLite designer = (TbDesignerInfoLite)Kit.Call(host, "_onGetDesignerDetail", () => bridge.Tb_DesignerDetail("2"))[3];
                Assert.Equal(new[] { "Chen Jing", "340" }, new[] { designer.Name, designer.ClickCount });
                // Designer 1 has no detail, so the error type comes back at index 1 instead.
                Assert.Equal(TbAbsoluteData.ErrType.ParamsIncorrect, Kit.Call(host, "_onGetDesignerDetail", () => bridge.Tb_DesignerDetail("1"))[1]);
                TbDesignerDetail_NewA full = (TbDesignerDetail_NewA)Kit.Call(host, "_onGetDesignerDetail_NewA", () => bridge.Tb_DesignerDetail_NewA("3"))[3];
                Assert.Equal(new object[] { "Hangzhou", new[] { "Oak & Co showroom" } }, new object[] { full.P_RegionName, Names(full.P_DesignWorkList) });
                TbDesignWorkInfoSimple[] works = (TbDesignWorkInfoSimple[])Kit.Call(host, "_onGetDesignerAssociatedWorks", () => bridge.Tb_GetDesignerAssociatedWorks("2"))[3];
                Assert.Equal(new[] { "31", "32" }, Array.ConvertAll(works, w => w.DesignWorkId));
                // Share links are built from the host address, a page name and an id query.
                Assert.Equal("http://" + host.Address + "/designer.php?user_id=2", bridge.Tb_GetShareLink_For_Designer("2"));
                Assert.Equal("http://" + host.Address + "/work_show.php?work_id=31", bridge.Tb_GetShareLink_For_DesigneWork("31"));
            }
        }

        [Fact]
        public void B26_Articles()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.LogIn(host);
                TbArticleInfoLite[] cats = (TbArticleInfoLite[])Kit.Call(host, "_onGetArticleCategoryList", bridge.Tb_GetArticleCategoryList)[3];
                Assert.Equal(new[] { "Help", "News" }, Array.ConvertAll(cats, c => c.Category_Name));
                // Category 1 lists two articles by title; article 3 is then fetched for its full
                // content.
                TbArticleInfo[] help = (TbArticleInfo[])Kit.Call(host, "_onGetArticle", () => bridge.Tb_GetArticle("1"))[3];
                Assert.Equal(new[] { "Placing furniture", "Saving a design" }, Array.ConvertAll(help, a => a.Title));
                TbArticleInfoDetail news = (TbArticleInfoDetail)Kit.Call(host, "_onGetArticleDetail", () => bridge.Tb_GetArticleDetail("3"))[3];
                Assert.Equal("Oak & Co adds two sofas.", news.Content);
            }
        }

        [Fact]
        public void B27_Download3DSceneData()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.Start(host);
                object caller = new object();
                // Index 3 is the scene JSON text, 4 the caller and 5 a LUT URL; this call also
                // fills UtilParam.data.
                object[] work = Kit.Call(host, "_onGet_DesignWork_3DScene_Data_Json", () => bridge.Tb_Get_DesignWork_3DScene_Data("31", caller));
                Assert.Equal(new object[] { "501", 3, caller }, new[] { JSONNode.Parse((string)work[3])["empty_scene"]["AB_id"].Value, JSONNode.Parse((string)work[3])["included_prod"].Count, work[4] });
                Assert.NotNull(TSingleton<UtilParam>.Me.data);
                Assert.Equal("http://" + host.Address + "/files/lut_warm.png", (string)work[5]);

                object[] house = Kit.Call(host, "_onGet_AB_Detail_HouseEmptyScene", () => bridge.Tb_Get_AB_Detail_HouseEmptyScene("501", caller));
                TbAssetBundle_Data_Obj scene = (TbAssetBundle_Data_Obj)house[3];
                // For house detail, index 3 is the bundle object, 4 a JSON node carrying posY and
                // 5 the caller.
                Assert.Equal(new object[] { "house_501", AssetType.SceneObj, 3, "0", caller },
                    new[] { scene.P_AB_Name, scene.P_Obj_Type, scene.P_Depend_Objs.Length, ((JSONNode)house[4])["posY"].Value, house[5] });
                Assert.EndsWith("/files/house_501.unity3d", scene.P_File_URL);
                // For house 502, index 6 holds a LUT URL that must be reachable on the host.
                string lut = (string)Kit.Call(host, "_onGet_AB_Detail_HouseEmptyScene", () => bridge.Tb_Get_AB_Detail_HouseEmptyScene("502", caller))[6];
                Assert.True(HttpHelper.IsWebResourceAvailable(lut), lut);

                TbAssetBundle_Data_Obj sofa = (TbAssetBundle_Data_Obj)Kit.Call(host, "_onGet_AB_Detail_Goods", () => bridge.Tb_Get_AB_Detail_Goods("101", caller))[3];
                // Goods 101 gives a GameObj bundle with dependencies; material or texture 1003
                // gives a Texture2DObj.
                Assert.Equal(new object[] { "sofa_oak_2", AssetType.GameObj, true }, new object[] { sofa.P_AB_Name, sofa.P_Obj_Type, sofa.Pb_HasDependancy });
                TbAssetBundle_Data_Obj paper = (TbAssetBundle_Data_Obj)Kit.Call(host, "_onGet_AB_Detail_MaterialOrTexture", () => bridge.Tb_Get_AB_Detail_MaterialOrTexture("1003", caller))[3];
                Assert.Equal(new object[] { "tex_blue_stripe", AssetType.Texture2DObj }, new object[] { paper.P_AB_Name, paper.P_Obj_Type });
            }
        }

        [Fact]
        public void B28_UploadSavedSceneData()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.LogIn(host, "13800000002", "222222");
                // The downloaded scene JSON of work 32 is reused as the body to save.
                string saved = (string)Kit.Call(host, "_onGet_DesignWork_3DScene_Data_Json", () => bridge.Tb_Get_DesignWork_3DScene_Data("32"))[3];
                // SaveNew makes a new work and returns id 35; asNew[3..] takes the result and the
                // id together.
                object[] asNew = Kit.Call(host, "_OnUpload3DSavedData", () => bridge.Tb_Upload3DSavedData(TbUtils.Make_UpdateWorkJson_Conv(TbSaveOption.SaveNew, saved, "32")));
                Assert.Equal(new object[] { Upload3DDataResult.Succeed, "35" }, asNew[3..]);
                // OverrideCurrent with a renamed scene keeps id 32.
                JSONClass over = TbUtils.Make_UpdateWorkJson_Conv(TbSaveOption.OverrideCurrent, saved.Replace("\"Nordic bedroom\"", "\"Nordic bedroom II\""), "32");
                Assert.Equal(new object[] { Upload3DDataResult.Succeed, "32" }, Kit.Call(host, "_OnUpload3DSavedData", () => bridge.Tb_Upload3DSavedData(over))[3..]);
                JSONNode names = JSONNode.Parse((string)Kit.Call(host, "_onGetMyWorkNames", () => bridge.Tb_GetMyWorkNames(ShowMyWorkOption.Both))[3]);
                // The second and third names differ only by the suffix, showing one save overwrote
                // the name and the other kept the old one.
                Assert.Equal(new[] { "Nordic bedroom II", "Nordic bedroom" }, new[] { names[1]["name"].Value, names[2]["name"].Value });
                // A scene whose house bundle id does not exist is refused with NotExist_HouseAB.
                JSONClass noHouse = (JSONClass)JSONNode.Parse("{\"empty_scene\":{\"AB_id\":\"999\"},\"included_prod\":[]}");
                Assert.Equal(Upload3DDataResult.NotExist_HouseAB, Kit.Call(host, "_OnUpload3DSavedData", () => bridge.Tb_Upload3DSavedData(noHouse))[3]);
            }
        }
    }
}
