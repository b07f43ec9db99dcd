/*
 * Exercises the home, profile, guide and design screens by feeding command strings to Stage.Run,
 * clicking by path and setting toggles directly. It then reads back DataSave lists, PageManager
 * statics and the recorded output. Some of the state read here is static and outlives a single
 * Stage. For that reason F35 clears PageManager.SouSuo first and removes, in a finally block, each
 * static click handler it adds. The Row helper lets the city chooser test find a list entry by its
 * shown text instead of by its position.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.UI.Btn;
using Assets.Scripts.UI.Manager;
using Assets.Scripts.UI.MyInputField;
using MideNex;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    // F18 design grids, F19 city chooser, F33 first-run guide, F34 design panel, F35 page buttons and search field.
    public class PagesTests
    {
        [Fact]
        public void F18_DesignerAndDiscoverGridsShowTheWorksTheServerListed()
        {
            using (Stage s = new Stage())
            {
                // Both lists are requested through Run before the home pages are built. The wait
                // also requires every work's texture, so the grid images can be checked right
                // away.
                s.Run("TbServerBridge.Tb_GetDesignWorks(\"2\")");
                s.Run("TbServerBridge.Tb_GetDesignWeeklyNew()");
                Assert.True(s.Until(() => DataSave.Data_DesignWork.Count >= 2 && DataSave.Data_DesignWeeklyNew.Count >= 2
                    && DataSave.Data_DesignWork.TrueForAll(w => w.texture != null)));
                List<DataSave.DesignWorks> works = DataSave.Data_DesignWork;
                // Two frames after the home pages open, the grids have been filled from DataSave.
                s.Run("homepages");
                s.Frames(2);

                Transform dGrid = GameObject.Find("AppCanvas/DesignMyHomePanel/Main/Designer/View/Content/Grid").transform;
                Transform sGrid = GameObject.Find("AppCanvas/DesignMyHomePanel/Main/Discover/View/Grid").transform;
                // The Designer and Discover grids are filled from the same works list, so both
                // show works[0] and works[1] in children 0 and 1, and their last child stays
                // inactive.
                foreach (Transform grid in new[] { dGrid, sGrid })
                {
                    Assert.Equal(works[0].Info.Name, Stage.TextOf(grid, "0/Title"));
                    Assert.Equal(works[1].Info.Name, Stage.TextOf(grid, "1/Title"));
                    Assert.NotNull(grid.Find("0/Image").GetComponent<Image>().sprite);
                    Assert.False(grid.GetChild(grid.childCount - 1).gameObject.activeSelf);
                }
                GridAndLoop_Designer d = dGrid.GetComponent<GridAndLoop_Designer>();
                // With the works in place, the point (50, -150) maps to index 1, and the grid's
                // loop component is left disabled.
                Assert.Equal(1, d.getRealIndex(new Vector2(50, -150)));
                Assert.False(d.enabled);
            }
        }

        [Fact]
        public void F19_CityChooserDrillsDownToAHouseAndTheProfileShowsIt()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                s.LogIn();

                // After login, the info button and then the city button open the chooser as a
                // clone under PersonalDatePanel.
                Stage.Click(app.Personal, "PersonalCenterPanel/Bg/InfoBtn");
                Stage.Click(app.Personal, "PersonalDatePanel/Bg/CityBtn");
                Transform chooser = app.Personal.Find("PersonalDatePanel/ChangeCityPanelNew(Clone)");
                Assert.NotNull(chooser);
                Transform rows = chooser.Find("ScrollView/Grid");
                string[] path = { "Shanghai", "Pudong", "Green Garden", "Block A", "Building 1", "Room 102" };
                // Each level's rows appear only after the previous choice has been handled, so
                // there is one wait per name. The name is passed as the assertion message, so a
                // timeout shows which level was missing.
                foreach (string name in path)
                {
                    Assert.True(s.Until(() => Row(rows, name) != null), name);
                    Row(rows, name).GetComponent<Toggle>().isOn = true;
                }
                Assert.True(s.Until(() => Stage.TextOf(app.Personal, "PersonalDatePanel/Bg/CityBtn/CityTe") != ""));
                // The chosen names are joined with no separator, and the stored city id for Room
                // 102 is 502. One frame later the chooser clone has been destroyed.
                Assert.Equal("ShanghaiPudongGreen GardenBlock ABuilding 1Room 102", Stage.TextOf(app.Personal, "PersonalDatePanel/Bg/CityBtn/CityTe"));
                Assert.Equal("502", PersonalCenterPanelManager.instance.PersonCityID);
                s.Frames(1);
                Assert.Null(app.Personal.Find("PersonalDatePanel/ChangeCityPanelNew(Clone)"));

                // A building with no houses below it lists its own block's buildings again.
                Stage.Click(app.Personal, "PersonalDatePanel/Bg/CityBtn");
                rows = app.Personal.Find("PersonalDatePanel/ChangeCityPanelNew(Clone)/ScrollView/Grid");
                foreach (string name in new[] { "Shanghai", "Pudong", "Green Garden", "Block C", "Building 3" })
                {
                    Assert.True(s.Until(() => Row(rows, name) != null), name);
                    Row(rows, name).GetComponent<Toggle>().isOn = true;
                }
                Stack lists = Choose_City.GetInstance().stack;
                Assert.True(s.Until(() => lists.Count == 6));
                // Six lists have been pushed after the five picks. Array initialisers evaluate
                // left to right, so Pop takes the top entry before Peek reads the one beneath it;
                // both are the block-4 building query.
                Assert.Equal(new object[] { "Tb_GetAptBuildingInBlock-4", "Tb_GetAptBuildingInBlock-4" }, new[] { lists.Pop(), lists.Peek() });
            }
        }

        /// <summary>
        /// Returns the first active row whose AddressTe text equals name, or null if there is none.
        /// Inactive rows are skipped, so only rows currently shown can match.
        /// </summary>
        static Transform Row(Transform rows, string name)
        {
            foreach (Transform r in rows)
            {
                if (r.gameObject.activeSelf && r.Find("AddressTe").GetComponent<Text>().text == name)
                {
                    return r;
                }
            }
            return null;
        }

        [Fact]
        public void F33_GuidePagesSnapThenSkipFadesAndShowsTheMainUi()
        {
            using (Stage s = new Stage(true, true, "guide"))
            {
                Transform guide = GuidancePanel.Me.transform.Find("StartGuidance");
                StartGuidance g = guide.GetComponent<StartGuidance>();
                // The guide scene starts in landscape-left.
                Assert.Equal(ScreenOrientation.LandscapeLeft, UnityEngine.Screen.orientation);
                ScrollRect sr = guide.GetComponent<ScrollRect>();

                // A drag is simulated by calling the begin and end handlers around a direct change
                // of the scroll position, with null as the event data.
                g.OnBeginDrag(null);
                sr.horizontalNormalizedPosition = 0.2f;
                // Released at 0.2, the guide selects toggle 1 at once and then eases over 120
                // frames to about one third, inside the range 0.32 to 0.34.
                g.OnEndDrag(null);
                Assert.True(guide.Find("SelectTog/1").GetComponent<Toggle>().isOn);
                s.Frames(120);
                Assert.InRange(sr.horizontalNormalizedPosition, 0.32f, 0.34f);

                // Tapping a page advances the selection, so Page1 selects toggle 2.
                Stage.Click(guide, "Grid/Page1");
                Assert.True(guide.Find("SelectTog/2").GetComponent<Toggle>().isOn);
                Stage.Click(guide, "Grid/Page2");
                Stage.Click(guide, "Grid/Page3");
                // Right after the last page the guide is still active. 30 frames later it has
                // faded to alpha 0, deactivated itself and asked for the main UI.
                Assert.True(guide.gameObject.activeSelf);
                s.Frames(30);
                Assert.False(guide.gameObject.activeSelf);
                Assert.Equal(0f, guide.GetComponent<CanvasGroup>().alpha);
                Assert.Contains("TbU2A_AskToShow_MainUI", s.Output);
            }
        }

        [Fact]
        public void F34_DesignPanelLoadsTheChosenDesignSet()
        {
            using (Stage s = new Stage())
            {
                // DesignUI.ID is set through Run before the load button is clicked, so the load
                // uses design 33.
                s.Run("static DesignUI.ID = \"33\"");
                s.Run("click UIRoot/UICamera/DesignUI/LoadBtn");
                // Loading has finished once the tv_cabinet clone exists. The clone sits at (0, 0,
                // 3), TbAssetsManager holds the set's name and the design panel has hidden itself.
                Assert.True(s.Until(() => GameObject.Find("tv_cabinet(Clone)") != null));
                Assert.Equal(new Vector3(0f, 0f, 3f), GameObject.Find("tv_cabinet(Clone)").transform.position);
                Assert.Equal("Study draft", TbAssetsManager.Singleton.designSet_SceneData.P_DesignSet_Name);
                Assert.False(DesignUI.Me.visible);
            }
        }

        [Fact]
        public void F35_PageButtonsSetThePageIdsAndRaiseTheirEvents()
        {
            using (Stage s = new Stage())
            {
                s.Run("homepages");
                PageManager pages = PageManager.GetInstance();
                // SouSuo is static, so it is emptied before the filter toggles are checked.
                PageManager.SouSuo.Clear();
                Transform page = pages.transform.Find("Page");
                HomeMenuBarBtn home = page.Find("Bar/Home").GetComponent<HomeMenuBarBtn>();
                // One frame lets the page components start before their buttons are clicked.
                s.Frames(1);

                List<string> raised = new List<string>();
                DelegateManager.BtnClickEvent brand = () => raised.Add("brand");
                DelegateManager.BtnClickEvent furniture = () => raised.Add("furniture");
                DelegateManager.BtnClickEvent scheme = () => raised.Add("scheme");
                DelegateManager.BtnClickByIdEvent schemeId = id => raised.Add("scheme " + id);
                DelegateManager.BtnClickEvent designer = () => raised.Add("designer");
                DelegateManager.BtnClickEvent back = () => raised.Add("back");
                DelegateManager.BtnClickEvent collect = () => raised.Add("collect");
                DelegateManager.BtnClickEvent find = () => raised.Add("find");
                DelegateManager.BtnClickEvent share = () => raised.Add("share");
                DelegateManager.BtnClickEvent sure = () => raised.Add("sure");
                DelegateManager.BtnClickEvent buy = () => raised.Add("buy");
                DelegateManager.BtnClickByNameEvent search = name => raised.Add("search " + name);
                // The handlers are kept in locals so that the very same delegates can be removed
                // in the finally block. The Home event belongs to this scene's button and is not
                // removed.
                BrandItemBtn.BtnOnClick += brand;
                FurnitureItem.BtnOnClick += furniture;
                SchemeItemBtn.BtnOnClick += scheme;
                SchemeItemBtn.BtnOnClickById += schemeId;
                DesignerItemBtn.BtnOnClick += designer;
                BackBtn.BtnOnClick += back;
                CollectBtn.BtnOnClick += collect;
                FindBtn.BtnOnClick += find;
                ShareBtn.BtnOnClick += share;
                SureBtn.BtnOnClick += sure;
                BuyBtn.BtnOnClick += buy;
                SearchInputField.BtnOnClickByName += search;
                home.BtnOnClick += () => raised.Add("home");
                try
                {
                    // This is set to 5 first, so the next check shows that choosing a brand resets
                    // it to 0.
                    PageManager.OnClickShangJia_ZuoPinID = 5;
                    // The ids come from the names in the clicked path: brand 12, space 9 with
                    // furniture 305, work 77, and 88 from the designer card's head image. The
                    // brand click also fills the BrandSub title.
                    Stage.Click(page, "Brands/12");
                    Assert.Equal(12, PageManager.OnClickShangJiaID);
                    Assert.Equal(0, PageManager.OnClickShangJia_ZuoPinID);
                    Assert.Equal("Oak & Co", Stage.TextOf(pages.transform, "BrandSub/Top/Title"));
                    Stage.Click(page, "Spaces/9/List/Row/305");
                    Assert.Equal(9, PageManager.OnClickSpace_ID);
                    Assert.Equal(305, PageManager.OnClickShangJia_ZuoPin_JiaJuID);
                    // The scheme click raises the plain event and then the by-id event with 77,
                    // which is why "scheme" comes before "scheme 77" in the expected list.
                    Stage.Click(page, "Works/77/Scheme");
                    Assert.Equal(77, PageManager.OnClickShangJia_ZuoPinID);
                    Stage.Click(page, "Designers/88/Card/Info/HeadImage");
                    Assert.Equal(88, PageManager.OnClickShangJia_ZuoPinID);

                    // Filter toggles add their label to their group's list in the order they are
                    // switched on, and remove it when switched off.
                    page.Find("Filters/风格/List/现代").GetComponent<Toggle>().isOn = true;
                    page.Find("Filters/风格/List/北欧").GetComponent<Toggle>().isOn = true;
                    Assert.Equal(new[] { "现代", "北欧" }, PageManager.SouSuo["风格"]);
                    page.Find("Filters/风格/List/现代").GetComponent<Toggle>().isOn = false;
                    Assert.Equal(new[] { "北欧" }, PageManager.SouSuo["风格"]);

                    // The Home tab highlights itself and clears the Find tab's highlight.
                    Stage.Click(page, "Bar/Home");
                    Assert.True(page.Find("Bar/Home/Highlight").gameObject.activeSelf);
                    Assert.False(page.Find("Bar/Find/Highlight").gameObject.activeSelf);
                    foreach (string b in new[] { "Back", "Collect", "Find", "Share", "Sure", "Buy" })
                    {
                        Stage.Click(page, b);
                    }
                    // The search field trims the surrounding spaces before raising its event with
                    // "oak".
                    Stage.Enter(page, "Search", "  oak  ");
                    // The expected list follows the order of the clicks above, which also shows
                    // that each event fired exactly once per click.
                    Assert.Equal(new[] { "brand", "furniture", "scheme", "scheme 77", "designer", "home", "back", "collect", "find", "share", "sure", "buy", "search oak" }, raised);
                }
                finally
                {
                    // These statics outlive the Stage. Removing them even when an assertion fails
                    // keeps later tests from writing into this list.
                    BrandItemBtn.BtnOnClick -= brand;
                    FurnitureItem.BtnOnClick -= furniture;
                    SchemeItemBtn.BtnOnClick -= scheme;
                    SchemeItemBtn.BtnOnClickById -= schemeId;
                    DesignerItemBtn.BtnOnClick -= designer;
                    BackBtn.BtnOnClick -= back;
                    CollectBtn.BtnOnClick -= collect;
                    FindBtn.BtnOnClick -= find;
                    ShareBtn.BtnOnClick -= share;
                    SureBtn.BtnOnClick -= sure;
                    BuyBtn.BtnOnClick -= buy;
                    SearchInputField.BtnOnClickByName -= search;
                }
            }
        }
    }
}
