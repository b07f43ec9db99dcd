/*
 * Exercises the asset download layer inside a World. WWW2 requests go through the WWWHelp
 * singleton's queue, which starts five of seven bundles in the first frame and the rest later, and
 * which shares one WWW between requests for the same url. Bundle records in World.Manager are
 * counted with RefCount_Up and RefCount_Down and leave the manager when the count falls to zero.
 * DisposeAll and DestoryWWW finish later than they return, so each test waits for both their
 * callback and GetDisposing turning false. WWW3 loads a model from JSON, with its meshes cached in
 * dicMesh, its materials in dicMaterial, and materials arriving after the geometry.
 */
using System.Collections.Generic;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using Xunit;

namespace Tests.Assets
{
    // C17, C18: the download queue, its caches and release; models streamed as JSON meshes and materials.
    public class DownloadTests
    {
        [Fact]
        public void C17_AtMostFiveDownloadsRunAtOnceAndTheRestFollow()
        {
            using (World w = new World())
            {
                string files = "http://" + w.Host.Address + "/files/";
                List<WWW2> queue = new List<WWW2>();
                List<string> done = new List<string>();
                // Seven bundles against a cap of five: after the first frame exactly five have
                // wasLoad set and two still wait. Each callback records its own name, so done
                // reaching seven means every request finished.
                foreach (string name in new[] { "sofa_oak_2", "sofa_oak_3", "sofa_linen", "table_round", "tv_cabinet", "bed_double", "wardrobe" })
                {
                    queue.Add(new WWW2(files + name + ".unity3d", "1", AssetType.GameObj, x => done.Add(name)));
                }
                w.Host.Frames(1);
                Assert.True(WWWHelp.Instance.isLoading);
                Assert.Equal(5, queue.FindAll(x => x.wasLoad).Count);
                w.Until(() => done.Count == 7, "all seven bundles");
                Assert.False(WWWHelp.Instance.isLoadingOrDispoing);
                // The seventh request, queued last, still gets its bundle, and the bundle's first
                // asset carries the file's name.
                Assert.Equal("wardrobe", queue[6].assetBundle.LoadAllAssets()[0].name);

                Object main = WWWHelp.Instance.GetMainAssetsFromBundle(queue[0].assetBundle);
                // A second lookup on the same bundle returns the same object, not a new load.
                Assert.Same(main, WWWHelp.Instance.GetMainAssetsFromBundle(queue[0].assetBundle));
                Assert.True(WWWHelp.IsWebResourceAvailable(files + "house_501.unity3d"));
                Assert.False(WWWHelp.IsWebResourceAvailable(files + "nothing.unity3d"));

                bool disposed = false;
                // DisposeAll returns before it finishes, so isLoadingOrDispoing is already true
                // here and the test waits for the callback and for GetDisposing to clear.
                WWWHelp.Instance.DisposeAll(() => disposed = true);
                Assert.True(WWWHelp.Instance.isLoadingOrDispoing);
                w.Until(() => disposed && !WWWHelp.Instance.GetDisposing(), "everything disposed");
                // Compared with == rather than Assert.Null: a destroyed Object remains a live
                // reference, and only Unity's == operator reports it as null.
                Assert.True(main == null);
                Assert.Null(queue[0].GetWWW());
            }
        }

        [Fact]
        public void C17_TheSameBundleIsDownloadedOnceAndReleasedWhenItsCountReachesZero()
        {
            using (World w = new World())
            {
                string url = "http://" + w.Host.Address + "/files/mat_white_plaster.unity3d";
                List<int> done = new List<int>();
                WWW2 first = new WWW2(url, "1", AssetType.MaterialObj, x => done.Add(1));
                // One frame between the two requests lets the first start, so the second finds its
                // download and shares the same WWW object.
                w.Host.Frames(1);
                WWW2 second = new WWW2(url, "1", AssetType.MaterialObj, x => done.Add(2));
                Assert.Same(first.GetWWW(), second.GetWWW());
                w.Until(() => done.Count == 2, "both requests");

                TbAssetBundleRecord record = new TbAssetBundleRecord(first.assetBundle, url);
                World.Manager.AssetBundleRecords_Add(url, ref record);
                // Two Ups then two Downs: after the first Down the count is one and the record is
                // still found; the second brings it to zero and removes it.
                record.RefCount_Up();
                record.RefCount_Up();
                record.RefCount_Down();
                Assert.Same(record, World.Manager.AssetBundleRecords_Get(url));
                record.RefCount_Down();
                Assert.Null(World.Manager.AssetBundleRecords_Get(url));

                bool destroyed = false;
                WWWHelp.Instance.DestoryWWW(first, () => destroyed = true);
                w.Until(() => destroyed && !WWWHelp.Instance.GetDisposing(), "the download destroyed");
                Assert.Null(second.GetWWW());
            }
        }

