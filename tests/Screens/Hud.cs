// Test helper: the 3D scene's UI as its scene would hold it under UIRoot/UICamera — the Scene3D HUD (with EditorTool, message
// box, save/settlement/help panels), the add-furniture catalogue (AddEntity, MainLogic, side bar, trees and grids) and the
// guidance panel — with the objects and inspector fields their controllers use.
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Screens
{
    public static class Hud
    {
        public const string Scene3DSpec = @"
            ShuiYin
            TipMessage/Text:Text
            TipMessage/Image:RectTransform
            HUDButton/Hud
            HUDButton/HudBtn:CanvasGroup,HorizontalLayoutGroup
            HUDButton/HudBtn/Init:RectTransform
            HUDButton/HudBtn/QuickGo:RectTransform
            HUDButton/HudBtn/Save:RectTransform
            HUDButton/HudBtn/Share360:RectTransform
            HUDButton/HudBtn/Inscene:RectTransform
            HUDButton/HudBtn/jiesuan:RectTransform
            HUDButton/HudBtn/Help:RectTransform
            HUDButton/HudBtn/jietu:RectTransform
            HUDButton/HudBtn/Exit:RectTransform
            EditorTool/Remove
            EditorTool/Replace
            EditorTool/Add
            EditorTool/Comment/Text:Text
            EditorTool/Detail
            EditorTool/combine
            EditorTool/un-combine
            EditorTool/size
            EditorTool/OneKeyLayout
            RotationUICircle
            MsgBox/UpText:Text
            MsgBox/Scroller/Grid:RectTransform
            MsgBox/DownInputField/InputField:InputField
            SaveProjectTip/SuccessOrError/success
            SaveProjectTip/SuccessOrError/error
            SaveProjectTip/SuccessOrError/noEditor
            SaveProjectTip/InputNewProjectName/ProjectText:InputField
            SaveProjectTip/NewOrOverRideProject
            ShareChoose
            HelpUI/0:RectTransform
            HelpUI/1:RectTransform
            HelpUI/2:RectTransform
            HelpUI/3:RectTransform
            HelpUI/4:RectTransform
            ReplaceUI:RectTransform";

        public const string AddEntitySpec = @"
            Mask
            MainButton:RectTransform
            MainButton/Furniture:Button,Image
            MainButton/Furniture/icon:Image
            MainButton/Furniture/Text:Text
            MainButton/Brand:Button,Image
            MainButton/Brand/icon:Image
            MainButton/Brand/Text:Text
            MainButton/Collect:Button,Image
            MainButton/Collect/icon:Image
            MainButton/Collect/Text:Text
            Tree:RectTransform
            Tree/SpaceName/Text:Text
            Tree/SpaceName/Image:Button
            Tree/SpaceName/Image/pic:Image
            Tree/NamePanel_Goods/BG:RectTransform
            Tree/NamePanel_Goods/BG/Grid
            Tree/TexturePanel_Goods:ScrollRect,RectTransform
            Tree/TexturePanel_Goods/TextureBG:RectTransform
            Tree/NamePanel_Collect/BG:RectTransform
            Tree/NamePanel_Collect/BG/Grid
            Tree/TexturePanel_Collect:ScrollRect,RectTransform
            Tree/TexturePanel_Collect/TextureBG:RectTransform
            Tree/NamePanel_AB/BG:RectTransform
            Tree/NamePanel_AB/BG/Grid
            Tree/NamePanel_AB/Finish:RectTransform
            Tree/TexturePanel_AB:ScrollRect,RectTransform
            Tree/TexturePanel_AB/TextureBG:RectTransform
            Tree/NamePanel_Brand/BG:RectTransform
            Tree/NamePanel_Brand/BG/Grid
            Tree/TexturePanel_Brand:ScrollRect,RectTransform
            Tree/TexturePanel_Brand/TextureBG:RectTransform
            Tree/PicPanel_Brand/Grid:RectTransform
            Templates/RButton:Button2
            Templates/RButton/Name:Text
            Templates/RButton/Line
            Templates/RButton/Color
            Templates/CNButton:Button2
            Templates/CNButton/Text:Text";

        public const string ShowSpec = @"
            start
            Cancvas_SingleShow/GroupView/ButtonPre:Button
            Cancvas_SingleShow/GroupView/ButtonPre/Text:Text
            Cancvas_SingleShow/GroupView/Grid
            Cancvas_SingleShow/DateView/ButtonPre:Button
            Cancvas_SingleShow/DateView/ButtonPre/Text:Text
            Cancvas_SingleShow/DateView/Grid
            Cancvas_SingleShow/EquipView/ButtonPre:Button
            Cancvas_SingleShow/EquipView/ButtonPre/Text:Text
            Cancvas_SingleShow/EquipView/ButtonPre/Image/ShowIma:Image
            Cancvas_SingleShow/EquipView/Grid
            Cancvas_SingleShow/ProductInfoBg/ProductNameTe:Text
            Cancvas_SingleShow/ProductInfoBg/BrandTe:Text
            Cancvas_SingleShow/ProductInfoBg/MaterialTe:Text
            Cancvas_SingleShow/ProductInfoBg/WeightTe:Text
            Cancvas_SingleShow/ProductInfoBg/SizeTe:Text
            Cancvas_SingleShow/ProductInfoBg/StyleTe:Text
            Cancvas_SingleShow/ProductInfoBg/ColorTe:Text
            Cancvas_SingleShow/ProductInfoBg/UserByTe:Text
            Cancvas_SingleShow/SingleViewBackBtn:Button
            Cancvas_SingleShow/ProductDetailsBtn:Button
            Cancvas_SingleShow/AddToShoppingCartBtn:Button
            Cancvas_SingleShow/CollectTog:Button";

        public const int Cells = 6;

        // Builds the panels under UIRoot/UICamera (before UIManagerController registers them).
        public static void Build(Transform uiCamera)
        {
            Transform scene = Stage.Go(uiCamera, "Scene3D").transform;
            Stage.Build(scene, Scene3DSpec);
            JieSuan(scene);
            for (int i = 0; i < Cells; i++)
            {
                MsgItemData item = Stage.Add<MsgItemData>(scene, "MsgBox/Scroller/Grid/" + i);
                Stage.Build(item.transform, "Name:Text\nComment:Text\nTime:Text\nHead:Image");
                item.UserName = item.transform.Find("Name").GetComponent<Text>();
                item.UserComment = item.transform.Find("Comment").GetComponent<Text>();
                item.UserCommentTime = item.transform.Find("Time").GetComponent<Text>();
                item.UserHead = item.transform.Find("Head").GetComponent<Image>();
            }
            scene.Find("MsgBox/Scroller/Grid").gameObject.AddComponent<GridAndLoopOnMsgBox>();
            scene.Find("HUDButton").gameObject.AddComponent<HUDAnimator>();
            scene.Find("EditorTool").gameObject.AddComponent<EditorTool>();
            foreach (string hidden in new[] { "TipMessage", "SaveProjectTip", "SaveProjectTip/InputNewProjectName", "SaveProjectTip/NewOrOverRideProject",
                "SaveProjectTip/SuccessOrError/success", "SaveProjectTip/SuccessOrError/error", "SaveProjectTip/SuccessOrError/noEditor",
                "ShareChoose", "HelpUI", "JieSuanUI", "MsgBox", "ReplaceUI" })
            {
                scene.Find(hidden).gameObject.SetActive(false);
            }
            scene.gameObject.AddComponent<Scene3D>();

            Transform add = Stage.Go(uiCamera, "AddEntity").transform;
            Stage.Build(add, AddEntitySpec);
            Grid<DragInstanceButton, GridAndLoopOnGoods>(add, "Tree/TexturePanel_Goods/TextureBG");
            Grid<DragInstanceButton, GridAndLoopOnCollect>(add, "Tree/TexturePanel_Collect/TextureBG");
            Grid<DragInstanceButton, GridAndLoopOnBrandGoods>(add, "Tree/TexturePanel_Brand/TextureBG");
            Grid<ShowColorMatButton, GridAndLoopOnAB>(add, "Tree/TexturePanel_AB/TextureBG");
            Grid<BrandPic, GridAndLoopOnBrand>(add, "Tree/PicPanel_Brand/Grid");
            add.Find("Tree").gameObject.AddComponent<TreeAnimator>();
            add.Find("MainButton").gameObject.AddComponent<SideBarMenuButtonController>();
            add.Find("Templates").gameObject.SetActive(false);
            add.gameObject.AddComponent<AddEntity>();
            MainLogic logic = add.gameObject.AddComponent<MainLogic>();
            logic.Inst_RButton = add.Find("Templates/RButton").gameObject;
            logic.Inst_CNButton = add.Find("Templates/CNButton").gameObject;

            Transform show = Stage.Go(uiCamera, "JhShowProInfoManager").transform;
            Stage.Build(show, ShowSpec);
            Stage.Go(null, "WorldRoot/EntityRoot/Product");
            Stage.Go(null, "WorldRoot/EntityRoot/EntityCamera").AddComponent<Camera>();
            Stage.Add<GroupButton>(show, "Cancvas_SingleShow/GroupView/ButtonPre");
            Stage.Add<DateButton>(show, "Cancvas_SingleShow/DateView/ButtonPre");
            Stage.Add<EquipButton>(show, "Cancvas_SingleShow/EquipView/ButtonPre");
            foreach (string view in new[] { "GroupView", "DateView", "EquipView" })
            {
                show.Find("Cancvas_SingleShow/" + view + "/ButtonPre").gameObject.SetActive(false);
            }
            show.Find("Cancvas_SingleShow/GroupView").gameObject.AddComponent<GroupView>();
            show.Find("Cancvas_SingleShow/DateView").gameObject.AddComponent<DateView>();
            show.Find("Cancvas_SingleShow/EquipView").gameObject.AddComponent<EquipView>();
            show.Find("Cancvas_SingleShow/ProductInfoBg").gameObject.AddComponent<SingleShpwProductInfo>();
            show.gameObject.AddComponent<JhShowProInfoManager>();
            Stage.Add<Main_ProductDetails>(uiCamera, "ProductDetails");

            Stage.Add<GuidancePanel>(uiCamera, "GuidancePanel");
            Stage.Add<EasyTouchControls>(uiCamera, "EasyTouchControls");
        }

        // The settlement panel: 0 = rooms (JieSuanMain), 1 = one room's goods (JieSuan_1), 2 = added to the cart; with the
        // controllers' inspector fields (scroller, cell prefab, listing panel) set.
        static void JieSuan(Transform scene)
        {
            Stage.Build(scene, @"
                JieSuanUI/0:RectTransform
                JieSuanUI/0/jiesuan/总价:Text
                JieSuanUI/0/Scrollbar:Scrollbar
                JieSuanUI/1:RectTransform
                JieSuanUI/1/jiesuan/总价:Text
                JieSuanUI/1/Top/Title:Text
                JieSuanUI/2:RectTransform
                JieSuanUI/Templates/Room/Quantity:Text
                JieSuanUI/Templates/Room/Price:Text
                JieSuanUI/Templates/Room/House:Text
                JieSuanUI/Templates/Room/Pic:Image
                JieSuanUI/Templates/Room/DetailBtn:Button
                JieSuanUI/Templates/Goods/Name:Text
                JieSuanUI/Templates/Goods/Classify:Text
                JieSuanUI/Templates/Goods/Brand:Text
                JieSuanUI/Templates/Goods/Price:Text
                JieSuanUI/Templates/Goods/Picture:Image");
            Transform ui = scene.Find("JieSuanUI");
            Transform t = ui.Find("Templates/Room");
            Scene3D_JieSuan.JieSuanMain.CellView room = t.gameObject.AddComponent<Scene3D_JieSuan.JieSuanMain.CellView>();
            room.TotalQuantity = t.Find("Quantity").GetComponent<Text>();
            room.TotalPrice = t.Find("Price").GetComponent<Text>();
            room.HouseName = t.Find("House").GetComponent<Text>();
            room.Pic = t.Find("Pic").GetComponent<Image>();
            room.DetailBtn = t.Find("DetailBtn").GetComponent<Button>();
            t = ui.Find("Templates/Goods");
            Scene3D_JieSuan.JieSuan_1.CellView goods = t.gameObject.AddComponent<Scene3D_JieSuan.JieSuan_1.CellView>();
            goods.ProductName = t.Find("Name").GetComponent<Text>();
            goods.ProductClassify = t.Find("Classify").GetComponent<Text>();
            goods.ProductBrand = t.Find("Brand").GetComponent<Text>();
            goods.ProductPrice = t.Find("Price").GetComponent<Text>();
            goods.ProductPicture = t.Find("Picture").GetComponent<Image>();
            ui.Find("Templates").gameObject.SetActive(false);

            EnhancedUI.EnhancedScroller.EnhancedScroller rooms = Stage.Add<EnhancedUI.EnhancedScroller.EnhancedScroller>(ui, "0/Scroller");
            Scene3D_JieSuan.JieSuanMain.Controller main = rooms.gameObject.AddComponent<Scene3D_JieSuan.JieSuanMain.Controller>();
            main.scroller = rooms;
            main.scrollerBar = ui.Find("0/Scrollbar").GetComponent<Scrollbar>();
            main.cellViewPrefab = room;
            main.FurnitureListing = ui.Find("1").gameObject;
            EnhancedUI.EnhancedScroller.EnhancedScroller list = Stage.Add<EnhancedUI.EnhancedScroller.EnhancedScroller>(ui, "1/Scroller");
            Scene3D_JieSuan.JieSuan_1.Controller one = list.gameObject.AddComponent<Scene3D_JieSuan.JieSuan_1.Controller>();
            one.scroller = list;
            one.cellViewPrefab = goods;
        }

        // A grid of Cells cells, each with Text and Image children and the cell component's inspector fields set.
        static void Grid<TCell, TGrid>(Transform root, string path) where TCell : MonoBehaviour where TGrid : MonoBehaviour
        {
            Transform grid = Stage.Go(root, path).transform;
            for (int i = 0; i < Cells; i++)
            {
                Transform cell = Stage.Go(grid, "Cell" + i).transform;
                cell.gameObject.AddComponent<Image>();
                cell = cell.gameObject.transform;
                Stage.Build(cell, "Text:Text\nImage:Image");
                cell.gameObject.AddComponent<WhetherVisible>();
                TCell c = cell.gameObject.AddComponent<TCell>();
                Image image = cell.Find("Image").GetComponent<Image>();
                Text text = cell.Find("Text").GetComponent<Text>();
                if (c is DragInstanceButton)
                {
                    ((DragInstanceButton)(object)c).childImage = image;
                    ((DragInstanceButton)(object)c).childText = text;
                }
                else if (c is ShowColorMatButton)
                {
                    ((ShowColorMatButton)(object)c).childImage = image;
                    ((ShowColorMatButton)(object)c).childText = text;
                }
                else if (c is BrandPic)
                {
                    ((BrandPic)(object)c).childImage = image;
                }
            }
            TGrid g = grid.gameObject.AddComponent<TGrid>();
            g.enabled = false;
        }

        public static Transform Scene3DRoot
        {
            get { return Scene3D.Me.transform; }
        }

        public static Transform AddEntityRoot
        {
            get { return AddEntity.Me.transform; }
        }
    }
}
