/*
 * Covers the catalogue requests of TbServerBridge against the in-process server: goods, suppliers,
 * brands, material bundles, favourites, comments, the cart and orders. Paged lists are checked
 * across pages. The first request returns page one with the total count in slot 4. Each
 * WantNext(true) gets the following page, and WantNext(false) returns to the first. Past the last
 * page the bridge raises _on_ThereIsNoMorePage instead of the list event. Some requests report
 * through callbacks instead of events; those tests poll with host.Until.
 */
using System;
using System.Collections.Generic;
using Oblavel;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Tests.Bridge
{
    // B11-B19: goods, suppliers, wall/floor materials, favourites, comments, cart and orders.
    public class CatalogueTests
    {
        /// <summary>
        /// Casts a goods event argument to TbProductInfoBase[] and keeps each Good_ID in order, so
        /// whole pages can be compared as id lists.
        /// </summary>
        static string[] Ids(object goods)
        {
            return Array.ConvertAll((TbProductInfoBase[])goods, g => g.Good_ID);
        }

        [Fact]
        public void B11_GoodsListsPagesAndCategories()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.Start(host);
                Assert.Equal(3, JSONNode.Parse((string)Kit.Call(host, "_onGetGoodCategories", bridge.Tb_GetGoodsCategories)[3]).Count);
                JSONNode bedroom = JSONNode.Parse((string)Kit.Call(host, "_onGetSpaceToGdCat", () => bridge.Tb_GetSpaceToGdCat("15"))[3]);
                Assert.Equal(new object[] { 1, "Bedroom" }, new object[] { bedroom.Count, bedroom[0]["name"].Value });

                // The first page holds three goods while slot 4 reports five in total, so the next
                // page holds the remaining two.
                object[] first = Kit.Call(host, "_onGetGoodListFromSupplier", () => bridge.Tb_GetGoodsListFromSupplier("1"));
                Assert.Equal(new[] { "101", "102", "103" }, Ids(first[3]));
                Assert.Equal(5, first[4]);
                Assert.Equal(new[] { "104", "105" }, Ids(Kit.Call(host, "_onGetGoodListFromSupplier", () => bridge.Tb_GetGoodsListFromSupplier_WantNext(true))[3]));
                // A third page does not exist, so the no-more-page event fires with true and the
                // constant naming this list.
                Assert.Equal(new object[] { true, TbServerBridge.ConstVal_GetGoodsListFromSupplier },
                    Kit.Call(host, "_on_ThereIsNoMorePage", () => bridge.Tb_GetGoodsListFromSupplier_WantNext(true)));
                Assert.Equal(new[] { "101", "102", "103" }, Ids(Kit.Call(host, "_onGetGoodListFromSupplier", () => bridge.Tb_GetGoodsListFromSupplier_WantNext(false))[3]));
                // Passing "32" as the third argument gives a separate list, goods 106 and 107.
                Assert.Equal(new[] { "106", "107" }, Ids(Kit.Call(host, "_onGetGoodListFromSupplier", () => bridge.Tb_GetGoodsListFromSupplier(null, null, "32"))[3]));
            }
        }

        [Fact]
        public void B12_GoodsDetailAndVariants()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.Start(host);
                TbProductInfoDetail_NewA fromCallback = null;
                // Goods detail reports both through the event and through the callback, and both
                // receive the same object.
                TbProductInfoDetail_NewA detail = (TbProductInfoDetail_NewA)Kit.Call(host, "_onGetGoodDetaill", () => bridge.Tb_GetGoodsDetail("101", d => fromCallback = d))[3];
                Assert.Same(detail, fromCallback);
                Assert.Equal(new object[] { "Oak & Co", "Sofas", 2, 1 }, new object[] { detail.P_Supplier_Name, detail.P_Cat_Name, detail.Good_Colors.Length, detail.P_Goods_Photo_Album.Length });

                // newGoods starts as "?" so the wait can tell "not answered yet" from a null
                // answer.
                string group = null, material = null, newGoods = "?";
                bridge.Find_group_goods("101", s => group = s);
                bridge.GetMaterialData("2", s => material = s);
                bridge.Get_New_Goods(null, "101", "2", "2600x900x850", "1", (s, rep) => newGoods = s);
                // These three calls answer only through their callbacks, so the test waits until
                // all three have set their variables.
                Assert.True(host.Until(() => group != null && material != null && newGoods != "?"));
                Assert.Equal(2, JSONNode.Parse(group)["result"]["size"].Count);
                Assert.EndsWith("/files/material_2.png", JSONNode.Parse(material)["texture"].Value);
                Assert.Equal(new[] { "102", "Walnut", "Cotton" }, new[] { JSONNode.Parse(newGoods)["goods_id"].Value, JSONNode.Parse(newGoods)["good_color"].Value, JSONNode.Parse(newGoods)["material"].Value });
                // An unknown good with empty options makes the callback receive null.
                bridge.Get_New_Goods(null, "999", "0", "", "0", (s, rep) => newGoods = s);
                Assert.True(host.Until(() => newGoods == null));

                TbGoodColorInfo[] colors = (TbGoodColorInfo[])Kit.Call(host, "_onGetGoodColor", () => bridge.Tb_GetGoodsColor("106"))[3];
                Assert.Equal(new[] { "Natural", "Grey" }, Array.ConvertAll(colors, c => c.Color_Name));
                // The materials are fetched by good and a second id, and return three names in
                // server order.
                TbGoodMaterialInfo[] materials = (TbGoodMaterialInfo[])Kit.Call(host, "_onGetGoodMaterial", () => bridge.Tb_GetGoodsMaterial("101", "1"))[3];
                Assert.Equal(new[] { "Cotton", "Velvet", "Oak frame" }, Array.ConvertAll(materials, m => m.Material_Name));
            }
        }

        [Fact]
        public void B13_SuppliersAndBrands()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.Start(host);
                // Adding MainLogic to an inactive GameObject defers its Awake. This sets
                // MainLogic.Instance for the supplier calls without running the component's
                // start-up.
                GameObject scene = new GameObject("MainLogic");
                scene.SetActive(false);
                MainLogic.Instance = scene.AddComponent<MainLogic>();

                TbSupplierInfoLite[] suppliers = (TbSupplierInfoLite[])Kit.Call(host, "_onGetSuppliersList", bridge.Tb_GetSupplierList)[3];
                Assert.Equal(new[] { "Oak & Co", "Nordic Home" }, Array.ConvertAll(suppliers, s => s.Name));
                // The two suppliers fit on one page, so asking for the next page raises the
                // no-more-page event with true in slot 0.
                Assert.Equal(true, Kit.Call(host, "_on_ThereIsNoMorePage", () => bridge.Tb_GetSupplierList_WantNext(true))[0]);
                JSONNode cats = JSONNode.Parse((string)Kit.Call(host, "_onGetSupplierCategories", () => bridge.Tb_GetSupplierCategories("2"))[3]);
                Assert.Equal("Beds", cats[1]["s_list"][0]["name"].Value);
                // A brand list request for supplier "1" with "0" returns three goods out of four,
                // and the next page holds the fourth.
                object[] brand = Kit.Call(host, "_onGetBrandListFromSupplier", () => bridge.Tb_GetBrandListFromSupplier("1", "0"));
                Assert.Equal(new object[] { new[] { "101", "102", "105" }, 4 }, new object[] { Ids(brand[3]), brand[4] });
                Assert.Equal(new[] { "107" }, Ids(Kit.Call(host, "_onGetBrandListFromSupplier", () => bridge.Tb_GetBrandListFromSupplier_WantNext(true))[3]));
                TbSupplierInfoDetail[] detail = (TbSupplierInfoDetail[])Kit.Call(host, "_onGetSuppliersDetail", () => bridge.Tb_GetSupplierDetail("1"))[3];
                Assert.Equal("Shanghai", detail[0].Region);
            }
        }

        [Fact]
        public void B14_WallAndFloorMaterialCatalogue()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.Start(host);
                TbAbRelationNode[] relations = (TbAbRelationNode[])Kit.Call(host, "_onGetABRelation", bridge.Tb_GetABRelation)[3];
                Assert.Equal(new[] { "Wall", "Floor", "Curtain", "Fabric" }, Array.ConvertAll(relations, r => r.P_Name));
                TbAbRelationNode finishes = relations[0].P_SubNode[0];
                // The relation tree is linked both ways. The first child's parent is the top node,
                // and the second grandchild's parent is that child.
                Assert.Equal(new object[] { "Wall finishes", relations[0], "Paint,Wallpaper", finishes }, new object[] { finishes.P_Name, finishes.P_ParentNode,
                    string.Join(",", Array.ConvertAll(finishes.P_SubNode, n => n.P_Name)), finishes.P_SubNode[1].P_ParentNode });
                Assert.Equal(4, JSONNode.Parse((string)Kit.Call(host, "_onGetMattTexABCat", bridge.Tb_GetMattTexABCat)[3]).Count);
                // Relation "2" returns floor categories whose first entry has two children.
                TbAbCategoryInfoLite[] floors = (TbAbCategoryInfoLite[])Kit.Call(host, "_onGetRelationToABCategory", () => bridge.Tb_RelationToABCategory("2"))[3];
                Assert.Equal(new[] { "Oak boards", "Parquet" }, Array.ConvertAll(floors[0].P_Children, c => c.P_Name));

                // Without a category id no request is made, so no event arrives within ten frames.
                using (Catch none = new Catch("_onGetABListFromCatId"))
                {
                    bridge.Tb_GetABListFromCatId();
                    host.Frames(10);
                    Assert.Equal(0, none.Count);
                }
                // Category "0" has nine bundles; the first page starts with 1001.
                object[] page = Kit.Call(host, "_onGetABListFromCatId", () => bridge.Tb_GetABListFromCatId("0"));
                Assert.Equal(new object[] { "1001", 9 }, new object[] { ((TbMattOrTexABBasicInfo[])page[3])[0].P_AB_ID, page[4] });
                // This skips the second page; the third page holds the last three of the nine
                // bundles, three per page.
                Kit.Call(host, "_onGetABListFromCatId", () => bridge.Tb_GetABListFromCatId_WantNext(true));
                TbMattOrTexABBasicInfo[] last = (TbMattOrTexABBasicInfo[])Kit.Call(host, "_onGetABListFromCatId", () => bridge.Tb_GetABListFromCatId_WantNext(true))[3];
                Assert.Equal(new[] { "3001", "4001", "4002" }, Array.ConvertAll(last, a => a.P_AB_ID));
                // Category "2012" with "1" has no bundles, so slot 3 is null.
                Assert.Null(Kit.Call(host, "_onGetABListFromCatId", () => bridge.Tb_GetABListFromCatId("2012", "1"))[3]);
            }
        }

        [Fact]
        public void B15_FavouriteGoods()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.LogIn(host);
                // Good 101 is already a favourite and 104 is not.
                Assert.Equal(CollectStateOption.HasCollection, Kit.Call(host, "_onGetCollectState", () => bridge.Tb_GetCollectState(null, null, "101"))[3]);
                Assert.Equal(CollectStateOption.NoCollection, Kit.Call(host, "_onGetCollectState", () => bridge.Tb_GetCollectState(null, null, "104"))[3]);
                Assert.Equal(CollectOption.Success, Kit.Call(host, "_onCollectAddAndDelete", () => bridge.Tb_CollectAddAndDelete("104", true))[3]);
                // Removing 105 fails because it is not among the favourites.
                Assert.Equal(CollectOption.Failure, Kit.Call(host, "_onCollectAddAndDelete", () => bridge.Tb_CollectAddAndDelete("105", false))[3]);
                // Favourite categories come back as JSON with sub-lists under s_list.
                JSONNode cats = JSONNode.Parse((string)Kit.Call(host, "_onGetCollectCategories", bridge.Tb_GetCollectCategories)[3]);
                Assert.Equal(new[] { "Sofas", "Coffee tables" }, new[] { cats[0]["s_list"][0]["name"].Value, cats[0]["s_list"][1]["name"].Value });
                // Supplier "0" gives all favourites with the newly added 104 last and a total of
                // three; supplier "1" gives only its own goods.
                object[] all = Kit.Call(host, "_onGetCollectListFromSupplier", () => bridge.Tb_GetCollectListFromSupplier("0"));
                Assert.Equal(new object[] { new[] { "101", "106", "104" }, 3 }, new object[] { Ids(all[3]), all[4] });
                Assert.Equal(new[] { "101", "104" }, Ids(Kit.Call(host, "_onGetCollectListFromSupplier", () => bridge.Tb_GetCollectListFromSupplier("1"))[3]));
            }
        }

        [Fact]
        public void B16_FavouriteWorksAndDesigners()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.LogIn(host);
                // The add result is compared through its numeric value, 1.
                Assert.Equal(1, (int)(AddFavourResult)Kit.Call(host, "_onAddFavourDesign", () => bridge.Tb_AddFavourDesign("32"))[3]);
                Assert.Equal(true, Kit.Call(host, "_onDeleteFavourDesign", () => bridge.Tb_RemovefavourDesign("31"))[3]);
                // The second removal of the same design fails because it is already gone.
                Assert.Equal(false, Kit.Call(host, "_onDeleteFavourDesign", () => bridge.Tb_RemovefavourDesign("31"))[3]);
                TbDesignWorkInfoLite[] works = (TbDesignWorkInfoLite[])Kit.Call(host, "_onGetFavourDesignWorksReturn", bridge.Tb_GetFavoriteDesignWorks)[3];
                Assert.Equal(new[] { "Nordic bedroom" }, Array.ConvertAll(works, w => w.Name));
                Assert.Equal(1, (int)(AddFavourResult)Kit.Call(host, "_onAddFavourDesigner", () => bridge.Tb_AddFavourDesigner("3"))[3]);
                Assert.Equal(true, Kit.Call(host, "_onDeleteFavourDesigner", () => bridge.Tb_DeletefavourDesigner("2"))[3]);
                TbUserInfoLite[] designers = (TbUserInfoLite[])Kit.Call(host, "_onGetFavourDesignersReturn", bridge.Tb_GetFavoriteDesigners)[3];
                // After adding designer 3 and removing 2, only 3 remains.
                Assert.Equal(new[] { "3" }, Array.ConvertAll(designers, d => d.Designer_ID));
            }
        }

        [Fact]
        public void B17_ProductComments()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.LogIn(host);
                // Good 101 starts with two comments, reported as the total in slot 4.
                Assert.Equal(2, Kit.Call(host, "_onGetCommentListFromSupplier", () => bridge.Tb_GetCommentListFromSupplier("101"))[4]);
                Assert.Equal("3", Kit.Call(host, "_onAddGoodsComment", () => bridge.Tb_AddGoodsComment("101", "Third"))[3]);
                // Each added comment gets the next id, 3 and then 4.
                Assert.Equal("4", Kit.Call(host, "_onAddGoodsComment", () => bridge.Tb_AddGoodsComment("101", "Fourth"))[3]);
                object[] newest = Kit.Call(host, "_onGetCommentListFromSupplier", () => bridge.Tb_GetCommentListFromSupplier("101"));
                TbProductInfoComment[] page = (TbProductInfoComment[])newest[3];
                // Newest comments come first. The total is now four and the first page holds
                // three, the first one by the logged-in user.
                Assert.Equal(new object[] { 4, "Li Ming", 3 }, new object[] { newest[4], page[0].CommentUserName, page.Length });
                // The next page holds the one remaining, oldest comment.
                TbProductInfoComment[] older = (TbProductInfoComment[])Kit.Call(host, "_onGetCommentListFromSupplier", () => bridge.Tb_GetCommentListFromSupplier_WantNext(true))[3];
                Assert.Equal(new[] { "Comfortable and solid." }, Array.ConvertAll(older, c => c.CommentContent));
            }
        }

        [Fact]
        public void B18_ShoppingCart()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.LogIn(host);
                // Two goods are posted: 101 and 999. Only one is accepted, so the count in slot 4
                // is 1.
                JSONClass list = (JSONClass)JSONNode.Parse("{\"goods_list\":[{\"goods_id\":\"101\",\"goods_number\":\"2\",\"designer_id\":\"2\"},{\"goods_id\":\"999\",\"goods_number\":\"1\",\"designer_id\":\"\"}]}");
                Assert.Equal(new object[] { AddCartOption.AddSuccess, 1 }, Kit.Call(host, "_OnAddCartPostData", () => bridge.AddCartPost(list))[3..]);
                // Adding 105 and 106 to the cart succeeds and echoes both ids.
                Assert.Equal(new object[] { AddResult.Succeed, new[] { "105", "106" } }, Kit.Call(host, "_onAddToCart", () => bridge.Tb_AddToCart("105", "106"))[3..]);
            }
        }

        [Fact]
        public void B19_Orders()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.LogIn(host);
                // With false as the first argument, the result is false and 998 is listed in slot
                // 4; with true the same goods succeed.
                Assert.Equal(new object[] { false, new[] { "998" } }, Kit.Call(host, "_onAddToOrder", () => bridge.Tb_AddToOrder(false, "101", "998"))[3..]);
                Assert.Equal(true, Kit.Call(host, "_onAddToOrder", () => bridge.Tb_AddToOrder(true, "101", "998"))[3]);
                TbProductInfoLite[] pending = (TbProductInfoLite[])Kit.Call(host, "_onGetUserOrderList", () => bridge.Tb_GetUserOrderList(OrderStatus.PendingPayment))[3];
                Assert.Equal(new[] { "101" }, Array.ConvertAll(pending, p => p.Good_ID));
                // The good's colour is compared as a Unity Color, so each channel is the byte
                // value divided by 255.
                Assert.Equal((Color)new Color32(0xC8, 0xA1, 0x65, 255), pending[0].Good_Color);
                Assert.Equal(2, (int)(ConfirmOrderResult)Kit.Call(host, "_onConfirmOrderCompleted", () => bridge.Tb_ConfirmOrder("SO1002", TbAbsoluteData.PayType.AliPay, "P1", "2999.00"))[3]);
                host.Server.MarkPaid("P1");
                Assert.Equal(1, (int)(ConfirmOrderResult)Kit.Call(host, "_onConfirmOrderCompleted", () => bridge.Tb_ConfirmOrder("SO1002", TbAbsoluteData.PayType.AliPay, "P1", "2999.00"))[3]);
                Assert.Equal(2, (int)(ConfirmOrderResult)Kit.Call(host, "_onConfirmOrderCompleted", () => bridge.Tb_ConfirmOrder("SO1002", TbAbsoluteData.PayType.AliPay, "P1", "2999.00"))[3]);
                TbOrderInfo info = ((TbOrderInfo[])Kit.Call(host, "_onGetUserOrderInfo", () => bridge.Tb_GetUserOrderInfo("SO1002"))[3])[0];
                // The confirmed order reads back with status "2", the paid amount and its city.
                Assert.Equal(new[] { "2", "2999.00", "Pudong" }, new[] { info.OrderStatus, info.OrderMoneyAmount, info.City });
                TbGoodsToList[] related = (TbGoodsToList[])Kit.Call(host, "_onGetGoodsToList", () => bridge.Tb_GetGoodsToList("101"))[3];
                Assert.Equal(new[] { "Oak & Co", "Nordic Home" }, Array.ConvertAll(related, r => r.P_GoodsSuppliersName));

                // A second order while the first is on its way is not sent.
                List<string> acts = new List<string>();
                // The server logs each request line on its own thread, so the list is locked on
                // every write and read.
                host.Server.Log = line => { lock (acts) acts.Add(line); };
                using (Catch order = new Catch("_onAddToOrder"))
                {
                    bridge.Tb_AddToOrder(true, "102");
                    // The second order is sent while the first is still pending.
                    bridge.Tb_AddToOrder(true, "102");
                    Assert.True(host.Until(() => order.Count > 0));
                    // Another round trip gives any second add_order time to reach the server
                    // before the lines are counted.
                    Kit.Call(host, "_onGetUserOrderList", () => bridge.Tb_GetUserOrderList(OrderStatus.PendingPayment));
                    // Exactly one add_order request reached the server.
                    lock (acts) Assert.Single(acts, a => a.Contains(" add_order "));
                }
            }
        }
    }
}
