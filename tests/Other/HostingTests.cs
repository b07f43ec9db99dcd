/*
 * Checks what the app's start objects host and set up. It covers the timer, event bus, loader and
 * worker on UIManagerController's object and their removal when that object is destroyed, and a 3D
 * privilege request answered through the event bus. It also covers the HUD button's fade, the
 * scene roots that start hidden, and the normal-map texture extensions, which need no host.
 */
using Network;
using UnityEngine;
using Xunit;

namespace Tests.Other
{
    // H6 global timer, event bus and coroutine hosts; H7 scene roots at start; H8 normal-map helpers.
    public class HostingTests
    {
        [Fact]
        public void UIManagerControllerHostsTheTimerTheBusAndTheWorkerUntilItGoes()
        {
            using (OtherHost h = new OtherHost())
            {
                GameObject host = UIManagerController.Me.gameObject;
                Assert.NotNull(TSingletonX<UtilGlobalTimer>.Me);
                Assert.NotNull(host.GetComponent<ResourceLoader>());
                Assert.Same(host.GetComponent<BackgroundWorker>(), BackgroundWorker.Me);

                object state = null;
                // The handler keeps the payload, so after the request the test sees the open state
                // passed to get_3d_priv come back through the bus.
                TSingletonX<UtilGlobalEvent>.Me.RegisterEvent((int)EVENT_TYPE.THREED_PRIV, o => state = o);
                UIManagerController.Me.get_3d_priv(SceneOpe.diy_project, Scene3D._3dPriv_OpenStates.ShowExtent);
                Assert.True(h.Host.Until(() => state != null));
                Assert.Equal(Scene3D._3dPriv_OpenStates.ShowExtent, state);
                // The reply itself is stored on UtilParam, where its name and its delete flag are
                // read.
                MessageReceive.ret_3d_priv_struct priv = TSingleton<UtilParam>.Me.current_3d_priv;
                Assert.Equal("自定义场景", priv.name);
                Assert.True(priv.delete);

                Scene3D scene = h.ShareScene();
                CanvasGroup hud = scene.transform.Find("HUDButton/HudBtn").GetComponent<CanvasGroup>();
                Assert.Equal(0f, hud.alpha);
                HUDAnimator.Me.ShowOrHide();
                // The bounds allow a fade of roughly a tenth per frame: five frames land between
                // 0.3 and 0.7, fifteen in total reach full opacity, and a second toggle takes it
                // back to zero within fifteen more.
                h.Host.Frames(5);
                Assert.InRange(hud.alpha, 0.3f, 0.7f);
                h.Host.Frames(10);
                Assert.True(hud.alpha >= 1f);
                HUDAnimator.Me.ShowOrHide();
                h.Host.Frames(15);
                Assert.True(hud.alpha <= 0f);

                Object.Destroy(host);
                // Destroy takes effect at the end of the frame, so one frame runs before the
                // singletons are expected to be gone.
                h.Host.Frames(1);
                Assert.Null(TSingletonX<UtilGlobalTimer>.Me);
                Assert.Null(TSingletonX<UtilGlobalEvent>.Me);
            }
        }

        [Fact]
        public void SceneRootsAreHiddenAtStart()
        {
            using (OtherHost h = new OtherHost())
            {
                // roots and the sceneobj verb set up the scene, and Place returns the root objects
                // by path. One frame lets their start code hide them and register them with Util.
                Program.Execute("roots");
                Program.Execute("sceneobj Road RoadDirection");
                GameObject world = Program.Place("WorldRoot");
                GameObject entityRoot = Program.Place("EntityRoot");
                h.Host.Frames(1);

                Assert.False(world.activeSelf);
                Assert.False(entityRoot.activeSelf);
                Assert.Same(world, Util.MainRootObj);
                Assert.Same(entityRoot, Util.EntityRoot);
                Assert.NotNull(EntityManager.Me);
                Assert.NotNull(WorldRootController.Me);
                GameObject quad = GameObject.Find("Quad");
                // The Quad found by name has been scaled to 0.8 on x and y and has no
                // MeshRenderer.
                Assert.Equal(new Vector3(0.8f, 0.8f, 1f), quad.transform.localScale);
                Assert.Null(quad.GetComponent<MeshRenderer>());

            }
        }

        [Fact]
        public void NormalMapHelpersMakeNewTextures()
        {
            // the source is an image read in: its PNG's pixels decoded, as the user's image file is
            Texture2D drawn = new Texture2D(3, 1, TextureFormat.ARGB32, false);
            drawn.SetPixel(0, 0, new Color(0f, 0f, 0f, 1f));
            // The pixels are black, (0.6, 0.2, 0) with grayscale 0.299·0.6 + 0.587·0.2 ≈ 0.297,
            // and white. They pass through PNG encoding as a loaded image's would, and LoadImage
            // resizes the 2×2 texture to 3×1.
            drawn.SetPixel(1, 0, new Color(0.6f, 0.2f, 0f, 1f));
            drawn.SetPixel(2, 0, new Color(1f, 1f, 1f, 1f));
            Texture2D source = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            source.LoadImage(drawn.EncodeToPNG());

            Texture2D bump = source.NormalMap(2f);
            Assert.NotSame(source, bump);
            Color middle = bump.GetPixel(1, 0);
            // Red carries the horizontal slope: neighbour grayscales 0 and 1 times strength 2 give
            // 0 − 2, then (x + 1) · 0.5 gives −0.5. A single row has no vertical slope, so green
            // is 0.5.
            Assert.Equal(((0f - 2f) + 1f) * 0.5f, middle.r, 4);
            Assert.Equal(0.5f, middle.g, 4);
            Assert.Equal(1f, middle.b, 4);
            // At the left edge the left term is 2, that is grayscale 1 times strength 2, and the
            // right neighbour is the middle pixel: (2 − 0.297·2 + 1) · 0.5 ≈ 1.2.
            Assert.Equal(bump.GetPixel(0, 0).r, ((2f - source.GetPixel(1, 0).grayscale * 2f) + 1f) * 0.5f, 4);
            // Strengths 10 and 50 give the same middle pixel, so raising the strength past 10 no
            // longer changes it.
            Assert.Equal(source.NormalMap(50f).GetPixel(1, 0), source.NormalMap(10f).GetPixel(1, 0));

            Color swizzled = source.NormalMap().GetPixel(1, 0);
            // Without a strength the pixel is rearranged instead: source (0.6, 0.2, 0, 1) gets red
            // 0, keeps its green, gets blue 0, and its old red moves to alpha.
            Assert.Equal(new Color(0f, 0.2f, 0f, 0.6f), swizzled);

            Texture2D unity = source.NormalMapToUnityFormat();
            // The Unity form copies green into red, green and blue, moves red into alpha, and has
            // a single mip level.
            Assert.Equal(new Color(0.2f, 0.2f, 0.2f, 0.6f), unity.GetPixel(1, 0));
            Assert.Equal(1, unity.mipmapCount);
        }
    }
}
