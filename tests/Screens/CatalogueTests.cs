/*
 * Tests the add-furniture catalogue. Each test opens a fresh Stage and drives EditorTool.AddBtn or
 * one of MainLogic's category calls. Trees, grids and cell images fill from server replies, so the
 * tests poll with s.Until before reading them. Covered are the room-dependent tree, the VIP's
 * brand-only bar, the goods, favourite, material and brand panels, the ids read back from a cell,
 * and the reset by DestoryMyAllButton. The favourites tab works only after a login.
 */
using Oblavel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    // F14-F18: the add-furniture catalogue (EditorTool.AddBtn, the side bar, MainLogic's trees and grids).
    public class CatalogueTests
    {
        static Stage Start()
        {
            // Each test gets a new Stage, and two frames let the start objects come up before any
            // catalogue call.
            Stage s = new Stage();
            s.Frames(2);
            return s;
        }

        // The player walks into a room of house 501 (its floor tagged with the room's name), loaded as an empty scene.
        static void StandIn(Stage s, string room)
        {
            // House 501 opens as an empty scene. The bedroom puts the player at its station at x 6
            // and any other room at the origin, so the floor under the player decides the room.
            s.Open("501", Start3DSceneOption.Start_EmptyScene);
            s.Run(room == "主卧" ? "player 6 0 0" : "player 0 0 0");
        }

        static Transform Tree
        {
            // Looked up again on every use instead of cached, so it follows whatever AddEntity
            // currently holds.
            get { return AddEntity.Me.transform.Find("Tree"); }
        }

        static void ClickArg(Transform button)
        {
            // Invokes the button's listeners directly, without pointer events and without the
            // button's interactable check.
            button.GetComponent<Button>().onClick.Invoke();
        }

        [Fact]
        public void F14_AddOpensTheCatalogueTreeForTheRoomUnderThePlayer()
        {
            using (Stage s = Start())
            {
                StandIn(s, "主卧");
                // AddBtn reads the room under the player. For the bedroom, the tree shows the
                // room's name, the channel becomes 2, spaceIndex becomes 15 and the side bar
                // starts on Furniture.
                EditorTool.Me.AddBtn();
                Assert.Equal(Scene3D.OnState.Fitment, Scene3D.Me.OnClickState);
                Assert.Equal("主卧", Stage.TextOf(Tree, "SpaceName/Text"));
                Assert.Equal(2, TSingleton<UtilParam>.Me.channel);
                Assert.Equal(15, EditorTool.Me.spaceIndex);
                Assert.Equal(SideBarMenuButtonController.StateButton.Furniture, SideBarMenuButtonController.Instance.ClickStateButton);
                Assert.True(AddEntity.Me.visible);
                Assert.True(MainLogic.Instance.NamePanelOnGoods.activeSelf);
                Transform grid = Tree.Find("NamePanel_Goods/BG/Grid");
                // The category grid fills from a reply, so the test waits for its three buttons;
                // child buttons start hidden until their root is clicked.
                Assert.True(s.Until(() => grid.childCount == 3));
                Assert.Equal("Bedroom", Stage.TextOf(grid.GetChild(0), "Name"));
                Assert.False(grid.Find("21-Beds_0").gameObject.activeSelf);
                Assert.Equal(new Vector2(75f, 50f), Tree.Find("MainButton").GetComponent<GridLayoutGroup>().cellSize);

                Assert.False(MainLogic.Instance.NamePanelOnCollect.activeSelf);
                // The favourites tab needs a login. Before it, a click only logs the prompt and
                // the goods panel stays; after LogIn, the same click swaps the goods panel for the
                // favourites panel.
                SideBarMenuButtonController.Instance.ClickButton(Tree.Find("MainButton/Collect"));
                Assert.Contains("请登录后在保存", s.Output);
                s.LogIn();
                SideBarMenuButtonController.Instance.ClickButton(Tree.Find("MainButton/Collect"));
                Assert.True(MainLogic.Instance.NamePanelOnCollect.activeSelf);
                Assert.False(MainLogic.Instance.NamePanelOnGoods.activeSelf);
            }
        }

        [Fact]
        public void F14_AVipSeesOnlyTheBrandTab()
        {
            using (Stage s = Start())
            {
                StandIn(s, "客厅");
                // vipId is set before AddBtn so the side bar is built for a VIP: only Brand shows
                // and is selected, and its grid still fills.
                MainLogic.Instance.vipId = "1";
                EditorTool.Me.AddBtn();
                Transform bar = Tree.Find("MainButton");
                Assert.True(bar.Find("Brand").gameObject.activeSelf);
                Assert.False(bar.Find("Furniture").gameObject.activeSelf);
                Assert.False(bar.Find("Collect").gameObject.activeSelf);
                Assert.Equal(SideBarMenuButtonController.StateButton.Brand, SideBarMenuButtonController.Instance.ClickStateButton);
                Assert.True(s.Until(() => Tree.Find("NamePanel_Brand/BG/Grid").childCount > 0));
            }
        }

        [Fact]
        public void F15_ACategoryFillsTheGoodsGridAndIdsComeBackFromACell()
        {
            using (Stage s = Start())
            {
                // Called directly with space id 9, without AddBtn, this fills the goods grid with
                // four buttons.
                MainLogic.Instance.CallSpaceToGoodsCat("9");
                Transform grid = Tree.Find("NamePanel_Goods/BG/Grid");
                Assert.True(s.Until(() => grid.childCount == 4));
                Transform root = grid.GetChild(0);
                // Clicking a root expands it: its child buttons show and its label turns white.
                ClickArg(root);
                Assert.True(grid.Find("11-Sofas_0").gameObject.activeSelf);
                Assert.Equal(Color.white, root.Find("Name").GetComponent<Text>().color);

                // A child click opens the texture panel and loads the goods list. Cells fill only
                // after their images arrive, so the waits poll for both.
                ClickArg(grid.Find("11-Sofas_0"));
                Assert.True(MainLogic.Instance.TexturePanelOnGoods.activeSelf);
                Assert.True(s.Until(() => MainLogic.Instance.FBX_DataGoods.Count > 0 && GridAndLoopOnGoods.Instance != null));
                Transform cells = Tree.Find("TexturePanel_Goods/TextureBG");
                Assert.True(s.Until(() => cells.GetChild(0).GetComponent<DragInstanceButton>().childImage.sprite != null));
                Assert.Equal(MainLogic.Instance.FBX_DataGoods[0].info.Name, cells.GetChild(0).GetComponent<DragInstanceButton>().childText.text);
                int shown = MainLogic.Instance.FBX_DataGoods.Count;
                // Active cells number the goods count capped at Hud.Cells; for example, three
                // goods with Hud.Cells of 8 leave 3 cells active.
                Assert.Equal(System.Math.Min(shown, Hud.Cells), CountActive(cells));
                // A cell reports root id 1 and child id 11, the same number that begins the
                // clicked child's name.
                Assert.Equal("1", MainLogic.Instance.getRootId(cells.GetChild(0)));
                Assert.Equal("11", MainLogic.Instance.getChildId(cells.GetChild(0)));
                Assert.False(AddEntity.Me.transform.Find("Mask").gameObject.activeSelf);

                // A second click on the root collapses it and closes the texture panel.
                ClickArg(root);
                Assert.False(grid.Find("11-Sofas_0").gameObject.activeSelf);
                Assert.False(MainLogic.Instance.TexturePanelOnGoods.activeSelf);

                // Resets the catalogue. The grid is counted after one frame, and by then the goods
                // list is empty and spaceIndex is −1.
                MainLogic.Instance.DestoryMyAllButton();
                s.Frames(1);
                Assert.Equal(0, grid.childCount);
                Assert.Empty(MainLogic.Instance.FBX_DataGoods);
                Assert.Equal(-1, EditorTool.Instance.spaceIndex);
            }
        }

        [Fact]
        public void F15_FavouriteGoodsAreListedByTheirCategories()
        {
            using (Stage s = Start())
            {
                // Favourites belong to a user, so the test logs in before asking for their
                // categories.
                s.LogIn();
                MainLogic.Instance.CallSpaceToCollectCat();
                Transform grid = Tree.Find("NamePanel_Collect/BG/Grid");
                Assert.True(s.Until(() => grid.childCount > 0));
                Transform root = grid.GetChild(0);
                root.GetComponent<Button>().onClick.Invoke();
                // A root's first child sits right after it in the grid, at index 1, and shows once
                // the root is clicked.
                Transform child = grid.GetChild(1);
                Assert.True(child.gameObject.activeSelf);
                child.GetComponent<Button>().onClick.Invoke();
                Assert.True(s.Until(() => MainLogic.Instance.FBX_DataCollect.Count > 0));
                Transform cells = Tree.Find("TexturePanel_Collect/TextureBG");
                Assert.True(s.Until(() => cells.GetChild(0).GetComponent<DragInstanceButton>().childText.text != ""));
                Assert.Equal(MainLogic.Instance.FBX_DataCollect[0].info.Name, cells.GetChild(0).GetComponent<DragInstanceButton>().childText.text);
            }
        }

        [Fact]
        public void F16_MaterialCategoriesFillTheMaterialGrid()
        {
            using (Stage s = Start())
            {
                MainLogic.Instance.CallRelationToABCat("1");
                Transform grid = Tree.Find("NamePanel_AB/BG/Grid");
                // The grid holds both roots and their children, so waiting for more children than
                // root entries ensures that child buttons exist too.
                Assert.True(s.Until(() => SaveData.Button_DataAB.Count > 0 && grid.childCount > SaveData.Button_DataAB.Count));
                Transform root = SaveData.Button_DataAB[0].RootButton.transform;
                ClickArg(root);
                Transform child = SaveData.Button_DataAB[0].ChildButton[0].transform;
                Assert.True(child.gameObject.activeSelf);
                ClickArg(child);
                Assert.True(MainLogic.Instance.TexturePanelOnAB.activeSelf);
                Assert.True(s.Until(() => MainLogic.Instance.Mat_Data.Count > 0));
                Transform cells = Tree.Find("TexturePanel_AB/TextureBG");
                Assert.True(s.Until(() => cells.GetChild(0).GetComponent<ShowColorMatButton>().childText.text != ""));
                // Material cells show the material's P_AB_Name instead of a goods name.
                Assert.Equal(MainLogic.Instance.Mat_Data[0].info.P_AB_Name, cells.GetChild(0).GetComponent<ShowColorMatButton>().childText.text);
            }
        }

        [Fact]
        public void F17_BrandPictureOpensItsCategoriesAndGoods()
        {
            using (Stage s = Start())
            {
                MainLogic.Instance.GreatBrandMenu();
                Transform pics = Tree.Find("PicPanel_Brand/Grid");
                // Brand pictures come from a reply and load their images later, so both the list
                // and the first sprite are awaited.
                Assert.True(s.Until(() => MainLogic.Instance.BrandList.Count > 0 && pics.GetChild(0).GetComponent<BrandPic>().childImage.sprite != null));
                Assert.True(MainLogic.Instance.PicPanelOnBrand.activeSelf);
                // A click with empty event data swaps the picture panel for the brand's category
                // panel and sets the brand image.
                pics.GetChild(0).GetComponent<BrandPic>().OnPointerClick(new PointerEventData(null));
                Assert.False(MainLogic.Instance.PicPanelOnBrand.activeSelf);
                Assert.True(MainLogic.Instance.NamePanelOnBrand.activeSelf);
                Assert.NotNull(MainLogic.Instance.BrandSpace.sprite);
                Assert.True(s.Until(() => SaveData.Button_DataBrand.Count > 0 && SaveData.Button_DataBrand[0].ChildButton.Count > 0));
                ClickArg(SaveData.Button_DataBrand[0].RootButton.transform);
                ClickArg(SaveData.Button_DataBrand[0].ChildButton[0].transform);
                Assert.True(s.Until(() => MainLogic.Instance.FBX_DataBrand.Count > 0));
                Transform cells = Tree.Find("TexturePanel_Brand/TextureBG");
                Assert.True(s.Until(() => cells.GetChild(0).GetComponent<DragInstanceButton>().childText.text != ""));

                // SpaceNameBack returns from a brand's categories to the picture panel.
                MainLogic.Instance.SpaceNameBack();
                Assert.True(MainLogic.Instance.PicPanelOnBrand.activeSelf);
                Assert.False(MainLogic.Instance.NamePanelOnBrand.activeSelf);
            }
        }

        /// <summary>
        /// Counts direct children whose own active flag is set. Deeper descendants are not visited,
        /// and a parent's inactive state is ignored.
        /// </summary>
        static int CountActive(Transform t)
        {
            int n = 0;
            foreach (Transform c in t)
            {
                if (c.gameObject.activeSelf)
                {
                    n++;
                }
            }
            return n;
        }
    }
}
