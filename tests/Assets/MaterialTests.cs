/*
 * Checks that material and texture bundles reach the right parts of products and rooms, and that
 * their metadata and rep objects load and release as expected. C13 and C14 open a scene with
 * w.Open, find depend targets through World.Manager and assign a bundle's data object. They then
 * wait with w.Until until the renderer shows the new material or texture. Fetch supplies those
 * data objects by id. C15 and C16 instead build a rep object or data objects directly and follow
 * them through the static events they raise.
 */
using System.Collections.Generic;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using Xunit;

namespace Tests.Assets
{
    // C13-C16: material/texture bundles for product parts and for walls and floors, their rep objects and their metadata.
    public class MaterialTests
    {
        // The catalogue's choice: a bundle's metadata fetched by its id (as the wall and curtain controllers do).
        static TbAssetBundle_Data_Obj Fetch(World w, string id)
        {
            // Constructing the object starts the metadata request, and a non-null P_File_URL shows
            // that the answer has arrived; this only works for ids the server knows, since C16
            // shows an unknown id leaves P_File_URL null.
            TbAssetBundle_Data_Obj data = new TbAssetBundle_Data_Obj(id);
            w.Until(() => data.P_File_URL != null, "bundle " + id);
            return data;
        }

        [Fact]
        public void C13_AProductPartGetsTheChosenMaterial()
        {
            using (World w = new World())
            {
                // Opens design set 31 with products 101 and 104 placed; 101 is the sofa whose
                // parts can change, and 104 has none.
                w.Open("31", Start3DSceneOption.Start_DesignSet, "101", "104");
                GameObject sofa = World.Product("101").P_MainAssetObject;
                // The first check is given the sofa's GameObject, the second the product object
                // itself.
                Assert.True(World.Manager.Ask_IfProduct_HasChangable_MaterialOrTexture(sofa));
                Assert.False(World.Manager.Ask_IfProduct_HasChangable_MaterialOrTexture(World.Product("104")));
                // The sofa's first depend group, whose first target is the cushion part.
                TbAssetBundle_Depend_Targets_Group part = World.Manager.AskToTry_GetDependTargetGroup_For_Product(sofa)[0];
                Assert.Equal("4_Cushion", part.P_TargetGrp[0].P_Target_Name);
                // 4001 is both the first bundle offered for that group and the one in use before
                // any change.
                Assert.Equal("4001", World.Manager.AskToTry_GetDependBundle_ForTarget_InProduct(World.Product("101"), part).P_AllBundleDatas[0].P_ID);
                Assert.Equal("4001", World.Product("101").DicGet_TargetGrp_to_AbDataObj_CurUsedBunds(part).P_ID);
                TbAssetBundle_Data_Obj velvet = Fetch(w, "4002");

                // The product records the new bundle at once, but the cushion's renderer changes
                // only once the material has loaded, hence the wait.
                World.Manager.AskToAssign_MaterialOrTexture_ToDependTargetsGroup(World.Product("101"), part, velvet);
                Assert.Equal("4002", World.Product("101").DicGet_TargetGrp_to_AbDataObj_CurUsedBunds(part).P_ID);
                MeshRenderer cushion = sofa.transform.Find("Cushion").GetComponent<MeshRenderer>();
                w.Until(() => cushion.sharedMaterial.name == "mat_green_velvet", "the cushion's new material");
                // The frame part keeps its own material, so only the chosen group's parts change.
                Assert.Equal("Frame_2", sofa.transform.Find("Frame_2").GetComponent<MeshRenderer>().sharedMaterial.name);
            }
        }

        [Fact]
        public void C14_AWallGetsATextureAndItsTilingAndOffsetStayInRange()
        {
            using (World w = new World())
            {
                w.Open("501", Start3DSceneOption.Start_EmptyScene);
                GameObject wall = GameObject.Find("house_501/Rooms/Living/Wall");
                // The wall has a depend target and the ceiling has none, so only some room parts
                // are changeable.
                TbAssetBundle_Depend_Target target = World.Manager.AskToTry_GetDependTarget_For_SceneElement(wall);
                Assert.Equal("1_LivingWall", target.P_Target_Name);
                Assert.Null(World.Manager.AskToTry_GetDependTarget_For_SceneElement(GameObject.Find("house_501/Rooms/Living/Ceiling")));
                Assert.True(World.Manager.Ask_IfEmptyScene_Element_HasChangable_MaterialOrTexture());
                // Bundle category "1" suits the wall target and "2" does not, although the scene
                // uses categories 1, 2 and 3.
                Assert.True(World.Manager.Ask_If_AB_CanbeUsed_With_TheTarget("1", target));
                Assert.False(World.Manager.Ask_If_AB_CanbeUsed_With_TheTarget("2", target));
                Assert.Equal(new[] { "1", "2", "3" }, World.Manager.AskToGet_ActualUsed_ABCatID_InThisEmptyScene());
                Assert.Equal("1001", World.Manager.AskToTry_GetDependBundle_ForTarget_InScene(target).P_AllBundleDatas[0].P_ID);
                TbAssetBundle_Data_Obj stripes = Fetch(w, "1003");
                Assert.Equal(AssetType.Texture2DObj, stripes.P_Obj_Type);

                // Assigned on the house rather than on a product; the renderer's changeable slot
                // fills in once the texture has loaded.
                World.Manager.AskToAssign_MaterialOrTexture_ToDependTarget(World.House, target, stripes);
                MeshRenderer mr = wall.GetComponent<MeshRenderer>();
                w.Until(() => mr.sharedMaterial.GetTexture(TbAmConstantData.MattChangableSlotName) != null, "the wall's texture");
                Assert.Equal("tex_blue_stripe", mr.sharedMaterial.GetTexture(TbAmConstantData.MattChangableSlotName).name);
                // The house keeps the very data object it was given, not a copy.
                Assert.Same(stripes, World.House.DicGet_EachTarget_to_AbDataObj_CurUsedBunds(target));

                // Tiling (3, 40) reads back as (3, 20), so y is held at 20.
                World.Manager.AskTo_Mod_Texture_TileOrOffset_For_Target(mr, target, TbModTexOption.Tiling, new Vector2(3, 40));
                Assert.Equal(new Vector2(3, 20), World.Manager.AskToGet_Texture_TileOrOffset(mr, TbModTexOption.Tiling));
                // After the delta, x comes back as 0.25, the floor seen here, and y stays at the
                // cap of 20.
                World.Manager.AskTo_Mod_Texture_TileOrOffset_For_Target_Delta(mr, target, TbModTexOption.Tiling, new Vector2(-5, 1));
                Assert.Equal(new Vector2(0.25f, 20), World.Manager.AskToGet_Texture_TileOrOffset(mr, TbModTexOption.Tiling));
                // Offset goes through the same calls with TbModTexOption.Offset and leaves the
                // tiling alone: TileX on the target's UV record still matches the tiling x of
                // 0.25.
                World.Manager.AskTo_Mod_Texture_TileOrOffset_For_Target(mr, target, TbModTexOption.Offset, new Vector2(0.5f, 0));
                Assert.Equal(new Vector2(0.5f, 0.25f), World.Manager.AskToGet_Texture_TileOrOffset(mr, TbModTexOption.Offset));
                Assert.Equal(0.25f, target.P_MattUvInfo.TileX);
            }
        }

