/*
 * Covers four channels of the app against a Host. Message.SendCommand's callback receives either a
 * typed reply or an ErrType. The RCD feature table is read from a gb2312 CSV and then from a
 * packaged binary that Program.Start loads. HttpHelper caches images under
 * Application.persistentDataPath, and TbUtils helps with colours, joined strings and bundle
 * dependency JSON. Download sends one HttpHelper request and waits in host.Until for its callback.
 * The cache rules test serves files from its own HttpListener on a free loopback port, answering
 * according to the folder in the path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Network;
using Oblavel;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Tests.Bridge
{
    // B3 the generic act channel, B29 the feature table, B30 the image cache, B31 the reply helpers.
    public class ChannelTests
    {
        [Fact]
        public void B3_GenericActChannelWithTypedReplies()
        {
            using (Host host = new Host())
            {
                Kit.Start(host);
                UIManagerController ui = UIManagerController.Me;
                host.Frames(1);
                // Cleared first, so the wait below is met only by the reply to this request and
                // not by one left from earlier.
                TSingleton<UtilParam>.Me.current_3d_priv = null;
                // The reply is stored in the UtilParam singleton rather than passed to a callback.
                ui.get_3d_priv(SceneOpe.brands_project, Scene3D._3dPriv_OpenStates.ShowInScene);
                Assert.True(host.Until(() => TSingleton<UtilParam>.Me.current_3d_priv != null));
                MessageReceive.ret_3d_priv_struct priv = TSingleton<UtilParam>.Me.current_3d_priv;
                Assert.Equal(new object[] { "品牌", false, true }, new object[] { priv.name, priv.save, priv.add_cart });

                object sizes = null, error = null;
                // One command is named by enum, one by raw string. The first gets a typed array;
                // the second, with an unknown name, gets the ErrType ParamsIncorrect in the same
                // callback slot.
                TSingleton<Message>.Me.SendCommand(NetWorkMessageEvent.find_group_goods, HttpSendType.Get, new Dictionary<string, string> { { "goods_id", "102" } }, d => sizes = d);
                TSingleton<Message>.Me.SendCommand("_3d_priv", HttpSendType.Get, new Dictionary<string, string> { { "name", "none" } }, d => error = d);
                Assert.True(host.Until(() => sizes != null && error != null));
                Assert.Equal(new[] { "2000x900x850", "2600x900x850" }, Array.ConvertAll((MessageReceive.ret_find_group_goods_list_struct[])sizes, s => s.goods_size));
                Assert.Equal(TbAbsoluteData.ErrType.ParamsIncorrect, error);
            }
        }

        [Fact]
        public void B29_FeatureTableFromTheCsvAndFromThePackage()
        {
            using (Host host = new Host())
            {
                // A fresh folder per run, with persistentDataPath inside it, so files from other
                // tests are not seen.
                string root = Path.Combine(Path.GetTempPath(), "apptests", Guid.NewGuid().ToString("N"));
                Application.persistentDataPath = Path.Combine(root, "files");
                Directory.CreateDirectory(Path.Combine(root, "editordata", "csv"));
                // Without this provider .NET Core has no gb2312 encoding and GetEncoding throws.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                // The file has a header row, a row of display names and three records. The display
                // row is skipped, so 名称 finds no record below, and records are looked up by the
                // name column.
                File.WriteAllText(Path.Combine(root, "editordata", "csv", "OpenAuthority.csv"),
                    "recommend,brand,diy,name\r\n推荐,品牌,自定义,名称\r\n1,0,0,推荐方案\r\n0,1,0,品牌\r\n1,1,1,自定义场景\r\n", Encoding.GetEncoding("gb2312"));
                string cwd = Directory.GetCurrentDirectory();
                try
                {
                    // The CSV sits under root/editordata/csv and root is made the current
                    // directory for the load, then restored in finally.
                    Directory.SetCurrentDirectory(root);
                    RCD.LoadAllTextFile();
                }
                finally
                {
                    Directory.SetCurrentDirectory(cwd);
                }
                // The row 0,1,0,品牌 reads back as recommend false, brand true, diy false.
                Assert.Equal(new[] { false, true, false }, new[] { RCD.get_authority("品牌").recommend, RCD.get_authority("品牌").brand, RCD.get_authority("品牌").diy });
                Assert.Null(RCD.get_authority("名称"));

                // The build step: the table's package among the app's assets (SaveToFile makes its folder).
                DataPackage package = new DataPackage(DataPackage.CompressMode.GZip);
                package.WriteDataBlock(RecordAccess.WriteToMemory(RCD.m_authority.Values), "OpenAuthority");
                string packed = RCD.filepath.Replace("jar:file://", "").Replace("!/assets", "/StreamingAssets") + RCD.binaryPackagePath;
                package.SaveToFile(packed);
                try
                {
                    // The app's start: UIManagerController loads the table.
                    RCD.m_authority.Clear();
                    Program.Start(host.Address, false);
                    Assert.True(host.Until(() => RCD.get_authority("自定义场景") != null));
                }
                finally
                {
                    // Deleted in finally so app starts in other tests do not load this package.
                    File.Delete(packed);
                }
                Assert.True(RCD.get_authority("自定义场景").diy);
                // All three records come back, the package holding what the CSV held.
                Assert.Equal(3, RCD.m_authority.Count);
            }
        }

        [Fact]
        public void B30_CachedImageDownload()
        {
            using (Host host = new Host())
            {
                string url = "http://" + host.Address + "/files/goods_101.png";
                HTTPResponse2 first = Download(host, url);
                Assert.True(first.IsSuccess);
                // The first four bytes are the PNG signature.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, first.Data[..4]);
                // Cached under the url's GetHashCode plus .jpg; string hashes vary between .NET
                // processes, so this name only holds within one run.
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, url.GetHashCode() + ".jpg")));
                HTTPResponse2 cached = Download(host, url);
                // The repeat answers success with the same bytes.
                Assert.Equal(new object[] { true, first.Data }, new object[] { cached.IsSuccess, cached.Data });
                HTTPResponse2 none = Download(host, "http://" + host.Address + "/files/missing.png");
                Assert.Equal(new object[] { false, null }, new object[] { none.IsSuccess, none.Data });
            }
        }

        // The image cache's rules, against a file server of the test's own: one file name in two folders is two files; a GET
        // that fails after the HEAD answered, and a body cut off midway, answer a failure and leave nothing cached, so the
        // next request downloads the file whole.
        [Fact]
        public void B30_Rules_SameNameInTwoFoldersFailedGetCutOffBody()
        {
            // Port 0 lets the system pick a free port; the probe stops so HttpListener can bind
            // it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string at = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            using (Host host = new Host())
            using (HttpListener files = new HttpListener())
            {
                files.Prefixes.Add(at);
                files.Start();
                // Only the first /cut/ GET is aborted: cuts-- > 0 is true at 1 and false from then
                // on.
                int cuts = 1;
                Task.Run(() =>
                {
                    while (files.IsListening)
                    {
                        try
                        {
                            HttpListenerContext ctx = files.GetContext();
                            HttpListenerResponse res = ctx.Response;
                            string path = ctx.Request.Url.AbsolutePath;
                            // /b/ serves 4,5,6 and every other folder 1,2,3, so the two pic.png
                            // files differ by content.
                            byte[] body = path.StartsWith("/b/") ? new byte[] { 4, 5, 6 } : new byte[] { 1, 2, 3 };
                            bool get = ctx.Request.HttpMethod == "GET";
                            // Only a GET under /fail/ gets 500; any other request is answered 200
                            // with the announced length.
                            res.StatusCode = get && path.StartsWith("/fail/") ? 500 : 200;
                            // /cut/ announces 6 bytes though the body is 3.
                            res.ContentLength64 = path.StartsWith("/cut/") ? 6 : body.Length;
                            if (get && res.StatusCode == 200)
                            {
                                res.OutputStream.Write(body, 0, body.Length);
                                if (path.StartsWith("/cut/") && cuts-- > 0)
                                {
                                    // Flushing and pausing sends the first three bytes before
                                    // Abort breaks the connection.
                                    res.OutputStream.Flush();
                                    Thread.Sleep(100);
                                    res.Abort();
                                    continue;
                                }
                                // The rest of the announced length: 6 − 3 = 3 more bytes for
                                // /cut/, giving 1,2,3,1,2,3, and none for other folders.
                                res.OutputStream.Write(body, 0, (int)res.ContentLength64 - body.Length);
                            }
                            res.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                });

                // Order matters: the first /cut/ request meets the abort and the second gets the
                // whole body.
                Assert.Equal(new byte[] { 1, 2, 3 }, Download(host, at + "a/pic.png").Data);
                Assert.Equal(new byte[] { 4, 5, 6 }, Download(host, at + "b/pic.png").Data);
                HTTPResponse2 failed = Download(host, at + "fail/pic.png");
                Assert.Equal(new object[] { false, null }, new object[] { failed.IsSuccess, failed.Data });
                HTTPResponse2 cut = Download(host, at + "cut/pic.png");
                Assert.Equal(new object[] { false, null }, new object[] { cut.IsSuccess, cut.Data });
                HTTPResponse2 whole = Download(host, at + "cut/pic.png");
                Assert.Equal(new object[] { true, new byte[] { 1, 2, 3, 1, 2, 3 } }, new object[] { whole.IsSuccess, whole.Data });
            }
        }

        static HTTPResponse2 Download(Host host, string url)
        {
            HTTPResponse2 got = null;
            // Send starts the request and the callback comes later, so the helper blocks in
            // host.Until and fails the test if it never comes.
            new HttpHelper(url, (helper, res) => got = res).Send();
            Assert.True(host.Until(() => got != null));
            return got;
        }

        [Fact]
        public void B31_ServerReplyHelpers()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.Start(host);
                Color natural = TbUtils.HexToColor("C8A165");
                // C8, A1 and 65 are 200, 161 and 101, matching the Color32. ColorToHex gives back
                // the same upper-case text, and an empty string yields white.
                Assert.Equal(new object[] { (Color)new Color32(200, 161, 101, 255), "C8A165", Color.white }, new object[] { natural, TbUtils.ColorToHex(natural), TbUtils.HexToColor("") });
                // ConcatStringArrayWith encodes each item first, a space becoming +, whatever the
                // separator; the NoEncoding form keeps the space.
                Assert.Equal("a+b,c", new[] { "a b", "c" }.ConcatStringArrayWith(","));
                Assert.Equal("a+b;c", new[] { "a b", "c" }.ConcatStringArrayWith(";"));
                Assert.Equal("a b;c", new[] { "a b", "c" }.ConcatStringArrayNoEncodingWith(";"));

                // The design work comes as a JSON string at index 3 and is parsed here.
                JSONNode work = JSONNode.Parse((string)Kit.Call(host, "_onGet_DesignWork_3DScene_Data_Json", () => bridge.Tb_Get_DesignWork_3DScene_Data("31"))[3]);
                TbEmptyScene_UseBund_Depend_Obj used = TbUtils.Get_UseBund_DepObj(work["empty_scene"]["used_bunds"])[0];
                TbAssetBundle_Depend_Target wall = used.P_TargetGroup_Obj.P_TargetGrp[0];
                Assert.Equal(new object[] { "1002", "house_501/Rooms/Living/Wall", 2f }, new object[] { used.P_DepBundleId, wall.P_Struct_Path, wall.P_MattUvInfo.TileX });
                // A key that is absent gives null, not an empty array.
                Assert.Null(TbUtils.Get_UseBund_DepObj(work["empty_scene"]["no_such_list"]));

                TbAbRelationNode[] tree = TbUtils.GetAbRelationNodeArray(JSONNode.Parse("[{\"id\":\"1\",\"name\":\"Wall\",\"s_list\":[{\"id\":\"11\",\"name\":\"Paint\"}]}]"));
                // Each sub node links back to the very node that holds it.
                Assert.Same(tree[0], tree[0].P_SubNode[0].P_ParentNode);
            }
        }
    }
}