        [Fact]
        public void C18_AModelStreamsAsJsonMeshesWithJsonBuiltMaterials()
        {
            using (World w = new World())
            {
                string url = WWWHelp.ResourceIP + "/GameObject/sofa_oak_2.unity3d.json";
                bool loaded = false;
                WWW3 model = new WWW3(url, "h1", x => loaded = true, "sofa_oak_2");
                w.Until(() => loaded, "the model and its collider mesh");
                GameObject go = model.CurrentGameObject;
                Assert.Equal("OnFloor", go.tag);
                Transform body = go.transform.Find("sofa_oak_2_body");
                Assert.Equal(new Vector3(0, 0.4f, 0), body.localPosition);
                // Compared to three decimal places, since an Euler angle read back from a rotation
                // can differ from 90 in its last digits.
                Assert.Equal(90f, body.localEulerAngles.y, 3);
                Assert.NotNull(go.transform.Find("sofa_oak_2_pz").GetComponent<MeshCollider>());
                Renderer r = body.GetComponent<Renderer>();
                // The load callback fires once the model and collider mesh are in; the body's
                // material comes later, so the test waits for the Standard shader before reading
                // it.
                w.Until(() => r.sharedMaterials[0].shader.name == "Standard", "the body's material");
                Material m = r.sharedMaterials[0];
                Assert.Equal(new Color(0.784f, 0.631f, 0.396f, 1f), m.GetColor("_Color"));
                w.Until(() => m.GetTexture("_MainTex") != null, "the main texture");
                Assert.Equal(new Vector2(2, 2), m.GetTextureScale("_MainTex"));

                bool atlas = false;
                MaterialJsonTool.LoadAtlas(() => atlas = true);
                w.Until(() => atlas, "the texture atlas");
                MaterialData parsed = null;
                // Des hands the parsed object to its callback instead of returning it, hence the
                // wait.
                ThreadHelper.Des<MaterialData>("{\"shaderName\":\"Standard\",\"data\":[]}", null, (d, arg) => parsed = d, null);
                w.Until(() => parsed != null, "the deserialised material");
                Assert.Equal("Standard", parsed.shaderName);
                w.Until(() => WWWHelp.Instance.dicMesh.Count == 2, "both meshes cached");
                // The mesh cache is keyed by the part's data url, built from ResourceIP, the
                // model's folder and the part name followed by .child.unity3d.json.data.
                Assert.Same(WWWHelp.Instance.dicMesh[WWWHelp.ResourceIP + "/GameObject/sofa_oak_2/sofa_oak_2_body.child.unity3d.json.data"], body.GetComponent<MeshFilter>().sharedMesh);
                Assert.Empty(w.Errors);

                // A part with two materials, the second cached already and the first still to download: each takes its own slot.
                string cached = new List<string>(WWWHelp.Instance.dicMaterial.Keys).Find(k => k.Contains("/sofa_oak_2_body="));
                Renderer two = new GameObject("two").AddComponent<MeshRenderer>();
                // Both slots start as the unVisibleMat placeholder, which is how the wait below
                // sees the first slot filled.
                two.sharedMaterials = new[] { WWW3.unVisibleMat, WWW3.unVisibleMat };
                // The cached key has the form …/sofa_oak_2_body=<id>_Mat.json, and the id is
                // recovered by splitting at '=' and dropping _Mat.json.
                model.LoadAndParseMaterial(new List<string> { "sofa_linen_body", "sofa_oak_2_body" }, new List<string> { "h2", cached.Split('=')[1].Replace("_Mat.json", "") }, two.transform);
                // The cached material is placed at once, without a wait, as the same object the
                // body uses.
                Assert.Same(m, two.sharedMaterials[1]);
                w.Until(() => two.sharedMaterials[0] != WWW3.unVisibleMat, "the first slot's material");
                Assert.NotSame(m, two.sharedMaterials[0]);
            }
        }
    }
}