        [Fact]
        public void C15_MaterialRepObjectLoadsItsMainAssetFromARefCountedBundle()
        {
            using (World w = new World())
            {
                List<string> seen = new List<string>();
                // The three load events are recorded in order, so the sequence can be checked
                // below.
                TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_LoadAsset_PreLoad += (o, d) => seen.Add("preload");
                TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_Downloaded += o => seen.Add("downloaded");
                TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_LoadAsset_Completed += (o, d, ok) => seen.Add("completed " + ok);
                TbAssetBundleRecord released = null;
                // Keeps the record reported for release; the checks below expect its count at zero
                // and the manager no longer holding it.
                TbAssetBundleRecord._on_TbAssetBundleRecord_ShouldRelease += r => released = r;

                TbMaterial_Or_Texture_Rep_Obj oak = new TbMaterial_Or_Texture_Rep_Obj("2002");
                w.Until(() => oak.P_MainAsset != null, "the dark oak material");
                // The events must come in this order: preload, download, then completion with
                // success.
                Assert.Equal(new[] { "preload", "downloaded", "completed True" }, seen.ToArray());
                Assert.IsType<Material>(oak.P_MainAsset);
                Assert.Equal("mat_dark_oak", oak.P_MainAsset.name);
                Assert.Equal(AssetType.MaterialObj, oak.P_AssetType);
                // By the time the material is in hand its bundle has already been released, with a
                // count of zero and no longer registered, while the rep object keeps the material.
                Assert.EndsWith("/files/mat_dark_oak.unity3d", released.P_URL);
                Assert.Equal(0, released.RefCount);
                Assert.False(World.Manager.AssetBundleRecords_IsContained(released.P_URL));

                // Release_MainAsset clears the asset at once, Reload_RepData loads it again, and
                // ShutDown_RepObj_Completely clears it again.
                oak.Release_MainAsset();
                Assert.Null(oak.P_MainAsset);
                oak.Reload_RepData();
                w.Until(() => oak.P_MainAsset != null, "the material again");
                oak.ShutDown_RepObj_Completely();
                Assert.Null(oak.P_MainAsset);
            }
        }

        [Fact]
        public void C16_BundleMetadataIsFetchedById()
        {
            using (World w = new World())
            {
                Dictionary<TbAssetBundle_Data_Obj, bool> done = new Dictionary<TbAssetBundle_Data_Obj, bool>();
                // The handler is on a static event and keyed by object, so the answers for the
                // known and the unknown id can be told apart.
                TbAssetBundle_Data_Obj._On_AssetBundle_Data_Obj_StartFromIdOnly_Completed += (o, ok) => done[o] = ok;
                string url = null;
                TbAssetBundle_Data_Obj parquet = new TbAssetBundle_Data_Obj("2003");
                // Subscribed after the constructor has started the fetch; this works only because
                // the answer comes later, or url would stay null and the check on it would fail.
                parquet._on_TTbAssetBundle_Data_Obj_Set += o => url = o.P_File_URL;
                TbAssetBundle_Data_Obj unknown = new TbAssetBundle_Data_Obj("9999");
                w.Until(() => done.Count == 2, "both answers");

                Assert.True(done[parquet]);
                Assert.Equal("Walnut parquet", parquet.P_Object_Name);
                Assert.Equal("300.00", parquet.P_Object_ShopPrice);
                Assert.Equal("Nordic Home", parquet.P_Object_SuppliersName);
                Assert.Equal("tex_walnut_parquet", parquet.P_AB_Name);
                // The hash is expected to be a 32-character string.
                Assert.Equal(32, parquet.P_AB_Hash.Length);
                Assert.Equal(AssetType.Texture2DObj, parquet.P_Obj_Type);
                Assert.Equal(parquet.P_File_URL, url);
                Assert.False(parquet.Pb_HasDependancy);
                // The unknown id completes with false and no file URL.
                Assert.False(done[unknown]);
                Assert.Null(unknown.P_File_URL);
            }
        }
    }
}
