using System.Collections.Generic;
using Assets.Scripts.UI.Btn;
using Assets.Scripts.UI.Manager;
using Assets.Scripts.UI.MyInputField;
using MideNex;
using Oblavel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    // F18 design grids, F19 city chooser, F33 first-run guide, F34 design panel, F35 page buttons and search field.
    public class PagesTests
    {
        static List<TbDesignWorkInfo> Works(Stage s)
        {
            s.LogIn("13800000002", "222222");
            TbDesignWorkInfo[] got = null;
            OnGetMyDesignWorks seen = (a, b, c, o, i, infos) => got = infos;
            TbServerBridge._onGetMyDesignWorks += seen;
            s.Bridge.Tb_GetMyDesignWorks(ShowMyWorkOption.Both);
            s.Until(() => got != null);
            TbServerBridge._onGetMyDesignWorks -= seen;
            return new List<TbDesignWorkInfo>(got);
        }

        [Fact]
        public void F18_DesignerAndDiscoverGridsShowTheSavedWorks()
        {
            using (Stage s = new Stage())
            {
                List<TbDesignWorkInfo> works = Works(s);
                Assert.True(works.Count >= 2);
                DataSave.Data_DesignWork.Clear();
                DataSave.Data_DesignWeeklyNew.Clear();
                foreach (TbDesignWorkInfo w in works)
                {
                    DataSave.Data_DesignWork.Add(new DataSave.DesignWorks { Info = w, texture = new Texture2D(8, 8) });
                    DataSave.Data_DesignWeeklyNew.Add(new DataSave.DesignWeeklyNew { Info = w });
                }
                new GameObject("PageManager").AddComponent<PageManager>();

                Stage.Build(Stage.Go(null, "Designer").transform, "View:ScrollRect,RectTransform\nView/Content:RectTransform");
                Transform dGrid = Stage.Go(null, "Designer/View/Content/Grid").transform;
                Stage.Build(Stage.Go(null, "Discover").transform, "View:ScrollRect,RectTransform\nView/Grid:RectTransform");
                Transform sGrid = Stage.Go(null, "Discover/View/Grid").transform;
                foreach (Transform grid in new[] { dGrid, sGrid })
                {
                    for (int i = 0; i < 4; i++)
                    {
                        Stage.Build(grid, "Cell" + i + ":WhetherVisible\nCell" + i + "/Title:Text\nCell" + i + "/Image:Image");
                    }
                }
                GridAndLoop_Designer d = dGrid.gameObject.AddComponent<GridAndLoop_Designer>();
                d.maxIndex = works.Count;
                GridAndLoop_DiscoverSub ds = sGrid.gameObject.AddComponent<GridAndLoop_DiscoverSub>();
                ds.maxIndex = works.Count;
                s.Frames(2);

                foreach (Transform grid in new[] { dGrid, sGrid })
                {
                    Assert.Equal(works[0].Name, Stage.TextOf(grid, "0/Title"));
                    Assert.Equal(works[1].Name, Stage.TextOf(grid, "1/Title"));
                    Assert.NotNull(grid.Find("0/Image").GetComponent<Image>().sprite);
                    Assert.False(grid.GetChild(works.Count).gameObject.activeSelf);
                }
                Assert.Equal(1, d.getRealIndex(new Vector2(50, -150)));
                Assert.False(d.enabled);
            }
        }

        [Fact]
        public void F19_CityChooserDrillsDownToAHouseAndTheProfileShowsIt()
        {
            using (Stage s = new Stage())
            {
                Transform panel = Stage.Prefab("UIPrefabs/ChangeCityPanelNew").transform;
                Stage.Build(panel, "Mask\nScrollView/Grid:ToggleGroup,RectTransform");
                Transform grid = panel.Find("ScrollView/Grid");
                for (int i = 0; i < 4; i++)
                {
                    Stage.Build(grid, "Row" + i + ":Toggle\nRow" + i + "/AddressTe:Text");
                    grid.Find("Row" + i).gameObject.AddComponent<Choose_City_ItemBtn>();
                }
                grid.gameObject.AddComponent<GridAndLoop_Choose_City>().enabled = false;
                App app = new App(s);
                s.LogIn();

                Stage.Click(app.Personal, "PersonalCenterPanel/Bg/InfoBtn");
                Stage.Click(app.Personal, "PersonalDatePanel/Bg/CityBtn");
                Transform chooser = app.Personal.Find("PersonalDatePanel/ChangeCityPanelNew(Clone)");
                Assert.NotNull(chooser);
                Transform rows = chooser.Find("ScrollView/Grid");
                string[] path = { "Shanghai", "Pudong", "Green Garden", "Block A", "Building 1", "Room 102" };
                foreach (string name in path)
                {
                    Assert.True(s.Until(() => Row(rows, name) != null), name);
                    Row(rows, name).GetComponent<Toggle>().isOn = true;
                }
                Assert.True(s.Until(() => Stage.TextOf(app.Personal, "PersonalDatePanel/Bg/CityBtn/CityTe") != ""));
                Assert.Equal("ShanghaiPudongGreen GardenBlock ABuilding 1Room 102", Stage.TextOf(app.Personal, "PersonalDatePanel/Bg/CityBtn/CityTe"));
                Assert.Equal("502", PersonalCenterPanelManager.instance.PersonCityID);
                s.Frames(1);
                Assert.Null(app.Personal.Find("PersonalDatePanel/ChangeCityPanelNew(Clone)"));
            }
        }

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
            using (Stage s = new Stage(uiCamera: ui => Stage.Add<GuidancePanel>(ui, "GuidancePanel")))
            {
                Transform guide = Stage.Go(null, "Canvas/StartGuidance").transform;
                Stage.Build(guide, "SelectTog");
                guide.gameObject.AddComponent<ScrollRect>();
                guide.gameObject.AddComponent<CanvasGroup>();
                guide = Stage.Go(null, "Canvas/StartGuidance").transform;
                for (int i = 0; i < 4; i++)
                {
                    Stage.Build(guide, "Grid/Page" + i + ":Button\nGrid/Page" + i + "/Close:Button\nSelectTog/" + i + ":Toggle");
                }
                StartGuidance g = guide.gameObject.AddComponent<StartGuidance>();
                Assert.Equal(ScreenOrientation.LandscapeLeft, UnityEngine.Screen.orientation);
                ScrollRect sr = guide.GetComponent<ScrollRect>();

                g.OnBeginDrag(null);
                sr.horizontalNormalizedPosition = 0.2f;
                g.OnEndDrag(null);
                Assert.True(guide.Find("SelectTog/1").GetComponent<Toggle>().isOn);
                s.Frames(120);
                Assert.InRange(sr.horizontalNormalizedPosition, 0.32f, 0.34f);

                Stage.Click(guide, "Grid/Page1");
                Assert.True(guide.Find("SelectTog/2").GetComponent<Toggle>().isOn);
                Stage.Click(guide, "Grid/Page2");
                Stage.Click(guide, "Grid/Page3");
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
                string id = null;
                Start3DSceneOption option = Start3DSceneOption.Start_EmptyScene;
                On_Load3DScene_Requested seen = (i, o, e, c, h) => { id = i; option = o; };
                TbServerBridge._on_Load3DScene_Requested += seen;
                DesignUI.ID = "31";
                DesignUI.Me.LoadScene();
                TbServerBridge._on_Load3DScene_Requested -= seen;
                Assert.Equal("31", id);
                Assert.Equal(Start3DSceneOption.Start_DesignSet, option);
                Assert.False(DesignUI.Me.visible);
            }
        }

        [Fact]
        public void F35_PageButtonsSetThePageIdsAndRaiseTheirEvents()
        {
            using (Stage s = new Stage())
            {
                PageManager pages = new GameObject("PageManager").AddComponent<PageManager>();
                Stage.Build(pages.transform, "BrandSub/Top/Title:Text");
                pages.BrandSubPanel = pages.transform.Find("BrandSub");
                PageManager.SouSuo.Clear();
                Transform page = Stage.Go(null, "Page").transform;
                Stage.Build(page, @"
                    Brands/12:Button
                    Brands/12/Title:Text
                    Spaces/9/List/Row/305:Button
                    Works/77/Scheme:Button
                    Designers/88/Card/Info/HeadImage:Button
                    Filters/风格/List/现代:Toggle
                    Filters/风格/List/北欧:Toggle
                    Bar/Home:Button
                    Bar/Home/Highlight
                    Bar/Find:Button
                    Bar/Find/Highlight
                    Back:Button
                    Collect:Button
                    Find:Button
                    Share:Button
                    Sure:Button
                    Buy:Button
                    Search:InputField");
                page.Find("Brands/12/Title").GetComponent<Text>().text = "Oak & Co";
                page.Find("Brands/12").gameObject.AddComponent<BrandItemBtn>();
                page.Find("Spaces/9/List/Row/305").gameObject.AddComponent<FurnitureItem>();
                page.Find("Works/77/Scheme").gameObject.AddComponent<SchemeItemBtn>();
                page.Find("Designers/88/Card/Info/HeadImage").gameObject.AddComponent<DesignerItemBtn>();
                page.Find("Filters/风格/List/现代").gameObject.AddComponent<SchemeCategorySubItemBtn>();
                page.Find("Filters/风格/List/北欧").gameObject.AddComponent<SchemeCategorySubItemBtn>();
                HomeMenuBarBtn home = page.Find("Bar/Home").gameObject.AddComponent<HomeMenuBarBtn>();
                page.Find("Bar/Find").gameObject.AddComponent<HomeMenuBarBtn>();
                page.Find("Back").gameObject.AddComponent<BackBtn>();
                page.Find("Collect").gameObject.AddComponent<CollectBtn>();
                page.Find("Find").gameObject.AddComponent<FindBtn>();
                page.Find("Share").gameObject.AddComponent<ShareBtn>();
                page.Find("Sure").gameObject.AddComponent<SureBtn>();
                page.Find("Buy").gameObject.AddComponent<BuyBtn>();
                page.Find("Search").gameObject.AddComponent<SearchInputField>();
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
                    PageManager.OnClickShangJia_ZuoPinID = 5;
                    Stage.Click(page, "Brands/12");
                    Assert.Equal(12, PageManager.OnClickShangJiaID);
                    Assert.Equal(0, PageManager.OnClickShangJia_ZuoPinID);
                    Assert.Equal("Oak & Co", Stage.TextOf(pages.transform, "BrandSub/Top/Title"));
                    Stage.Click(page, "Spaces/9/List/Row/305");
                    Assert.Equal(9, PageManager.OnClickSpace_ID);
                    Assert.Equal(305, PageManager.OnClickShangJia_ZuoPin_JiaJuID);
                    Stage.Click(page, "Works/77/Scheme");
                    Assert.Equal(77, PageManager.OnClickShangJia_ZuoPinID);
                    Stage.Click(page, "Designers/88/Card/Info/HeadImage");
                    Assert.Equal(88, PageManager.OnClickShangJia_ZuoPinID);

                    page.Find("Filters/风格/List/现代").GetComponent<Toggle>().isOn = true;
                    page.Find("Filters/风格/List/北欧").GetComponent<Toggle>().isOn = true;
                    Assert.Equal(new[] { "现代", "北欧" }, PageManager.SouSuo["风格"]);
                    page.Find("Filters/风格/List/现代").GetComponent<Toggle>().isOn = false;
                    Assert.Equal(new[] { "北欧" }, PageManager.SouSuo["风格"]);

                    Stage.Click(page, "Bar/Home");
                    Assert.True(page.Find("Bar/Home/Highlight").gameObject.activeSelf);
                    Assert.False(page.Find("Bar/Find/Highlight").gameObject.activeSelf);
                    foreach (string b in new[] { "Back", "Collect", "Find", "Share", "Sure", "Buy" })
                    {
                        Stage.Click(page, b);
                    }
                    Stage.Enter(page, "Search", "  oak  ");
                    Assert.Equal(new[] { "brand", "furniture", "scheme", "scheme 77", "designer", "home", "back", "collect", "find", "share", "sure", "buy", "search oak" }, raised);
                }
                finally
                {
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
