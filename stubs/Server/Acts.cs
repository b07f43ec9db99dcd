// Stand-in for the app's HTTP server (not rebuilt): the act table, act -> handler reading/writing the JSON data.
// Result codes inside "result" follow the client's enums: 1 = success/yes (Succeed, AddSuccess, HasCollection ...),
// 0 = no; RegisterState 2 = wrong SMS code, 3 = already registered; CollectOption 2 = failure; CollectStateOption
// 2 = not collected, 3 = no id; IdCardAuthResult 2 = error, 4 = already verified; Upload3DDataResult 2/3 = unknown
// house/product, 5 = no JSON. Error codes: 2004 = no such act / no more pages, 2005 = bad session, 2006 = bad authCode,
// 2007 = not logged in, 2003 = unknown id, 2001 = wrong SMS code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandInServer
{
    public sealed partial class ServerStandIn
    {
        // upload_360img: each share's page and the faces it holds, in the order they came
        readonly Dictionary<string, List<string>> _panoFaces = new Dictionary<string, List<string>>();

        Dictionary<string, Func<Req, JsonNode>> ActTable()
        {
            return new Dictionary<string, Func<Req, JsonNode>>
            {
                // session and account
                ["app_login"] = AppLogin,
                ["connect_session"] = r => "1",
                ["get_captcha"] = r => "",
                ["is_register"] = r => new JsonObject { ["result"] = UserBy(r.P("mobile")) != null ? 1 : 0, ["user_type"] = S(UserBy(r.P("mobile")), "user_type") },
                ["sms_auth"] = r => 1,
                ["find_password"] = r => UserBy(r.P("mobile")) != null ? 1 : 0,
                ["register"] = Register,
                ["login"] = Login,
                ["mobile_login"] = MobileLogin,
                ["relogin"] = Relogin,
                ["logout"] = r => { Me(r); r.Session.UserId = null; return new JsonObject { ["result"] = 1 }; },
                ["idcard_auth"] = IdCardAuth,
                ["user_info"] = r => Pick(Me(r), "user_id", "user_name", "user_thumb", "region_name", "user_address", "mobile"),
                ["edit_user"] = EditUser,
                ["show_friends"] = ShowFriends,
                ["account"] = r => Pick(Me(r), "user_money", "count_money", "is_verify"),
                ["promo_code"] = r => new JsonObject { ["result"] = 1, ["promo_code"] = S(Me(r), "promo_code") },
                ["get_bank"] = r => _db["banks"],
                ["get_pay_type"] = r => Me(r)["pay_type"] ?? new JsonObject { ["type"] = "", ["name"] = "", ["bank_id"] = "", ["real_name"] = "" },
                ["pay_money"] = PayMoney,
                ["pay_log"] = r => Arr(All("pay_logs").Where(l => S(l, "user_id") == Uid(r))),
                // address book
                ["user_addresses_list"] = r => Arr(All("addresses").Where(a => S(a, "user_id") == Uid(r))),
                ["user_address_detail"] = r => MyAddress(r) ?? throw new ApiError("2003", "no such address"),
                ["add_user_address"] = r => SaveAddress(r, null),
                ["edit_user_address"] = r => SaveAddress(r, MyAddress(r)),
                ["delete_user_address"] = r => Remove("addresses", MyAddress(r)) ? 1 : 0,
                // address tree and houses
                ["get_region"] = r => Arr(All("regions").Where(g => S(g, "parent_id") == r.P("region_id")).Select(g => With(Pick(g, "region_id", "region_name"), "son", Has("regions", "parent_id", S(g, "region_id"))))),
                ["get_community"] = r => Arr(All("communities").Where(c => S(c, "region_id") == r.P("region_id")).Select(c => With(Pick(c, "community_id", "community_name"), "son", Has("blocks", "community_id", S(c, "community_id")).ToString()))),
                ["get_block"] = r => Arr(All("blocks").Where(b => S(b, "community_id") == r.P("community_id")).Select(b => With(Pick(b, "block_id", "block_name"), "son", Has("buildings", "block_id", S(b, "block_id"))))),
                ["get_building"] = r => Arr(All("buildings").Where(b => S(b, "block_id") == r.P("block_id") || (r.P("block_id") == null && S(b, "community_id") == r.P("community_id"))).Select(b => With(Pick(b, "building_id", "building_name"), "son", Has("house_numbers", "building_id", S(b, "building_id"))))),
                ["get_house_number"] = r => Arr(All("house_numbers").Where(h => S(h, "building_id") == r.P("building_id")).Select(h => Pick(h, "id", "name", "house_id"))),
                ["get_community_list"] = r => Arr(All("regions").Where(g => Has("communities", "region_id", S(g, "region_id")) == 1).Select(g => new JsonObject { ["id"] = S(g, "region_id"), ["name"] = S(g, "region_name") })),
                ["get_house_number_list"] = HouseNumberList,
                ["get_house_rand"] = r => S(All("houses").ElementAt(_houseRand++ % All("houses").Count()), "house_id"),
                ["get_house_ab"] = r => HouseAb(Need("houses", "house_id", r.P("house_id"))),
                ["house_to_work"] = r => new JsonObject { ["works_list"] = Arr(All("works").Where(w => S(w, "house_id") == r.P("house_id") && S(w, "status") == "1").Select(w => new JsonObject { ["id"] = S(w, "id"), ["name"] = S(w, "name"), ["thumb"] = S(w, "work_img"), ["type"] = Lookup("design_types_list", S(w, "design_type_id")) })) },
                // goods
                ["goods_cat"] = r => _db["goods_cats"],
                ["space_to_cat"] = r => CatTree("goods_cats", (r.P("is_collect") == "1" ? CollectedGoods(r) : All("goods")).Where(g => string.IsNullOrEmpty(r.P("space_id")) || S(g, "space") == r.P("space_id")).Select(g => S(g, "cat_id"))),
                ["collect_to_cat"] = r => CatTree("goods_cats", CollectedGoods(r).Select(g => S(g, "cat_id"))),
                ["supplier_to_cat"] = r => CatTree("goods_cats", All("goods").Where(g => S(g, "suppliers_id") == r.P("supplier_id")).Select(g => S(g, "cat_id"))),
                ["goods_list"] = GoodsList,
                ["supplier_goods_list"] = GoodsList,
                ["collect_goods_list"] = r => Page(r, CollectedGoods(r).Where(g => InCat("goods_cats", S(g, "cat_id"), r.P("cat_id"))).Select(GoodsItem), "goods_list"),
                ["goods_detail"] = GoodsDetail,
                ["goods_color"] = r => Colors(Goods(r.P("goods_id"))),
                ["new_goods_detail"] = r => Colors(Goods(r.P("goods_id"))),
                ["goods_material"] = r => Arr(Parts(Goods(r.P("goods_id"))).SelectMany(p => p).Select(m => new JsonObject { ["id"] = S(m, "material_id"), ["name"] = S(m, "material_name"), ["file"] = "material_" + S(m, "material_id") + ".png", ["img"] = S(m, "thumb") })),
                ["find_group_goods"] = FindGroupGoods,
                ["get_new_goods"] = NewGoods,
                ["get_material_detail"] = r => new JsonObject { ["shaderName"] = "Standard", ["unityVersion"] = "5.6.0", ["texture"] = "material_" + S(Need("materials", "material_id", r.P("material_id")), "material_id") + ".png", ["data"] = new JsonArray(), ["version"] = "1" },
                ["goods_to_list"] = r => Related(r, g => With(With(GoodsItem(g), "cat_name", CatName("goods_cats", S(g, "cat_id"))), "suppliers_name", S(Find("suppliers", "id", S(g, "suppliers_id")), "name"))),
                ["work_goods_to"] = r => Related(r, GoodsItem),
                ["get_goods_ab"] = r => GoodsAb(Goods(r.P("goods_id"))),
                ["suppliers_list"] = r => Page(r, All("suppliers").Select(s => Pick(s, "id", "name", "supplier_thumb", "supplier_img", "description")), "suppliers_list"),
                ["supplier_detail"] = r => Arr(new[] { Need("suppliers", "id", r.P("supplier_id")) }),
                ["goods_comment_list"] = r => Page(r, All("comments").Where(c => S(c, "goods_id") == r.P("goods_id")).OrderByDescending(c => S(c, "add_time")).Select(Comment), "comment_list"),
                ["goods_comment"] = AddComment,
                // favourites
                ["add_collected_goods"] = r => Collect(r, "goods", "goods_id", true),
                ["delete_collected_goods"] = r => Collect(r, "goods", "goods_id", false),
                ["add_collected_work"] = r => Collect(r, "work", "work_id", true),
                ["delete_collected_work"] = r => Collect(r, "work", "work_id", false),
                ["add_collected_designer"] = r => Collect(r, "designer", "designer_id", true),
                ["delete_collected_designer"] = r => Collect(r, "designer", "designer_id", false),
                ["is_collected"] = IsCollected,
                ["collected_works"] = r => Arr(CollectedIds(r, "work").Select(id => Find("works", "id", id)).Where(w => w != null).Select(w => new JsonObject { ["work_id"] = S(w, "id"), ["work_name"] = S(w, "name"), ["work_thumb"] = S(w, "work_img"), ["clik_count"] = S(w, "click_count"), ["collect_count"] = S(w, "collect_count"), ["sv_time"] = S(w, "sv_time") })),
                ["collected_designers"] = r => Arr(CollectedIds(r, "designer").Select(id => Find("users", "user_id", id)).Where(u => u != null).Select(u => new JsonObject { ["designer_id"] = S(u, "user_id"), ["user_name"] = S(u, "user_name"), ["region"] = S(u, "region_name"), ["user_thumb"] = S(u, "user_thumb") })),
                // cart and orders
                ["add_cart"] = AddCart,
                ["add_order"] = AddOrder,
                ["order_list"] = OrderList,
                ["order_info"] = r => Arr(MyOrders(r).Where(o => r.P("order_name") == null || S(o, "order_name") == r.P("order_name")).Select(OrderInfo)),
                ["Confirm_order"] = ConfirmOrder,
                // wall/floor material bundles
                // a relation's children are its categories, theirs the sub-categories (TbUtils.GetAbRelationNode reads s_list down)
                ["ab_relation"] = r => Arr(All("ab_relations").Select(a => With(Pick(a, "id", "name"), "s_list", Arr(All("ab_cats").Where(c => S(c, "relation_id") == S(a, "id")).Select(c => Pick(c, "id", "name", "s_list")))))),
                ["ab_cat"] = r => _db["ab_cats"],
                ["relation_to_cat"] = r => Arr(All("ab_cats").Where(c => S(c, "relation_id") == r.P("relation_id")).Select(c => Pick(c, "id", "name", "s_list"))),
                ["ab_list"] = AbList,
                ["get_ab_detail"] = r => MatAb(r.P("ab_id")),
                // design works
                // the older form POST of works_list (designer's works) answered a plain list
                ["works_list"] = r => r.Form["act"] != null ? Arr(Works(r)) : Page(r, Works(r), "works_list"),
                ["my_works_list"] = MyWorksList,
                ["my_work_names"] = r => Arr(MyWorks(r).Select(w => Pick(w, "id", "name"))),
                ["delete_work"] = r => Remove("works", MyWork(r)) ? 1 : 2,
                ["public_work"] = r => { var w = MyWork(r); if (w != null) { w["status"] = 1; } return w != null ? 1 : 0; },
                ["work_detail"] = WorkDetail,
                ["new_work_detail"] = NewWorkDetail,
                ["get_work_space"] = r => Arr(Work(r.P("work_id"))["rooms"].AsArray().Select(m => new JsonObject { ["space_id"] = S(m, "space_id"), ["space_name"] = S(m, "name") })),
                ["get_work_ab"] = r => With(Work(r.P("work_id"))["scene"].DeepClone().AsObject(), "camera_effect", S(Work(r.P("work_id")), "camera_effect")),
                ["up_work_json"] = UpWorkJson,
                ["update_work"] = UpdateWork,
                ["search_work"] = r => _db["lookups"]["query_list"],
                ["design_types_list"] = r => _db["lookups"]["design_types_list"],
                ["room_types_list"] = r => _db["lookups"]["room_types_list"],
                ["room_img_types_list"] = r => _db["lookups"]["room_img_types_list"],
                ["areas_list"] = r => _db["lookups"]["areas_list"],
                ["prices_list"] = r => _db["lookups"]["prices_list"],
                ["query_list"] = r => _db["lookups"]["query_list"],
                ["designer_detail"] = r => DesignerDetail(r, false),
                ["new_designer_detail"] = r => DesignerDetail(r, true),
                ["upload_360img"] = Upload360,
                // themes, 3D permissions, articles
                ["space_to_theme"] = r => Arr(All("themes").Where(t => r.P("space_id") == null || S(t, "space_id") == r.P("space_id")).Select(t => Pick(t, "id", "name", "click_count", "collect_count", "thumb"))),
                ["theme_json"] = r => Need("themes", "id", r.P("theme_id"))["data"],
                ["_3d_priv"] = r => All("privs").FirstOrDefault(p => S(p, "name") == r.P("name") || S(p, "id") == r.P("id")) ?? throw new ApiError("2003", "no such 3D privilege"),
                ["article_cats_list"] = r => _db["article_cats"],
                ["articles_list"] = r => Arr(All("articles").Where(a => S(a, "cat_id") == r.P("cat_id"))),
                ["article_detail"] = r => Need("articles", "article_id", r.P("article_id")),
            };
        }

        // ---- session and account ----

        JsonNode AppLogin(Req r)
        {
            var s = new Session { Id = Hex(13), AuthKey = Hex(8), MsgId = (++_counter).ToString() };
            _sessions[s.Id] = s;
            return new JsonObject { ["session_id"] = s.Id, ["authKey"] = s.AuthKey, ["msgId"] = s.MsgId, ["time"] = Now, ["authCode"] = Md5(s.MsgId + s.AuthKey) };
        }

        JsonNode Register(Req r)
        {
            int state = UserBy(r.P("mobile")) != null ? 3 : r.P("msgcode") != S(_db, "sms_code") ? 2 : 1;
            if (state == 1)
            {
                _db["users"].AsArray().Add(new JsonObject
                {
                    ["user_id"] = NextId("users", "user_id"), ["mobile"] = r.P("mobile"), ["password"] = r.P("password"), ["user_name"] = r.P("mobile"),
                    ["user_thumb"] = "user_new.png", ["user_type"] = 1, ["region_id"] = "", ["region_name"] = "", ["user_address"] = "",
                    ["user_money"] = "0.00", ["count_money"] = "0.00", ["is_verify"] = 0, ["promo_code"] = "", ["friends"] = new JsonArray(),
                });
            }
            return new JsonObject { ["result"] = state, ["session_id"] = r.Session.Id };
        }

        JsonNode Login(Req r)
        {
            var u = UserBy(r.P("mobile"));
            if (u == null || S(u, "password") != r.P("password"))
            {
                return new JsonObject { ["result"] = 0, ["session_id"] = r.Session.Id, ["user_type"] = 0, ["times"] = ++r.Session.Fails, ["user_id"] = "", ["login_code"] = "" };
            }
            r.Session.UserId = S(u, "user_id");
            r.Session.Fails = 0;
            u["login_code"] = Hex(8);
            return new JsonObject { ["result"] = 1, ["session_id"] = r.Session.Id, ["user_type"] = S(u, "user_type"), ["times"] = 0, ["user_id"] = S(u, "user_id"), ["login_code"] = S(u, "login_code") };
        }

        JsonNode MobileLogin(Req r)
        {
            if (r.P("msgcode") != S(_db, "sms_code"))
            {
                throw new ApiError("2001", "verification code incorrect");
            }
            var u = UserBy(r.P("mobile"));
            if (u != null)
            {
                r.Session.UserId = S(u, "user_id");
                if (!string.IsNullOrEmpty(r.P("password")))
                {
                    u["password"] = r.P("password");
                }
            }
            return new JsonObject { ["result"] = u != null ? 1 : 0, ["session_id"] = r.Session.Id, ["user_type"] = S(u, "user_type"), ["times"] = 0 };
        }

        JsonNode Relogin(Req r)
        {
            var u = Find("users", "user_id", r.P("user_id"));
            if (u == null || string.IsNullOrEmpty(r.P("login_code")) || S(u, "login_code") != r.P("login_code"))
            {
                throw new ApiError("2006", "login code incorrect");
            }
            r.Session.UserId = S(u, "user_id");
            return new JsonObject { ["session_id"] = r.Session.Id, ["user_id"] = S(u, "user_id"), ["login_code"] = S(u, "login_code"), ["authKey"] = r.Session.AuthKey };
        }

        JsonNode IdCardAuth(Req r)
        {
            var u = Find("users", "user_id", r.Session.UserId);
            if (S(u, "is_verify") == "1")
            {
                return 4;
            }
            if ((r.P("id_card") ?? "").Length != 18 || string.IsNullOrEmpty(r.P("name")))
            {
                return 2;
            }
            if (u != null)
            {
                u["is_verify"] = 1;
            }
            return 1;
        }

        JsonNode EditUser(Req r)
        {
            var u = Me(r);
            foreach (var (param, field) in new[] { ("user_name", "user_name"), ("address", "user_address"), ("region_id", "region_id") })
            {
                if (!string.IsNullOrEmpty(r.P(param)))
                {
                    u[field] = r.P(param);
                }
            }
            u["region_name"] = S(Find("regions", "region_id", S(u, "region_id")), "region_name");
            if (!string.IsNullOrEmpty(r.P("user_thumb")))
            {
                string name = "user_" + S(u, "user_id") + "_" + (++_counter) + ".jpg";
                _uploads[name] = Convert.FromBase64String(r.P("user_thumb"));
                u["user_thumb"] = name;
            }
            return new JsonObject { ["result"] = 1, ["session_id"] = r.Session.Id };
        }

        JsonNode ShowFriends(Req r)
        {
            var friends = Me(r)["friends"].AsArray().Select(id => Find("users", "user_id", S(id))).Where(f => f != null).Select(f => (JsonNode)("h0_" + S(f, "mobile"))).ToArray();
            return new JsonObject { ["result"] = friends.Length > 0 ? 1 : 3, ["user_list"] = new JsonArray(friends) };
        }

        JsonNode PayMoney(Req r)
        {
            var u = Me(r);
            var pay = new JsonObject { ["type"] = r.P("type"), ["name"] = r.P("name"), ["bank_id"] = r.P("bank_id") ?? "", ["real_name"] = r.P("real_name") };
            u["pay_type"] = pay;
            _db["pay_logs"].AsArray().Add(With(With(pay.DeepClone().AsObject(), "user_id", Uid(r)), "money", r.P("money")));
            return 1;
        }

        // ---- addresses ----

        JsonObject MyAddress(Req r)
        {
            var a = Find("addresses", "address_id", r.P("address_id"));
            return S(a, "user_id") == Uid(r) ? a : null;
        }

        JsonNode SaveAddress(Req r, JsonObject a)
        {
            string uid = Uid(r);
            if (a == null && r.P("address_id") != null)
            {
                return new JsonObject { ["result"] = 0, ["address_id"] = r.P("address_id") };
            }
            if (a == null)
            {
                a = new JsonObject { ["address_id"] = NextId("addresses", "address_id"), ["user_id"] = uid, ["country"] = "China", ["province"] = "", ["city"] = "", ["is_default"] = Has("addresses", "user_id", uid) == 1 ? 0 : 1 };
                _db["addresses"].AsArray().Add(a);
            }
            foreach (string key in new[] { "address_name", "address", "mobile" })
            {
                if (r.P(key) != null)
                {
                    a[key] = r.P(key);
                }
            }
            var region = Find("regions", "region_id", r.P("region_id"));
            if (region != null)
            {
                a["city"] = S(region, "region_name");
                a["province"] = S(Find("regions", "region_id", S(region, "parent_id")), "region_name");
            }
            if (r.P("is_default") == "1")
            {
                foreach (var other in All("addresses").Where(o => S(o, "user_id") == uid))
                {
                    other["is_default"] = 0;
                }
                a["is_default"] = 1;
            }
            return new JsonObject { ["result"] = 1, ["address_id"] = S(a, "address_id") };
        }

        JsonNode HouseNumberList(Req r)
        {
            var rows = new JsonArray();
            foreach (var n in All("house_numbers"))
            {
                var building = Find("buildings", "building_id", S(n, "building_id"));
                var community = Find("communities", "community_id", S(building, "community_id"));
                var house = Find("houses", "house_id", S(n, "house_id"));
                if ((r.P("region_id") ?? S(community, "region_id")) == S(community, "region_id")
                    && (r.P("community_id") ?? S(community, "community_id")) == S(community, "community_id")
                    && (r.P("house_type_id") ?? S(house, "house_type_id")) == S(house, "house_type_id"))
                {
                    rows.Add(new JsonObject
                    {
                        ["id"] = S(n, "id"), ["house_name"] = S(n, "name"), ["house_id"] = S(n, "house_id"), ["community_name"] = S(community, "community_name"),
                        ["region_name"] = S(Find("regions", "region_id", S(community, "region_id")), "region_name"), ["house_img"] = S(house, "house_img"),
                        ["house_type_name"] = S(house, "house_type_name"), ["house_area"] = S(house, "house_area"),
                    });
                }
            }
            return rows;
        }

        // ---- goods ----

        JsonObject Goods(string id)
        {
            return Need("goods", "goods_id", id);
        }

        JsonObject GoodsItem(JsonObject g)
        {
            var o = Pick(g, "goods_id", "goods_name", "shop_price", "goods_size");
            o["goods_thumb"] = "goods_" + S(g, "goods_id") + ".png";
            o["group_count"] = string.IsNullOrEmpty(S(g, "group")) ? 1 : All("goods").Count(x => S(x, "group") == S(g, "group"));
            return o;
        }

        JsonNode GoodsList(Req r)
        {
            string cat = r.P("cat_id"), supplier = r.P("suppliers_id") ?? r.P("supplier_id"), work = r.P("work_id");
            var inWork = string.IsNullOrEmpty(work) ? null : Work(work)["scene"]["included_prod"].AsArray().Select(p => S(p, "AB_id")).ToList();
            var goods = All("goods").Where(g => InCat("goods_cats", S(g, "cat_id"), cat)
                && (string.IsNullOrEmpty(supplier) || S(g, "suppliers_id") == supplier)
                && (inWork == null || inWork.Contains(S(g, "goods_id"))));
            if (inWork != null && r.P("only_3d") == null)
            {
                // the older call for a work's goods (no catalogue filters) answered a plain list priced as goods_price
                return Arr(goods.Select(g => With(GoodsItem(g), "goods_price", S(g, "shop_price"))));
            }
            return Page(r, goods.Select(GoodsItem), "goods_list");
        }

        JsonNode GoodsDetail(Req r)
        {
            var g = Goods(r.P("goods_id"));
            var sup = Find("suppliers", "id", S(g, "suppliers_id"));
            var o = With(GoodsItem(g), "goods_space", S(g, "goods_space"));
            foreach (string key in new[] { "goods_sn", "market_price", "part_1", "part_2" })
            {
                o[key] = S(g, key);
            }
            o["suppliers_id"] = S(sup, "id");
            o["suppliers_name"] = S(sup, "name");
            o["suppliers_thumb"] = S(sup, "supplier_thumb");
            o["suppliers_desc"] = S(sup, "description");
            o["logo"] = S(sup, "logo");
            o["region_name"] = S(sup, "region");
            o["not_sale"] = 0;
            o["goods_type"] = "3D";
            o["click_count"] = "0";
            o["goods_number"] = "20";
            o["goods_weight"] = "";
            o["keywords"] = S(g, "goods_name");
            o["goods_desc"] = S(g, "goods_name") + " by " + S(sup, "name") + ".";
            o["goods_content"] = "";
            o["cat_name"] = CatName("goods_cats", S(g, "cat_id"));
            o["good_size"] = S(g, "goods_size");
            o["good_title"] = S(g, "goods_name");
            foreach (string key in new[] { "structure", "gb_number", "paint", "environment" })
            {
                o[key] = "";
            }
            o["material"] = string.Join(", ", Parts(g).SelectMany(p => p).Select(m => S(m, "material_name")));
            o["goods_color"] = Colors(g);
            o["goods_imgs"] = new JsonArray(new JsonObject { ["img_id"] = "1", ["img_url"] = "goods_" + S(g, "goods_id") + "_1.png", ["img_desc"] = S(g, "goods_name") });
            return o;
        }

        JsonArray Colors(JsonObject g)
        {
            return Arr((g["colors"]?.AsArray() ?? new JsonArray()).Select(id => Find("colors", "id", S(id))).Where(c => c != null));
        }

        IEnumerable<IEnumerable<JsonObject>> Parts(JsonObject g)
        {
            return (g["parts"]?.AsArray() ?? new JsonArray()).Select(part => part.AsArray().Select(id => Find("materials", "material_id", S(id))).Where(m => m != null));
        }

        IEnumerable<JsonObject> Group(JsonObject g)
        {
            return string.IsNullOrEmpty(S(g, "group")) ? new[] { g } : All("goods").Where(x => S(x, "group") == S(g, "group"));
        }

        JsonNode FindGroupGoods(Req r)
        {
            var g = Goods(r.P("goods_id"));
            return new JsonObject
            {
                ["size"] = Arr(Group(g).Select(GoodsItem)),
                ["material"] = new JsonArray(Parts(g).Select(p => (JsonNode)Arr(p)).ToArray()),
                ["part"] = new JsonObject { ["part_1"] = S(g, "part_1"), ["part_2"] = S(g, "part_2") },
            };
        }

        JsonNode NewGoods(Req r)
        {
            var g = Goods(r.P("goods_id"));
            var pick = Group(g).FirstOrDefault(x => S(x, "goods_size") == r.P("size")) ?? g;
            var o = GoodsItem(pick);
            o["material"] = S(Find("materials", "material_id", r.P("material")), "material_name");
            o["good_color"] = S(Find("colors", "id", r.P("color")), "name");
            o["designer_price"] = S(pick, "shop_price");
            o["is_direct_deal"] = "0";
            o["img"] = new JsonArray((JsonNode)("goods_" + S(pick, "goods_id") + "_1.png"));
            return o;
        }

        JsonNode Related(Req r, Func<JsonObject, JsonObject> item)
        {
            var g = Goods(r.P("goods_id"));
            return Arr(All("goods").Where(x => S(x, "cat_id") == S(g, "cat_id") && x != g).Select(item));
        }

        JsonObject Comment(JsonObject c)
        {
            var u = Find("users", "user_id", S(c, "user_id"));
            return With(With(Pick(c, "comment_id", "content", "user_id", "add_time"), "user_name", S(u, "user_name")), "user_thumb", S(u, "user_thumb"));
        }

        JsonNode AddComment(Req r)
        {
            string id = NextId("comments", "comment_id");
            _db["comments"].AsArray().Add(new JsonObject { ["comment_id"] = id, ["goods_id"] = Goods(r.P("goods_id"))["goods_id"].DeepClone(), ["user_id"] = Uid(r), ["content"] = r.P("content") ?? "", ["add_time"] = Now });
            return id;
        }

        // ---- favourites ----

        IEnumerable<string> CollectedIds(Req r, string type)
        {
            string uid = Uid(r);
            return All("collects").Where(c => S(c, "user_id") == uid && S(c, "type") == type).Select(c => S(c, "id")).ToList();
        }

        IEnumerable<JsonObject> CollectedGoods(Req r)
        {
            return CollectedIds(r, "goods").Select(id => Find("goods", "goods_id", id)).Where(g => g != null).ToList();
        }

        JsonNode Collect(Req r, string type, string key, bool add)
        {
            string uid = Uid(r), id = r.P(key);
            var hit = All("collects").FirstOrDefault(c => S(c, "user_id") == uid && S(c, "type") == type && S(c, "id") == id);
            if (string.IsNullOrEmpty(id) || (!add && hit == null))
            {
                return 2;
            }
            if (add && hit == null)
            {
                _db["collects"].AsArray().Add(new JsonObject { ["user_id"] = uid, ["type"] = type, ["id"] = id });
            }
            if (!add)
            {
                Remove("collects", hit);
            }
            return 1;
        }

        JsonNode IsCollected(Req r)
        {
            foreach (var (key, type) in new[] { ("goods_id", "goods"), ("work_id", "work"), ("designer_id", "designer") })
            {
                if (!string.IsNullOrEmpty(r.P(key)))
                {
                    return CollectedIds(r, type).Contains(r.P(key)) ? 1 : 2;
                }
            }
            return 3;
        }

        // ---- cart and orders ----

        JsonNode AddCart(Req r)
        {
            string uid = Uid(r);
            var lines = r.Json?["goods_list"]?.AsArray().Select(l => (S(l, "goods_id"), int.TryParse(S(l, "goods_number"), out int n) ? n : 1, S(l, "designer_id"))).ToList()
                ?? Split(r.P("goods_id")).Select(id => (id, 1, "")).ToList();
            var added = new List<string>();
            foreach (var (id, number, designer) in lines.Where(l => Find("goods", "goods_id", l.Item1) != null))
            {
                var line = All("cart").FirstOrDefault(c => S(c, "user_id") == uid && S(c, "goods_id") == id);
                if (line == null)
                {
                    _db["cart"].AsArray().Add(new JsonObject { ["user_id"] = uid, ["goods_id"] = id, ["goods_number"] = number, ["designer_id"] = designer });
                }
                else
                {
                    line["goods_number"] = int.Parse(S(line, "goods_number")) + number;
                }
                added.Add(id);
            }
            if (r.Json?["goods_list"] != null)
            {
                return new JsonObject { ["result"] = added.Count > 0 ? 1 : 2, ["fail_goods"] = lines.Count - added.Count };
            }
            return new JsonObject { ["result"] = added.Count > 0 ? 1 : 0, ["goods_id"] = string.Join(",", added) };
        }

        JsonNode AddOrder(Req r)
        {
            string uid = Uid(r);
            var ids = Split(r.P("goods_id"));
            var failed = ids.Where(id => Find("goods", "goods_id", id) == null).ToList();
            if (failed.Count == ids.Count || (failed.Count > 0 && r.P("force") != "1"))
            {
                return new JsonObject { ["result"] = 0, ["fail_goods"] = Arr(failed.Select(f => (JsonNode)f)) };
            }
            var lines = new JsonArray();
            foreach (string id in ids.Except(failed))
            {
                var inCart = All("cart").FirstOrDefault(c => S(c, "user_id") == uid && S(c, "goods_id") == id);
                lines.Add(new JsonObject { ["goods_id"] = id, ["send_number"] = inCart != null ? int.Parse(S(inCart, "goods_number")) : 1 });
                Remove("cart", inCart);
            }
            var address = All("addresses").Where(a => S(a, "user_id") == uid).OrderByDescending(a => S(a, "is_default")).FirstOrDefault();
            string name = "SO" + (1001 + All("orders").Count());
            _db["orders"].AsArray().Add(new JsonObject
            {
                ["order_name"] = name, ["user_id"] = uid, ["order_status"] = 1, ["shipping_time"] = Now, ["order_memo"] = "",
                ["address_id"] = S(address, "address_id"), ["invoice_no"] = "", ["goods"] = lines,
            });
            return new JsonObject { ["result"] = 1, ["fail_goods"] = Arr(failed.Select(f => (JsonNode)f)), ["order_name"] = name };
        }

        IEnumerable<JsonObject> MyOrders(Req r)
        {
            string uid = Uid(r);
            return All("orders").Where(o => S(o, "user_id") == uid);
        }

        JsonObject OrderLine(JsonNode line)
        {
            var g = Goods(S(line, "goods_id"));
            var color = Find("colors", "id", S(g["colors"]?.AsArray().FirstOrDefault()));
            return new JsonObject
            {
                ["goods_id"] = S(g, "goods_id"), ["goods_name"] = S(g, "goods_name"), ["goods_thumb"] = "goods_" + S(g, "goods_id") + ".png",
                ["goods_price"] = S(g, "shop_price"), ["send_number"] = S(line, "send_number"), ["goods_color"] = S(color, "value"),
            };
        }

        JsonNode OrderList(Req r)
        {
            var rows = MyOrders(r).Where(o => r.P("order_status") == null || S(o, "order_status") == r.P("order_status"))
                .SelectMany(o => o["goods"].AsArray().Select(OrderLine).Select(l => new JsonObject
                {
                    ["good_id"] = S(l, "goods_id"), ["good_name"] = S(l, "goods_name"), ["good_thumb"] = S(l, "goods_thumb"),
                    ["good_price"] = S(l, "goods_price"), ["good_color"] = S(l, "goods_color"), ["shipping_time"] = S(o, "shipping_time"),
                }));
            return Arr(rows);
        }

        JsonObject OrderInfo(JsonObject o)
        {
            var lines = o["goods"].AsArray().Select(OrderLine).ToList();
            decimal money = lines.Sum(l => decimal.Parse(S(l, "goods_price"), CultureInfo.InvariantCulture) * int.Parse(S(l, "send_number")));
            var a = Find("addresses", "address_id", S(o, "address_id"));
            var info = Pick(o, "order_name", "shipping_time", "order_status", "order_memo", "invoice_no");
            info["order_money"] = money.ToString("0.00", CultureInfo.InvariantCulture);
            info["user_name"] = S(a, "address_name");
            foreach (string key in new[] { "mobile", "province", "city", "address" })
            {
                info[key] = S(a, key);
            }
            info["order_goodslist"] = Arr(lines);
            return info;
        }

        JsonNode ConfirmOrder(Req r)
        {
            var order = MyOrders(r).FirstOrDefault(o => S(o, "order_name") == r.P("order_name"));
            if (order == null || S(order, "order_status") != "1" || !_paid.Contains(r.P("pay_number") ?? ""))
            {
                return 2;
            }
            order["order_status"] = 2;
            order["invoice_no"] = r.P("pay_number") ?? "";
            return 1;
        }

        // ---- asset bundle data: products, houses, wall/floor materials ----

        JsonObject AbObj(string id, string name, string ab, string type, string thumb, string price, string supplierId, string catName, string space, JsonNode deps)
        {
            var sup = Find("suppliers", "id", supplierId);
            var depends = new JsonArray();
            foreach (var d in deps?.AsArray() ?? new JsonArray())
            {
                depends.Add(new JsonObject { ["Dep_Target"] = d["targets"].DeepClone(), ["Dep_Bundle"] = Arr(d["bundles"].AsArray().Select(b => MatAb(S(b)))) });
            }
            return new JsonObject
            {
                ["ab_id"] = id, ["Obj_Name"] = name, ["Obj_Type"] = type, ["AB_Name"] = ab, ["AB_Hash"] = Md5(ab), ["file"] = ab + ".unity3d",
                ["thumb"] = thumb, ["shop_price"] = price, ["promote_price"] = price, ["not_sale"] = 0, ["suppliers_id"] = supplierId ?? "",
                ["suppliers_name"] = S(sup, "name"), ["logo"] = S(sup, "logo"), ["cat_name"] = catName, ["goods_space"] = space,
                ["materialID"] = "", ["colorID"] = "", ["part_1"] = "", ["part_2"] = "", ["AB_Dep"] = depends,
            };
        }

        JsonObject MatAb(string abId)
        {
            var a = Need("abs", "ab_id", abId);
            return AbObj(abId, S(a, "name"), S(a, "ab"), S(a, "type"), "ab_" + abId + ".png", S(a, "shop_price"), S(a, "suppliers_id"), CatName("ab_cats", S(a, "cat_id")), "", null);
        }

        JsonObject GoodsAb(JsonObject g)
        {
            var o = AbObj(S(g, "goods_id"), S(g, "goods_name"), S(g, "ab"), "GameObject", "goods_" + S(g, "goods_id") + ".png", S(g, "shop_price"),
                S(g, "suppliers_id"), CatName("goods_cats", S(g, "cat_id")), S(g, "goods_space"), g["deps"]);
            o["part_1"] = S(g, "part_1");
            o["part_2"] = S(g, "part_2");
            return o;
        }

        JsonObject HouseAb(JsonObject h)
        {
            var o = AbObj(S(h, "house_id"), S(h, "name"), S(h, "ab"), "UnityEditor.SceneAsset", S(h, "house_img"), "0.00", null, S(h, "house_type_name"), "", h["deps"]);
            o["player_trans"] = h["player_trans"].DeepClone();
            o["camera_effect"] = S(h, "camera_effect");
            return o;
        }

        JsonNode AbList(Req r)
        {
            string cat = r.P("cat_id"), relation = r.P("relation_id");
            var cats = All("ab_cats").Where(c => string.IsNullOrEmpty(relation) || S(c, "relation_id") == relation).ToList();
            var abs = All("abs").Where(a => InCat("ab_cats", S(a, "cat_id"), cat) && cats.Any(c => c["s_list"].AsArray().Any(s => S(s, "id") == S(a, "cat_id"))));
            return Page(r, abs.Select(a => new JsonObject { ["id"] = S(a, "ab_id"), ["name"] = S(a, "name"), ["thumb"] = "ab_" + S(a, "ab_id") + ".png" }), "ab_list");
        }

        // ---- design works ----

        JsonObject Work(string id)
        {
            return Need("works", "id", id);
        }

        IEnumerable<JsonObject> MyWorks(Req r)
        {
            string uid = Uid(r), status = r.P("status") ?? "3";
            return All("works").Where(w => S(w, "designer_id") == uid && (status == "3" || S(w, "status") == status));
        }

        JsonObject MyWork(Req r)
        {
            var w = Find("works", "id", r.P("work_id"));
            return S(w, "designer_id") == Uid(r) ? w : null;
        }

        JsonObject WorkItem(JsonObject w)
        {
            var d = Find("users", "user_id", S(w, "designer_id"));
            var o = Pick(w, "id", "designer_id", "name", "work_img", "money", "click_count", "collect_count", "sv_time");
            o["designer_name"] = S(d, "user_name");
            o["designer_thumb"] = S(d, "user_thumb");
            o["room_type"] = Lookup("room_types_list", S(w, "room_type_id"));
            o["room_space"] = Lookup("areas_list", S(w, "area_id"));
            o["design_type"] = Lookup("design_types_list", S(w, "design_type_id"));
            return o;
        }

        IEnumerable<JsonNode> Works(Req r)
        {
            string status = r.P("status") ?? "1", words = r.P("keywords") ?? r.P("name");
            var works = All("works").Where(w => status == "3" || S(w, "status") == status);
            foreach (var (param, field) in new[] { ("designer_id", "designer_id"), ("room_type_id", "room_type_id"), ("design_type_id", "design_type_id"),
                ("community_id", "community_id"), ("money", "price_id"), ("room_space", "area_id"), ("hall", "hall") })
            {
                string value = r.P(param);
                if (!string.IsNullOrEmpty(value))
                {
                    works = works.Where(w => S(w, field) == value);
                }
            }
            if (!string.IsNullOrEmpty(words))
            {
                works = works.Where(w => S(w, "name").Contains(words, StringComparison.OrdinalIgnoreCase));
            }
            string order = r.P("order_by") == "hot" ? "click_count" : r.P("order_by") == "best" ? "collect_count" : r.P("order_by") == "time" ? "sv_time" : null;
            if (order != null)
            {
                works = works.OrderByDescending(w => long.Parse(S(w, order)));
            }
            return works.Select(WorkItem);
        }

        JsonNode MyWorksList(Req r)
        {
            var page = Page(r, MyWorks(r).Select(WorkItem), "works_list");
            var list = page["works_list"].AsArray().ToList();
            page.Remove("works_list");
            for (int i = 0; i < list.Count; i++)
            {
                page[i.ToString()] = list[i].DeepClone();
            }
            return page;
        }

        JsonNode WorkDetail(Req r)
        {
            var w = Work(r.P("work_id"));
            var o = Pick(w, "id", "designer_id", "name", "room_type_id", "design_type_id", "work_img", "description", "money", "community_id", "click_count", "order_count", "sv_time");
            o["room_size_id"] = S(w, "area_id");
            o["room_space"] = Lookup("areas_list", S(w, "area_id"));
            o["is_edite"] = S(w, "designer_id") == r.Session.UserId ? 1 : 0;
            o["is_work"] = S(w, "status") == "1" ? 1 : 0;
            o["is_delete"] = 0;
            o["add_time"] = S(w, "sv_time");
            o["delete_time"] = "";
            o["colet_count"] = S(w, "collect_count");
            return o;
        }

        JsonNode NewWorkDetail(Req r)
        {
            var w = Work(r.P("work_id"));
            var prods = w["scene"]["included_prod"].AsArray();
            var o = Pick(w, "id", "designer_id", "name", "work_img", "description", "click_count", "collect_count", "order_count");
            o["designer_thumb"] = S(Find("users", "user_id", S(w, "designer_id")), "user_thumb");
            o["house_type"] = Lookup("room_types_list", S(w, "room_type_id"));
            o["space"] = Lookup("areas_list", S(w, "area_id"));
            o["design_type"] = Lookup("design_types_list", S(w, "design_type_id"));
            o["price"] = S(w, "money");
            o["work_room"] = Arr(w["rooms"].AsArray().Select(m => With(Pick(m.AsObject(), "name", "room_thumb", "space_id", "description"), "work_goods_list",
                Arr(prods.Where(p => S(p, "space_name") == S(m, "space_id")).Select(p => Find("goods", "goods_id", S(p, "AB_id"))).Where(g => g != null)
                    .Select(g => Pick(GoodsItem(g), "goods_id", "goods_name", "goods_thumb"))))));
            return o;
        }

        JsonNode UpWorkJson(Req r)
        {
            string uid = Uid(r);
            var json = r.Json;
            if (json?["empty_scene"] == null)
            {
                return new JsonObject { ["result"] = 5, ["work_id"] = "" };
            }
            var prods = json["included_prod"]?.AsArray() ?? new JsonArray();
            int check = Find("houses", "house_id", S(json["empty_scene"], "AB_id")) == null ? 2 : prods.Any(p => Find("goods", "goods_id", S(p, "AB_id")) == null) ? 3 : 1;
            if (check != 1)
            {
                return new JsonObject { ["result"] = check, ["work_id"] = "" };
            }
            var w = S(json, "method") == "edit" ? Find("works", "id", S(json, "work_id")) : null;
            if (w == null || S(w, "designer_id") != uid)
            {
                var house = Find("houses", "house_id", S(json["empty_scene"], "AB_id"));
                w = new JsonObject
                {
                    ["id"] = NextId("works", "id"), ["designer_id"] = uid, ["status"] = 2, ["hall"] = 2, ["room_type_id"] = S(house, "house_type_id"),
                    ["design_type_id"] = "1", ["area_id"] = "2", ["price_id"] = "1", ["money"] = "0", ["community_id"] = "", ["description"] = "",
                    ["click_count"] = "0", ["collect_count"] = "0", ["order_count"] = "0",
                };
                w["work_img"] = "work_" + S(w, "id") + ".png";
                _db["works"].AsArray().Add(w);
            }
            var scene = json.DeepClone().AsObject();
            scene.Remove("method");
            scene.Remove("work_id");
            scene["designer_id"] = S(w, "designer_id");
            w["name"] = string.IsNullOrEmpty(S(json, "design_set_name")) ? S(w, "name") : S(json, "design_set_name");
            w["house_id"] = S(json["empty_scene"], "AB_id");
            w["sv_time"] = Now;
            w["scene"] = scene;
            w["rooms"] = Arr(prods.Select(p => S(p, "space_name")).Distinct().Select(sid => new JsonObject
            {
                ["space_id"] = sid, ["name"] = S(Find("spaces", "id", sid), "name"), ["description"] = "", ["room_thumb"] = "room_" + S(w, "id") + "_" + sid + ".png",
            }));
            return new JsonObject { ["result"] = 1, ["work_id"] = S(w, "id") };
        }

        JsonNode UpdateWork(Req r)
        {
            if (!r.Files.TryGetValue("zip", out var zip))
            {
                return 0;
            }
            JsonObject info = null;
            var images = new Dictionary<string, byte[]>();
            using (var archive = new ZipArchive(new MemoryStream(zip)))
            {
                foreach (var entry in archive.Entries)
                {
                    var ms = new MemoryStream();
                    using (var s = entry.Open())
                    {
                        s.CopyTo(ms);
                    }
                    if (entry.Name.EndsWith(".json"))
                    {
                        info = JsonNode.Parse(ms.ToArray()).AsObject();
                    }
                    else
                    {
                        images[entry.Name] = ms.ToArray();
                    }
                }
            }
            var w = Find("works", "id", S(info, "id"));
            if (w == null || S(w, "designer_id") != Uid(r))
            {
                return 0;
            }
            foreach (var (key, field) in new[] { ("name", "name"), ("description", "description"), ("design_type_id", "design_type_id"), ("price_type_id", "price_id"), ("area_type_id", "area_id") })
            {
                if (info[key] != null)
                {
                    w[field] = S(info, key);
                }
            }
            foreach (var image in images)
            {
                _uploads[image.Key] = image.Value;
            }
            string thumb = Path.GetFileName(S(info, "work_thumb"));
            if (images.ContainsKey(thumb))
            {
                w["work_img"] = thumb;
            }
            if (info["work_room"] != null)
            {
                w["rooms"] = Arr(info["work_room"].AsArray().Select(m => new JsonObject
                {
                    ["space_id"] = S(m, "space_id"), ["name"] = S(m, "space_name"), ["description"] = S(m, "space_description"),
                    ["room_thumb"] = images.ContainsKey(Path.GetFileName(S(m, "space_thumb"))) ? Path.GetFileName(S(m, "space_thumb")) : "room_" + S(w, "id") + "_" + S(m, "space_id") + ".png",
                }));
            }
            if (S(info, "is_public") == "1")
            {
                w["status"] = 1;
            }
            return 1;
        }

        JsonNode DesignerDetail(Req r, bool withWorks)
        {
            var u = Find("users", "user_id", r.P("designer_id"));
            if (S(u, "user_type") != "2")
            {
                throw new ApiError("2003", "no such designer");
            }
            var o = Pick(u, "user_id", "user_name", "click_count", "collect_count", "description");
            o["user_img"] = S(u, "user_thumb");
            if (withWorks)
            {
                o["region_name"] = S(u, "region_name");
                o["order_count"] = S(u, "order_count");
                o["work_list"] = Arr(All("works").Where(w => S(w, "designer_id") == S(u, "user_id") && S(w, "status") == "1")
                    .Select(w => Pick(w, "id", "name", "work_img", "click_count", "collect_count", "sv_time")));
            }
            return o;
        }

        // The app posts a share's six faces one a request (CubemapMaker2.Send360ToServer), each with the work and room it
        // shows: the faces of one work's room gather on one page (with is_all=1 those of all its rooms, on the work's page),
        // a face sent again replacing the older one.
        JsonNode Upload360(Req r)
        {
            string room = "pano_" + r.P("work_id") + "_" + r.P("space_id");
            string share = r.P("is_all") == "1" ? "pano_" + r.P("work_id") : room;
            if (!_panoFaces.TryGetValue(share, out var faces))
            {
                _panoFaces[share] = faces = new List<string>();
            }
            foreach (var face in r.Files)
            {
                string name = room + "_" + face.Key + ".jpg";
                _uploads[name] = face.Value;
                if (!faces.Contains(name))
                {
                    faces.Add(name);
                }
            }
            var page = new StringBuilder("<html><body>");
            foreach (string name in faces)
            {
                page.Append("<img src=\"").Append(BaseUrl).Append("files/").Append(name).Append("\">");
            }
            _uploads[share + ".html"] = Encoding.UTF8.GetBytes(page.Append("</body></html>").ToString());
            return new JsonObject { ["result"] = r.Files.Count > 0 ? 1 : 0, ["url"] = share + ".html" };
        }

        // The images this server holds: each file its data names (with what the app wrote) and the pictures that the acts
        // name after its goods, wall/floor bundles and materials. Uploads are served before this is asked.
        bool HoldsImage(string name)
        {
            lock (_gate)
            {
                return _db.ToJsonString().Contains("\"" + name + "\"")
                    || All("goods").Any(g => name == "goods_" + S(g, "goods_id") + ".png" || name == "goods_" + S(g, "goods_id") + "_1.png")
                    || All("abs").Any(a => name == "ab_" + S(a, "ab_id") + ".png")
                    || All("materials").Any(m => name == "material_" + S(m, "material_id") + ".png");
            }
        }

        // ---- small helpers over the data ----

        IEnumerable<JsonObject> All(string coll)
        {
            return _db[coll].AsArray().Select(n => n.AsObject());
        }

        JsonObject Find(string coll, string key, string value)
        {
            return value == null ? null : All(coll).FirstOrDefault(o => S(o, key) == value);
        }

        JsonObject Need(string coll, string key, string value)
        {
            return Find(coll, key, value) ?? throw new ApiError("2003", "no " + key + " " + value);
        }

        int Has(string coll, string key, string value)
        {
            return All(coll).Any(o => S(o, key) == value) ? 1 : 0;
        }

        bool Remove(string coll, JsonObject item)
        {
            return item != null && _db[coll].AsArray().Remove(item);
        }

        string NextId(string coll, string key)
        {
            return (All(coll).Select(o => int.TryParse(S(o, key), out int i) ? i : 0).DefaultIfEmpty(0).Max() + 1).ToString();
        }

        JsonObject UserBy(string mobile)
        {
            return Find("users", "mobile", mobile);
        }

        JsonObject Me(Req r)
        {
            return Find("users", "user_id", r.Session.UserId) ?? throw new ApiError("2007", "user not logged in");
        }

        string Uid(Req r)
        {
            return S(Me(r), "user_id");
        }

        string Lookup(string list, string id)
        {
            return S(_db["lookups"][list].AsArray().FirstOrDefault(o => S(o, "id") == id), "name");
        }

        JsonObject Leaf(string coll, string leaf)
        {
            return All(coll).FirstOrDefault(c => c["s_list"].AsArray().Any(s => S(s, "id") == leaf));
        }

        string CatName(string coll, string leaf)
        {
            return S(Leaf(coll, leaf)?["s_list"].AsArray().First(s => S(s, "id") == leaf), "name");
        }

        bool InCat(string coll, string leaf, string cat)
        {
            return string.IsNullOrEmpty(cat) || cat == "0" || leaf == cat || S(Leaf(coll, leaf), "id") == cat;
        }

        JsonArray CatTree(string coll, IEnumerable<string> leaves)
        {
            var keep = leaves.ToList();
            return Arr(All(coll).Select(c => With(Pick(c, "id", "name"), "s_list", Arr(c["s_list"].AsArray().Where(s => keep.Contains(S(s, "id"))).Select(s => s.AsObject()))))
                .Where(c => c["s_list"].AsArray().Count > 0));
        }

        static string S(JsonNode o, string key)
        {
            return S(o?[key]);
        }

        static string S(JsonNode v)
        {
            return v is JsonValue value ? value.ToString() : "";
        }

        static JsonObject Pick(JsonObject o, params string[] keys)
        {
            var copy = new JsonObject();
            foreach (string key in keys)
            {
                copy[key] = o[key]?.DeepClone();
            }
            return copy;
        }

        static JsonObject With(JsonObject o, string key, JsonNode value)
        {
            o[key] = value?.Parent != null ? value.DeepClone() : value;
            return o;
        }

        static JsonArray Arr(IEnumerable<JsonNode> items)
        {
            return new JsonArray(items.Select(n => n?.Parent != null ? n.DeepClone() : n).ToArray());
        }

        static List<string> Split(string ids)
        {
            return (ids ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
        }

        static string Hex(int bytes)
        {
            return Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
        }
    }
}
