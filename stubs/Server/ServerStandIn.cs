// Stand-in for the app's HTTP server (not rebuilt): listens on 127.0.0.1 only, reads the `act` from the query string,
// the form (urlencoded or multipart) or a JSON body, and answers {"error": ..., "result": ...} in the shapes the client
// parses, from the JSON data under Data/ (loaded per start and kept in memory, so writes show in later reads).
// Bundles and images are blank placeholders served under /files/<name>; every URL handed out points at this server.
// This file: listener, request parsing, sessions, paging and file serving. The act table is in Acts.cs.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace StandInServer
{
    public sealed partial class ServerStandIn
    {
        const int PageSize = 3;
        static readonly JsonSerializerOptions JsonOpts = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly Regex FileName = new Regex(@"^[\w\-.]+\.(png|jpg|unity3d|html)$");
        static readonly string[] NotPaged = { "act", "msgid", "session_id", "authCode", "page" };
        // A 1x1 white PNG: every image the server hands out.
        static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        readonly HttpListener _listener = new HttpListener();
        readonly object _gate = new object();
        readonly JsonObject _db = new JsonObject();
        readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();
        readonly Dictionary<string, byte[]> _uploads = new Dictionary<string, byte[]>();
        // Payments are made outside the app (a payment service, not rebuilt): none is paid unless a test says so.
        readonly HashSet<string> _paid = new HashSet<string>();
        readonly Dictionary<string, Func<Req, JsonNode>> _acts;
        int _counter, _houseRand;

        public int Port { get; private set; }
        public string BaseUrl { get; private set; }
        public Action<string> Log { get; set; }

        ServerStandIn()
        {
            _acts = ActTable();
        }

        public static ServerStandIn Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var server = new ServerStandIn { Port = port, BaseUrl = "http://127.0.0.1:" + port + "/" };
            server.LoadData();
            server._listener.Prefixes.Add(server.BaseUrl);
            server._listener.Start();
            Task.Run(server.Serve);
            return server;
        }

        public void MarkPaid(string payNumber)
        {
            lock (_gate)
            {
                _paid.Add(payNumber);
            }
        }

        public void Stop()
        {
            _listener.Close();
        }

        void LoadData()
        {
            var asm = typeof(ServerStandIn).Assembly;
            foreach (string name in asm.GetManifestResourceNames().Where(n => n.EndsWith(".json")))
            {
                using (var stream = asm.GetManifestResourceStream(name))
                {
                    var file = JsonNode.Parse(stream).AsObject();
                    foreach (string key in file.Select(kv => kv.Key).ToList())
                    {
                        var value = file[key];
                        file.Remove(key);
                        _db[key] = value;
                    }
                }
            }
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                int files = path.IndexOf("/files/", StringComparison.Ordinal);
                byte[] body;
                string type;
                if (files >= 0)
                {
                    (body, type) = ServeFile(Uri.UnescapeDataString(path.Substring(files + 7)));
                }
                else if (path.StartsWith("/GameObject/") || path.StartsWith("/Materials/"))
                {
                    (body, type) = ServeModel(Uri.UnescapeDataString(path));
                }
                else
                {
                    var req = new Req(ctx.Request);
                    lock (_gate)
                    {
                        (body, type) = Answer(req);
                    }
                }
                if (body == null)
                {
                    res.StatusCode = 404;
                    (body, type) = (Array.Empty<byte>(), "text/plain");
                }
                res.ContentType = type;
                res.ContentLength64 = body.Length;
                if (ctx.Request.HttpMethod != "HEAD")
                {
                    res.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (Exception e)
            {
                Log?.Invoke("[server] " + e.Message);
                res.StatusCode = 500;
            }
            finally
            {
                try { res.Close(); } catch (Exception) { }
            }
        }

        (byte[], string) Answer(Req r)
        {
            string act = r.P("act") ?? "";
            string error = "0", message = null;
            JsonNode result;
            try
            {
                if (!_acts.TryGetValue(act, out var handler))
                {
                    throw new ApiError("2004", "unknown act: " + act);
                }
                if (act != "app_login")
                {
                    r.Session = CheckSession(r);
                }
                // A captcha here is always the same blank PNG, so it holds no code to read, unlike
                // a real captcha image.
                if (act == "get_captcha")
                {
                    return (Png, "image/png");
                }
                result = handler(r);
            }
            catch (ApiError e)
            {
                (error, message, result) = (e.Code, e.Message, "");
            }
            catch (Exception e)
            {
                (error, message, result) = ("1002", e.Message, "");
            }
            var reply = new JsonObject { ["error"] = error, ["result"] = Urls(result) };
            if (message != null)
            {
                reply["message"] = message;
            }
            Log?.Invoke("[server] " + act + " -> " + error + (message != null ? " (" + message + ")" : ""));
            return (Encoding.UTF8.GetBytes(reply.ToJsonString(JsonOpts)), "application/json; charset=utf-8");
        }

        Session CheckSession(Req r)
        {
            if (!_sessions.TryGetValue(r.P("session_id") ?? "", out var s))
            {
                throw new ApiError("2005", "session_id incorrect");
            }
            string auth = r.P("authCode");
            if (!string.IsNullOrEmpty(auth) && auth != Md5(r.P("msgid") + s.AuthKey))
            {
                throw new ApiError("2006", "authCode incorrect");
            }
            return s;
        }

        // Copies a reply and turns bare file names ("goods_101.png", "house_501.unity3d") into this server's URLs.
        JsonNode Urls(JsonNode n)
        {
            switch (n)
            {
                case JsonObject o:
                    var copy = new JsonObject();
                    foreach (var kv in o)
                    {
                        copy[kv.Key] = Urls(kv.Value);
                    }
                    return copy;
                case JsonArray a:
                    return new JsonArray(a.Select(Urls).ToArray());
                case JsonValue v when v.TryGetValue(out string s) && FileName.IsMatch(s):
                    return BaseUrl + "files/" + s;
                default:
                    return n?.DeepClone();
            }
        }

        // Bundles are text files listing their assets (the format is in stubs/UnityEngine/Engine/Assets.cs): a house its scene
        // path and the scene's objects (rooms, doors, layout markers), a product its prefab and the prefab's parts, a
        // wall/floor bundle its material or texture; images are a blank PNG.
        (byte[], string) ServeFile(string name)
        {
            string ext = Path.GetExtension(name), asset = Path.GetFileNameWithoutExtension(name);
            var lines = new List<string>();
            lock (_gate)
            {
                if (_uploads.TryGetValue(name, out var uploaded))
                {
                    return (uploaded, name.EndsWith(".html") ? "text/html" : "application/octet-stream");
                }
                if (ext == ".unity3d")
                {
                    var house = Find("houses", "ab", asset);
                    var goods = Find("goods", "ab", asset);
                    var ab = Find("abs", "ab", asset);
                    if (house == null && goods == null && ab == null)
                    {
                        return (null, null);
                    }
                    string type = S(ab, "type");
                    lines.Add(house != null ? "Assets/Scenes/" + asset + ".unity" : goods != null ? asset + ".prefab" + Prefab(goods) : asset + (type == "Texture2D" ? ".png" : ".mat"));
                    lines.AddRange((house?["scene_objects"]?.AsArray() ?? new JsonArray()).Select(o => S(o)));
                    lines.AddRange((goods?["model"]?.AsArray() ?? (goods != null ? new JsonArray(Body(goods)) : new JsonArray())).Select(part => asset + "/" + S(part)));
                    lines.AddRange((goods?["deps"]?.AsArray() ?? new JsonArray()).SelectMany(d => d["targets"].AsArray()).Select(t => S(t, "Struct_Path"))
                        .Where(path => !lines.Any(l => l.Split('|')[0] == path)));
                }
            }
            if (ext == ".unity3d")
            {
                return (Encoding.UTF8.GetBytes(string.Join("\n", lines) + "\n"), "application/octet-stream");
            }
            return (ext == ".png" || ext == ".jpg") && HoldsImage(name) ? (Png, "image/png") : (null, null);
        }

        // A product prefab's root carries its placement tag and no mesh: its meshes are parts below it, the goods' "model" parts
        // or else one body.
        static string Prefab(JsonNode goods)
        {
            string tag = S(goods, "tag");
            return "|Default" + (tag.Length > 0 ? "|tag=" + tag : "") + "|empty";
        }

        // A product's body: a box of the goods' size (length x depth x height in mm) standing on its pivot, or hanging below
        // it for a ceiling product.
        static string Body(JsonNode goods)
        {
            double[] mm = S(goods, "goods_size").Split('x').Select(double.Parse).ToArray();
            double y = S(goods, "tag") == "OnCeiling" ? -mm[2] / 2000 : mm[2] / 2000;
            return FormattableString.Invariant($"body|Default|mesh=0,{y},0,{mm[0] / 1000},{mm[2] / 1000},{mm[1] / 1000}");
        }

        // The asset server's streamed models (WWWHelp.ResourceIP): a product's model JSON (a mesh and its collider mesh, their
        // poses and materials), each mesh's data and the textures (blank placeholders), a material's JSON, the texture atlas.
        (byte[], string) ServeModel(string path)
        {
            var model = Regex.Match(path, @"^/GameObject/([\w\-]+)\.unity3d\.json$");
            var material = Regex.Match(path, @"^/Materials/material/([\w\-]+)=(\w+)_Mat\.json$");
            JsonNode json = null;
            if (model.Success)
            {
                string ab = model.Groups[1].Value;
                lock (_gate)
                {
                    if (Find("goods", "ab", ab) == null)
                    {
                        return (null, null);
                    }
                }
                JsonNode V(double x, double y, double z) => new JsonObject { ["x"] = x, ["y"] = y, ["z"] = z };
                json = new JsonObject
                {
                    ["name"] = ab, ["Tag"] = "OnFloor", ["layer"] = 0, ["MeshesName"] = new JsonArray(ab + "_body", ab + "_pz"),
                    ["Transforms"] = new JsonArray(new JsonArray(V(0, 0.4, 0), V(0, 90, 0), V(1, 1, 1)), new JsonArray(V(0, 0, 0), V(0, 0, 0), V(1, 1, 1))),
                    ["Materials"] = new JsonArray(new JsonArray(ab + "_body"), new JsonArray("Null")),
                    ["MaterialsHash"] = new JsonArray(new JsonArray(Md5(ab).Substring(0, 8)), new JsonArray("")),
                };
            }
            else if (material.Success)
            {
                json = new JsonObject
                {
                    ["shaderName"] = "Standard", ["unityVersion"] = "5.6.0", ["texture"] = "", ["version"] = "1",
                    ["data"] = new JsonArray(
                        new JsonObject { ["type"] = 0, ["name"] = "_Color", ["value"] = "RGBA(0.784, 0.631, 0.396, 1.000)" },
                        new JsonObject { ["type"] = 2, ["name"] = "_Glossiness", ["value"] = "0.5" },
                        new JsonObject { ["type"] = 4, ["name"] = "_MainTex", ["value"] = material.Groups[1].Value + " (UnityEngine.Texture2D)", ["hash"] = material.Groups[2].Value,
                            ["Offset"] = new JsonObject { ["x"] = 0, ["y"] = 0 }, ["Scale"] = new JsonObject { ["x"] = 2, ["y"] = 2 } }),
                };
            }
            else if (path.StartsWith("/Materials/altas/") && path.EndsWith("=rects.json"))
            {
                json = new JsonObject();
            }
            if (json != null)
            {
                return (Encoding.UTF8.GetBytes(json.ToJsonString(JsonOpts)), "application/json; charset=utf-8");
            }
            if (path.EndsWith(".child.unity3d.json.data"))
            {
                return (Encoding.UTF8.GetBytes("mesh"), "application/octet-stream");
            }
            return path.EndsWith(".jpg") || path.EndsWith(".png") ? (Png, "image/png") : (null, null);
        }

        JsonObject Page(Req r, IEnumerable<JsonNode> items, string listKey)
        {
            var all = items.ToList();
            int page = int.TryParse(r.P("page"), out int p) && p > 0 ? p : 1;
            int pages = Math.Max(1, (all.Count + PageSize - 1) / PageSize);
            if (page > pages)
            {
                throw new ApiError("2004", "no more pages");
            }
            return new JsonObject
            {
                ["prev_page"] = page > 1 ? PageUrl(r, page - 1) : "",
                ["next_page"] = page < pages ? PageUrl(r, page + 1) : "",
                ["count"] = all.Count,
                ["remain_count"] = Math.Max(0, all.Count - page * PageSize),
                ["remain_page"] = pages - page,
                [listKey] = new JsonArray(all.Skip((page - 1) * PageSize).Take(PageSize).Select(n => n.DeepClone()).ToArray()),
            };
        }

        // A page link is the query after the API address, with the act and its filters; the client adds its session parameters.
        static string PageUrl(Req r, int page)
        {
            var sb = new StringBuilder("?act=").Append(r.P("act"));
            foreach (string key in r.Query.AllKeys.Where(k => k != null && !NotPaged.Contains(k)))
            {
                sb.Append('&').Append(key).Append('=').Append(HttpUtility.UrlEncode(r.Query[key]));
            }
            return sb.Append("&page=").Append(page).ToString();
        }

        static string Md5(string s)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
        }

        static string Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();

        sealed class Session
        {
            public string Id, AuthKey, MsgId, UserId;
            public int Fails;
        }

        sealed class ApiError : Exception
        {
            public readonly string Code;

            public ApiError(string code, string message) : base(message)
            {
                Code = code;
            }
        }

        sealed class Req
        {
            public NameValueCollection Query, Form = new NameValueCollection();
            public JsonObject Json;
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
            public Session Session;

            public Req(HttpListenerRequest hr)
            {
                int q = hr.RawUrl.IndexOf('?');
                Query = HttpUtility.ParseQueryString(q >= 0 ? hr.RawUrl.Substring(q + 1) : "");
                var ms = new MemoryStream();
                hr.InputStream.CopyTo(ms);
                byte[] body = ms.ToArray();
                string ct = hr.ContentType ?? "";
                if (body.Length == 0)
                {
                    return;
                }
                if (ct.Contains("multipart/form-data"))
                {
                    ParseMultipart(body, ct.Substring(ct.IndexOf("boundary=", StringComparison.Ordinal) + 9).Trim('"'));
                }
                else if (ct.Contains("x-www-form-urlencoded") && body[0] != (byte)'{')
                {
                    Form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
                }
                else
                {
                    try { Json = JsonNode.Parse(Unpack(body)) as JsonObject; } catch (JsonException) { }
                }
            }

            public string P(string key)
            {
                return Query[key] ?? Form[key] ?? (Json?[key] is JsonValue v ? v.ToString() : null);
            }

            void ParseMultipart(byte[] body, string boundary)
            {
                byte[] sep = Encoding.ASCII.GetBytes("--" + boundary);
                int pos = IndexOf(body, sep, 0);
                while (pos >= 0)
                {
                    int start = pos + sep.Length + 2;
                    int next = IndexOf(body, sep, start);
                    int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                    if (next < 0 || headEnd < 0 || headEnd > next)
                    {
                        break;
                    }
                    string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                    byte[] data = body[(headEnd + 4)..(next - 2)];
                    string name = Regex.Match(head, "\\bname=\"([^\"]*)\"").Groups[1].Value;
                    if (head.Contains("filename="))
                    {
                        Files[name] = data;
                    }
                    else
                    {
                        Form[name] = Encoding.UTF8.GetString(data);
                    }
                    pos = next;
                }
            }

            static int IndexOf(byte[] hay, byte[] needle, int from)
            {
                for (int i = Math.Max(0, from); i <= hay.Length - needle.Length; i++)
                {
                    if (hay.AsSpan(i, needle.Length).SequenceEqual(needle))
                    {
                        return i;
                    }
                }
                return -1;
            }

            // A JSON body, or one the client compressed (up_work_json&zip=1): base64 of gzip, optionally after a 4-byte length.
            static string Unpack(byte[] body)
            {
                string text = Encoding.UTF8.GetString(body).Trim();
                if (text.StartsWith("{"))
                {
                    return text;
                }
                byte[] raw;
                try { raw = Convert.FromBase64String(text); } catch (FormatException) { raw = body; }
                var readers = new Func<Stream, Stream>[]
                {
                    s => new GZipStream(s, CompressionMode.Decompress),
                    s => { s.Position = 4; return new GZipStream(s, CompressionMode.Decompress); },
                    s => new ZLibStream(s, CompressionMode.Decompress),
                    s => new DeflateStream(s, CompressionMode.Decompress),
                };
                foreach (var open in readers)
                {
                    try
                    {
                        using (var reader = new StreamReader(open(new MemoryStream(raw))))
                        {
                            string unpacked = reader.ReadToEnd().Trim();
                            if (unpacked.StartsWith("{"))
                            {
                                return unpacked;
                            }
                        }
                    }
                    catch (Exception) { }
                }
                return text;
            }
        }
    }
}
