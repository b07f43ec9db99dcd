/*
 * Runs the personal centre flows from end to end: profile edits, my works and the 3D scene,
 * orders, addresses, account settings and publishing a work. Each test logs in through
 * Stage.LogIn, sometimes with another phone and password. It then clicks and types by path under
 * app.Personal, often through the P helper, and waits with Until for lists and texts that depend
 * on the server. Tests that watch TbServerBridge events subscribe a local handler and remove it
 * themselves. A returned photo is simulated by writing a PNG under Application.persistentDataPath
 * and handing its path to Run as the camera object's save callback.
 */
using System.IO;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    // F6-F11: the personal centre (PersonalCenterPanelManager and its rows) against the server stand-in.
    public class PersonalTests
    {
        /// <summary>
        /// Shortens lookups under the personal root; Transform.Find returns null when the path is
        /// absent.
        /// </summary>
        static Transform P(App app, string path)
        {
            return app.Personal.Find(path);
        }

        [Fact]
        public void F6_LoginGateThenProfileNameAndAvatarAreSaved()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                // Before login, the info button opens the login panel and leaves PersonalDatePanel
                // hidden.
                Stage.Click(app.Personal, "PersonalCenterPanel/Bg/InfoBtn");
                Assert.True(app.Login.gameObject.activeSelf);
                Assert.False(P(app, "PersonalDatePanel").gameObject.activeSelf);

                s.LogIn();
                // The centre shows Li Ming once the default account's profile has arrived.
                Assert.True(s.Until(() => Stage.TextOf(app.Personal, "PersonalCenterPanel/Bg/Name/Name") == "Li Ming"));
                Stage.Click(app.Personal, "PersonalCenterPanel/Bg/InfoBtn");
                Assert.True(P(app, "PersonalDatePanel").gameObject.activeSelf);
                Assert.False(P(app, "PersonalDatePanel/ChangeNamePanel").gameObject.activeSelf);

                Stage.Click(app.Personal, "PersonalDatePanel/Bg/UserNameBtn");
                Assert.True(P(app, "PersonalDatePanel/ChangeNamePanel").gameObject.activeSelf);
                // Saving an empty name is refused with 名字不能为空 (name cannot be empty) in the
                // output.
                Stage.Click(app.Personal, "PersonalDatePanel/ChangeNamePanel/TopBg/SaveBtn");
                Assert.Contains("名字不能为空", s.Output);
                Stage.Enter(app.Personal, "PersonalDatePanel/ChangeNamePanel/NameInput", "小李");
                Stage.Click(app.Personal, "PersonalDatePanel/ChangeNamePanel/TopBg/SaveBtn");
                // A saved name shows on the profile row, the centre header and the my-works
                // header, and the name panel closes.
                Assert.True(s.Until(() => Stage.TextOf(app.Personal, "PersonalDatePanel/Bg/UserNameBtn/Name") == "小李"));
                Assert.Equal("小李", Stage.TextOf(app.Personal, "PersonalCenterPanel/Bg/Name/Name"));
                Assert.Equal("小李", Stage.TextOf(app.Personal, "PersonalMyWorksPanel/MyWorkListGrid/TopIma/Name"));
                Assert.False(P(app, "PersonalDatePanel/ChangeNamePanel").gameObject.activeSelf);

                Stage.Click(app.Personal, "PersonalDatePanel/Bg/HeadBtn");
                // Opening the album only asks the camera object for a photo. The test then writes
                // a 40 by 30 PNG itself and delivers its path as the photo-save return.
                Stage.Click(app.Personal, "PersonalDatePanel/ChangeHeadImaPanel/OpenPhotoAlaumBtn");
                Assert.Contains("TbUCamObject.GetInstance.TakePhoto(\"takeSave\", \"1\")", s.Output);
                string photo = Path.Combine(Application.persistentDataPath, "head.png");
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllBytes(photo, new Texture2D(40, 30).EncodeToPNG());
                s.Run("TbUCamObject OnPhotoSaveReturn " + photo);
                Image head = P(app, "PersonalDatePanel/Bg/HeadBtn/HeadIma").GetComponent<Image>();
                // A width of 40 tells the new picture apart from any earlier avatar, and
                // Assert.Same shows that the profile and the centre share one Sprite object.
                Assert.True(s.Until(() => head.sprite != null && head.sprite.texture.width == 40));
                Assert.Same(head.sprite, P(app, "PersonalCenterPanel/Bg/Name/HeadImaBg/HeadIma").GetComponent<Image>().sprite);
            }
        }

        [Fact]
        public void F7_MyWorksAreListedAndASavedWorkOpensIn3D()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                // 13800000002 with password 222222 is the designer account that owns the saved
                // works and scenes used below.
                s.LogIn("13800000002", "222222");

                Stage.Click(app.Personal, "PersonalCenterPanel/Bg/MyWorksBtn");
                Transform grid = P(app, "PersonalMyWorksPanel/MyWorkListGrid");
                Assert.True(s.Until(() => grid.childCount == 3));
                // The first work is read from child 1, not child 0, and is work 31; its thumbnail
                // only arrives later.
                MyWorksPublishItemUI first = grid.GetChild(1).GetComponent<MyWorksPublishItemUI>();
                Assert.Equal("31", first.myWorkDate.Id);
                Assert.True(s.Until(() => first.transform.Find("ShowIma").GetComponent<Image>().sprite != null));

                Stage.Click(app.Personal, "PersonalMyWorksPanel/TopBg/PublishBtn");
                Stage.Click(app.Personal, "PersonalPublishPanel/MainP/ButtonBg/YetSceneBtn");
                Transform list = P(app, "PersonalPublishPanel/SceneListP/Grid");
                Assert.True(s.Until(() => list.childCount == 2));
                // Child 1 of the saved-scene list shows Nordic bedroom in its SaveTimeTe text.
                Assert.Equal("Nordic bedroom", Stage.TextOf(list.GetChild(1), "SaveTimeTe"));

                string requested = null;
                Start3DSceneOption option = Start3DSceneOption.Start_DesignSet;
                // The handler records the requested id and the start option. It is removed right
                // after the click, so the asserts also show that the event is raised during the
                // click itself.
                On_Load3DScene_Requested seen = (id, o, e, c, h) => { requested = id; option = o; };
                TbServerBridge._on_Load3DScene_Requested += seen;
                Stage.Click(list.GetChild(1), "To3DSceneBtn");
                TbServerBridge._on_Load3DScene_Requested -= seen;
                Assert.Equal("32", requested);
                Assert.Equal(Start3DSceneOption.Start_MyWorks, option);
                // The null-conditional covers the time before the empty scene exists. Once it
                // reports loaded, its id is 502 and channel 2 holds two products.
                Assert.True(s.Until(() => TbAssetsManager.Singleton.AskToTry_GetCurrent_EmptyScene_Rep_Obj()?.Pb_IsSceneLoaded == true));
                Assert.Equal("502", TbAssetsManager.Singleton.AskToTry_GetCurrent_EmptyScene_Rep_Obj().P_ID);
                Assert.Equal(2, TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(2).Count);
            }
        }

        [Fact]
        public void F9_OrderTabsListOrdersAndBuyNowPlacesTheSelectedOrder()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                s.LogIn();
                bool placed = false;
                // An order for goods 104 is created first. The handler is subscribed after this
                // call and still sees the reply, because the wait comes later.
                s.Bridge.Tb_AddToOrder(true, "104");
                OnAddToOrder done = (a, b, c, ok, d) => placed = ok;
                TbServerBridge._onAddToOrder += done;
                Assert.True(s.Until(() => placed));
                // Reset so that the wait after checkout sees only the checkout's own reply.
                placed = false;

                Stage.Click(app.Personal, "PersonalCenterPanel/Bg/IndentBtn");
                Transform wait = P(app, "PersonalIndentSuperPanel/WaitBuySV/Grid");
                Assert.True(s.Until(() => wait.childCount == 1 && wait.GetChild(0).GetComponent<IndentItemUI>() != null));
                IndentItemUI pending = wait.GetChild(0).GetComponent<IndentItemUI>();
                Assert.Equal("104", pending.goodID);
                // The new order is pending and labelled 待付款 (awaiting payment).
                Assert.Equal("待付款", Stage.TextOf(pending.transform, "State/Text"));
                // A look at the paid orders first: checkout takes the selected pending order and passes over the rest.
                P(app, "PersonalIndentSuperPanel/TopMenuBg/YetButSuperTog").GetComponent<Toggle>().isOn = true;
                Transform paid = P(app, "PersonalIndentSuperPanel/YetBuySV/Grid");
                Assert.True(s.Until(() => paid.childCount == 2));
                P(app, "PersonalIndentSuperPanel/TopMenuBg/WaitBuySuperTog").GetComponent<Toggle>().isOn = true;
                // Checkout takes only the pending order whose SelectTog is on.
                pending.transform.Find("SelectTog").GetComponent<Toggle>().isOn = true;

                Stage.Click(app.Personal, "PersonalIndentSuperPanel/WaitBuySV/NowBuyBtn");
                Stage.Click(app.Personal, "PersonalIndentSuperPanel/NowBuyP/Grid/Info/AddAddress/Button");
                Transform addresses = P(app, "PersonalIndentSuperPanel/SelectAcceptAddressP/Grid");
                Assert.True(s.Until(() => addresses.childCount == 2));
                // Choosing address 1 writes its name, label and phone into the order's address
                // line.
                addresses.GetChild(1).Find("SelectTog").GetComponent<Toggle>().isOn = true;
                Assert.StartsWith("Li Ming (office)  13800000001", Stage.TextOf(app.Personal, "PersonalIndentSuperPanel/NowBuyP/Grid/Info/AddAddress/Text"));
                Stage.Click(app.Personal, "PersonalIndentSuperPanel/NowBuyP/ComfirmBtn");
                Assert.True(s.Until(() => placed));
                // A successful order both raises the order event and shows 下单成功 (order placed).
                Assert.True(s.Until(() => s.Saw("下单成功")));

                P(app, "PersonalIndentSuperPanel/TopMenuBg/YetButSuperTog").GetComponent<Toggle>().isOn = true;
                Assert.True(s.Until(() => paid.childCount == 2));
                // The paid tab still has two rows, and the first one is labelled 已付款 (paid).
                Assert.Equal("已付款", Stage.TextOf(paid.GetChild(0), "State/Text"));
                TbServerBridge._onAddToOrder -= done;
            }
        }

        [Fact]
        public void F9_BuyNowWithAnUnselectedOrderSendsNothing()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                s.LogIn();
                bool placed = false;
                OnAddToOrder done = (a, b, c, ok, d) => placed = ok;
                TbServerBridge._onAddToOrder += done;
                s.Bridge.Tb_AddToOrder(true, "104");
                Assert.True(s.Until(() => placed));
                Stage.Click(app.Personal, "PersonalCenterPanel/Bg/IndentBtn");
                Transform wait = P(app, "PersonalIndentSuperPanel/WaitBuySV/Grid");
                Assert.True(s.Until(() => wait.childCount == 1 && wait.GetChild(0).GetComponent<IndentItemUI>() != null));
                // Reset after the setup order, so only a reply to this confirm could set it.
                placed = false;
                Stage.Click(app.Personal, "PersonalIndentSuperPanel/NowBuyP/ComfirmBtn");
                // With no order selected, confirm shows 未选中需付款的订单 (no order selected for payment),
                // and 20 frames later still no order has been placed.
                Assert.Contains("未选中需付款的订单", s.Output);
                s.Frames(20);
                Assert.False(placed);
                TbServerBridge._onAddToOrder -= done;
            }
        }

        [Fact]
        public void F10_AddressesAreAddedEditedAndDeleted()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                s.LogIn();
                Transform edit = P(app, "PersonalIndentSuperPanel/EditAcceptAddressP");
                Transform grid = P(app, "PersonalIndentSuperPanel/SelectAcceptAddressP/Grid");
                // The address list is reached through the checkout address button, and the account
                // starts with two addresses.
                Stage.Click(app.Personal, "PersonalIndentSuperPanel/NowBuyP/Grid/Info/AddAddress/Button");
                Assert.True(s.Until(() => grid.childCount == 2));

                Stage.Click(app.Personal, "PersonalIndentSuperPanel/SelectAcceptAddressP/TopBg/AddNewAddressBtn");
                Assert.True(edit.gameObject.activeSelf);
                Stage.Enter(edit, "NameInput", "Wang Fang");
                // A seven-digit phone is refused with 请填入十一位手机号码 (enter an eleven-digit phone
                // number); the eleven-digit 13900000003 is then saved.
                Stage.Enter(edit, "PhoneInput", "1390000");
                Stage.Enter(edit, "CityInput", "Hangzhou");
                Stage.Enter(edit, "AddressInput", "1 Lake Road");
                Stage.Click(edit, "TopBg/SaveBtn");
                Assert.Contains("请填入十一位手机号码", s.Output);
                Stage.Enter(edit, "PhoneInput", "13900000003");
                Stage.Click(edit, "TopBg/SaveBtn");
                Assert.True(s.Until(() => grid.childCount == 3));
                Assert.Equal("Wang Fang", Stage.TextOf(grid.GetChild(2), "Name"));
                // A new address goes to the end at index 2, and its address text is the city
                // followed directly by the street.
                Assert.Equal("Hangzhou1 Lake Road", Stage.TextOf(grid.GetChild(2), "Address"));

                // Editing fills the form from the row, so Li Ming is already in place before the
                // name is changed.
                Stage.Click(grid.GetChild(0), "EditBtn");
                Assert.Equal("Li Ming", edit.Find("NameInput").GetComponent<InputField>().text);
                Stage.Enter(edit, "NameInput", "Li Ming Jr");
                Stage.Click(edit, "TopBg/SaveBtn");
                Assert.True(s.Until(() => Stage.TextOf(grid.GetChild(0), "Name") == "Li Ming Jr"));

                // Deleting row 1 shifts Wang Fang up from index 2 to index 1.
                Stage.Click(grid.GetChild(1), "DelegeteBtn");
                Assert.True(s.Until(() => grid.childCount == 2));
                Assert.Equal("Wang Fang", Stage.TextOf(grid.GetChild(1), "Name"));
            }
        }

        [Fact]
        public void F11_AccountSettingsLookupListsAndLogout()
        {
            using (Stage s = new Stage(true, false))
            {
                App app = new App(s);
                PersonalCenterPanelManager pcm = PersonalCenterPanelManager.instance;
                // These lookup dictionaries load without a login, and the test waits for all five
                // before it goes on.
                Assert.True(s.Until(() => pcm.PriceInfosDic.Count > 0 && pcm.DesignStyleInfosDic.Count > 0 && pcm.AreaStyleInfosDic.Count > 0
                    && pcm.RoomStyleInfosDic.Count > 0 && pcm.RoomImageStyleInfosDic.Count > 0));

                s.LogIn();
                Stage.Click(app.Personal, "PersonalCenterPanel/Bg/MyAccountBtn");
                Assert.True(s.Until(() => Stage.TextOf(app.Personal, "PersonalMyAccountPanel/Bg/AccountBalanceBtn/Value") != ""
                    && Stage.TextOf(app.Personal, "PersonalMyAccountPanel/Bg/AccountBalanceBtn/Value") != "未知"));
                Assert.Equal("未验证", Stage.TextOf(app.Personal, "PersonalMyAccountPanel/Bg/IdentityAuthenticationBtn/Value"));
                Assert.Equal("1200.00", Stage.TextOf(app.Personal, "PersonalMyAccountPanel/Bg/AccountBalanceBtn/Value"));
                Stage.Click(app.Personal, "PersonalMyAccountPanel/Bg/WithdrawDepositBtn");
                Assert.True(P(app, "PersonalMyAccountPanel/WithdrawDepositPanel").gameObject.activeSelf);
                // Withdraw opens its panel with the password sub-panel still hidden.
                Assert.False(P(app, "PersonalMyAccountPanel/WithdrawDepositPanel/SurePwInputPanel").gameObject.activeSelf);

                Stage.Click(app.Personal, "PersonalCenterPanel/Bg/SettingBtn");
                // Turning auto-login off updates the bridge flag and at once stores the string
                // False under isAutoLogin.
                P(app, "PersonalSettingPanel/Bg/IsAutoLoginTog").GetComponent<Toggle>().isOn = false;
                Assert.False(s.Bridge.AutoLogin);
                Assert.Equal("False", PlayerPrefs.GetString("isAutoLogin"));
                // Logging out clears both login flags and resets the player name to NormalName.
                Stage.Click(app.Personal, "PersonalSettingPanel/Bg/QuitCurrentIdBtn");
                Assert.True(s.Until(() => !s.Bridge.P_IsUserLogIn));
                Assert.True(s.Until(() => !ApplicationUiTool.Singleton.HaveLogin));
                Assert.Equal("NormalName", PlayerInfo.instance.PlayerName);
            }
        }

        [Fact]
        public void F8_AWorkIsEditedWithRoomsAndPhotoThenPublished()
        {
            using (Stage s = new Stage(true, false))
            {
                App app = new App(s);
                Transform edit = app.Personal.Find("PersonalPublishPanel/EditPublishCenterP/Grid/WorkItem");
                EditPublishCenterItemUI item = edit.GetComponent<EditPublishCenterItemUI>();
                PersonalCenterPanelManager pcm = PersonalCenterPanelManager.instance;
                // The dropdowns on the edit item are filled from these dictionaries, so the wait
                // comes before anything is opened.
                Assert.True(s.Until(() => pcm.PriceInfosDic.Count > 0 && pcm.DesignStyleInfosDic.Count > 0 && pcm.AreaStyleInfosDic.Count > 0));
                s.LogIn("13800000002", "222222");

                Stage.Click(app.Personal, "PersonalCenterPanel/TopBg/PublishBtn");
                Assert.True(P(app, "PersonalPublishPanel/MainP").gameObject.activeSelf);
                Stage.Click(app.Personal, "PersonalPublishPanel/MainP/ButtonBg/YetSceneBtn");
                Transform list = P(app, "PersonalPublishPanel/SceneListP/Grid");
                Assert.True(s.Until(() => list.childCount == 2));
                // Publishing scene 0 opens the editor for work 31. The grid holds the work item
                // followed by room rows, with Living room at index 1.
                Stage.Click(list.GetChild(0), "PublishBtn");
                Transform grid = edit.parent;
                Assert.True(s.Until(() => grid.childCount == 3));
                Assert.Equal("31", item.WorkId);
                Dropdown style = edit.Find("StyleDropdown").GetComponent<Dropdown>();
                // The style options match the style dictionary in count, and the area is
                // preselected as 60 to 90 m2.
                Assert.Equal(pcm.DesignStyleInfosDic.Count, style.options.Count);
                Dropdown area = edit.Find("AreaDropdown").GetComponent<Dropdown>();
                Assert.Equal("60 to 90 m2", area.options[area.value].text);
                Assert.Equal("Living room", grid.GetChild(1).Find("ChildNameInput").GetComponent<InputField>().text);

                Stage.Enter(edit, "DesInput", "Sunny and warm");
                edit.Find("PriceDropdown").GetComponent<Dropdown>().value = 1;
                // The price dictionary is keyed by option text, so choosing option 1 sets
                // PriceTypeId to that entry's StyleId.
                Assert.Equal(pcm.PriceInfosDic[edit.Find("PriceDropdown").GetComponent<Dropdown>().options[1].text].StyleId, item.PriceTypeId);
                Stage.Enter(grid.GetChild(1), "DesInput", "Sofa by the window");
                // The returned cover is stored as designeWork31.jpg under PublishContent, named
                // from work id 31, and then shown on ShowIma.
                Stage.Click(edit, "ShowIma");
                string photo = Path.Combine(Application.persistentDataPath, "cover.png");
                File.WriteAllBytes(photo, new Texture2D(64, 48).EncodeToPNG());
                s.Run("TbUCamObject OnPhotoSaveReturn " + photo);
                Assert.Equal("designeWork31.jpg", item.WorkThumbUrl);
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "PublishContent", "designeWork31.jpg")));
                Assert.True(s.Until(() => edit.Find("ShowIma").GetComponent<Image>().sprite != null));

                // Publishing writes the request body to TbDesignWorkUpdate.json, which carries
                // both descriptions and an is_public field.
                Stage.Click(app.Personal, "PersonalPublishPanel/EditPublishCenterP/TopBg/EditFinishPublishBtn");
                Assert.True(s.Until(() => s.Saw("发表作品成功")));
                string sent = File.ReadAllText(Path.Combine(Application.persistentDataPath, "TurboUpdateWorkOp", "TbDesignWorkUpdate.json"));
                Assert.Contains("Sunny and warm", sent);
                Assert.Contains("Sofa by the window", sent);
                Assert.Contains("\"is_public\"", sent);
            }
        }
    }
}
