// The start: a console program that plays the host's part (Unity's player and the native app around it), and no more.
// It starts the server stand-in on loopback (unless --server host:port is given), creates the app's start objects as the
// first scene would hold them, points the app's server settings at the server, runs frames in real time and reads
// commands from standard input:
//   Object Method [arg]        UnitySendMessage, as the native app sends it
//   Object.Method(arg, ...)    calls a public method of a component of that object with literal arguments (see Convert)
//   Object.Member              prints a field or property of a component of that object
//   frames N | quit
//   <verb> [args]              a host verb (a device or the native side acting), written as `static void Verb_<verb>(string args)`
//                              in a partial file of this class beside it
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Threading;
using StandInServer;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Program
{
    // The components that the first scene holds: the native app addresses them by name, or the app reaches them as singletons.
    static readonly string[][] StartObjects =
    {
        new[] { "UIManagerController", "UIManagerController" },
        new[] { "TbAssetsManager", "Oblavel.AssetBundleManager.TbAssetsManager" },
        new[] { "WWWHelp", "WWWHelp" },
        new[] { "TbHomeBarNativeObj", "Oblavel.HomeBarNative.TbHomeBarNativeObj" },
        new[] { "TbUCamObject", "Oblavel.TbUCamObj" },
        new[] { "OblavelEMObject", "Oblavel.OblavelEMObject" },
        new[] { "TbServerBridge", "Oblavel.TbServerBridge" },
    };

    // The app's server address settings: static members or methods of the start components that take "host:port".
    static readonly string[][] ServerSettings =
    {
        new[] { "Oblavel.TbServerBridge", "Set_ServerIp" },
        new[] { "WWWHelp", "ResourceIP", "http://" },
        new[] { "Assets.Scripts.Common.BaseConfig", "Ip", "http://" },
        new[] { "Assets.Scripts.Common.BaseConfig", "ServerAddress" },
    };

    static readonly Assembly App = typeof(Oblavel.RequestState).Assembly;
    static readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
    static bool s_InputClosed;

    public static int Main(string[] args)
    {
        string server = null;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--server")
            {
                server = args[i + 1];
            }
        }
        ServerStandIn standIn = null;
        if (server == null)
        {
            standIn = ServerStandIn.Start(0);
            server = "127.0.0.1:" + standIn.Port;
        }
        Console.WriteLine("[player] server " + server);

        Start(server, true);
        if (Array.IndexOf(args, "--ui") >= 0 && Array.IndexOf(args, "--ui") + 1 < args.Length)
        {
            Execute("ui " + args[Array.IndexOf(args, "--ui") + 1]);
        }
        new Thread(ReadInput) { IsBackground = true }.Start();
        while (true)
        {
            string line;
            if (Lines.TryDequeue(out line))
            {
                if (!Run(line.Trim()))
                {
                    break;
                }
                continue;
            }
            if (s_InputClosed || EngineLoop.QuitRequested)
            {
                break;
            }
            Frame();
        }
        EngineLoop.SendApplicationQuit();
        if (standIn != null)
        {
            standIn.Stop();
        }
        return 0;
    }

    // The first scene's start objects, and the app's server settings pointed at the server ("host:port"); the tests start
    // the app through it too, without printing the events.
    public static void Start(string server, bool printEvents)
    {
        foreach (string[] start in StartObjects)
        {
            Type type = App.GetType(start[1]);
            if (type == null)
            {
                continue;
            }
            // An object already made by another start object's Awake (a spawning singleton) is not made twice.
            Component c = Object.FindObjectOfType(type) as Component ?? new GameObject(start[0]).AddComponent(type);
            Object.DontDestroyOnLoad(c.gameObject);
            if (printEvents)
            {
                PrintEvents(type, c);
            }
        }
        foreach (string[] setting in ServerSettings)
        {
            Apply(App.GetType(setting[0]), setting[1], (setting.Length > 2 ? setting[2] : "") + server);
        }
    }

    static void ReadInput()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Lines.Enqueue(line);
        }
        s_InputClosed = true;
    }

    static void Frame()
    {
        EngineLoop.Step(1f / 60f);
        Thread.Sleep(16);
    }

    static bool Run(string line)
    {
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return true;
        }
        Console.WriteLine("> " + line);
        try
        {
            return Execute(line);
        }
        catch (Exception e)
        {
            Console.WriteLine("[player] " + e.GetType().Name + ": " + e.Message);
        }
        return true;
    }

    // One command line, as Run takes it; what goes wrong is thrown (the tests run the Player's verbs through it).
    public static bool Execute(string line)
    {
        try
        {
            if (line == "quit")
            {
                return false;
            }
            if (line.StartsWith("frames "))
            {
                int n = int.Parse(line.Substring(7).Trim());
                for (int i = 0; i < n; i++)
                {
                    Frame();
                }
                return true;
            }
            string word = line.Split(' ')[0];
            MethodInfo verb = typeof(Program).GetMethod("Verb_" + word, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
            if (verb != null)
            {
                verb.Invoke(null, new object[] { line.Substring(word.Length).Trim() });
                return true;
            }
            // an object's path in quotes may hold spaces and dots: "Scroll View/Viewport".content
            int close = line.StartsWith("\"") ? line.IndexOf('"', 1) : -1;
            string quoted = close > 0 ? line.Substring(1, close - 1) : null;
            line = close > 0 ? "_" + line.Substring(close + 1) : line;
            int paren = line.IndexOf('(');
            int dot = line.IndexOf('.');
            int space = line.IndexOf(' ');
            if (paren > 0 && dot > 0 && dot < paren && line.EndsWith(")"))
            {
                Call(quoted ?? line.Substring(0, dot), line.Substring(dot + 1, paren - dot - 1), SplitArgs(line.Substring(paren + 1, line.Length - paren - 2)));
            }
            else if (space > 0 && (dot < 0 || space < dot))
            {
                string[] parts = line.Split(new[] { ' ' }, 3);
                GameObject go = Find(quoted ?? parts[0]);
                go.SendMessage(parts[1], parts.Length > 2 ? parts[2] : null);
            }
            else if (dot > 0)
            {
                Print(quoted ?? line.Substring(0, dot), line.Substring(dot + 1));
            }
            else
            {
                Console.WriteLine("[player] unknown command");
            }
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
    }

    static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            // a hidden object is found through its active parent, as Transform.Find does
            go = go ?? (t.Find(name) == null ? null : t.Find(name).gameObject);
        }
        if (go == null)
        {
            throw new ArgumentException("no object " + name);
        }
        return go;
    }

    static void Call(string objectName, string method, List<string> args)
    {
        foreach (Component c in Find(objectName).GetComponents<Component>())
        {
            foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                ParameterInfo[] ps = m.GetParameters();
                bool spread = ps.Length > 0 && ps[ps.Length - 1].IsDefined(typeof(ParamArrayAttribute)) && !(args.Count == ps.Length && args[args.Count - 1].StartsWith("["));
                if (m.Name != method || ps.Count(p => !p.IsOptional && !p.IsDefined(typeof(ParamArrayAttribute))) > args.Count || (ps.Length < args.Count && !spread))
                {
                    continue;
                }
                object[] values = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    // a params array takes the rest of the arguments, one by one
                    string literal = spread && i == ps.Length - 1 ? "[" + string.Join(", ", args.Skip(i)) + "]" : i < args.Count ? args[i] : null;
                    values[i] = literal != null ? Convert(literal, ps[i].ParameterType) : ps[i].DefaultValue;
                }
                object ret = m.Invoke(m.IsStatic ? null : c, values);
                if (m.ReturnType != typeof(void))
                {
                    Console.WriteLine("[player] " + method + " = " + Format(ret, 0));
                }
                if (ret is IEnumerator && c is MonoBehaviour)
                {
                    ((MonoBehaviour)c).StartCoroutine((IEnumerator)ret);
                }
                return;
            }
        }
        throw new ArgumentException("no method " + objectName + "." + method + " with " + args.Count + " arguments");
    }

    static void Print(string objectName, string member)
    {
        foreach (Component c in Find(objectName).GetComponents<Component>())
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            FieldInfo f = c.GetType().GetField(member, flags);
            PropertyInfo p = f == null ? c.GetType().GetProperty(member, flags) : null;
            if (f != null || p != null)
            {
                object value = f != null ? f.GetValue(c) : p.GetValue(c);
                Console.WriteLine("[player] " + objectName + "." + member + " = " + Format(value, 0));
                return;
            }
        }
        throw new ArgumentException("no member " + objectName + "." + member);
    }

    static void Apply(Type type, string member, string value)
    {
        if (type == null)
        {
            return;
        }
        const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        object target = type.IsSubclassOf(typeof(Object)) ? Object.FindObjectOfType(type) : null;
        MethodInfo m = type.GetMethod(member, flags, null, new[] { typeof(string) }, null);
        if (m != null)
        {
            m.Invoke(m.IsStatic ? null : target, new object[] { value });
            return;
        }
        FieldInfo f = type.GetField(member, flags);
        if (f != null)
        {
            f.SetValue(f.IsStatic ? null : target, value);
            return;
        }
        PropertyInfo p = type.GetProperty(member, flags);
        if (p != null)
        {
            p.SetValue(p.GetMethod.IsStatic ? null : target, value);
        }
    }

    // A literal of a command line as a value of the wanted type: null, "text", numbers, true/false, enum names, [a, b]
    // (an array or list; a string list also as "a,b"), (x, y) or (x, y, z) (a Vector2 or Vector3; also "x y z"),
    // {json} (a JSONClass, or an object of the app's data types by its JSON fields), WxH (a blank Texture2D of that
    // size) or the path of an image file (a Texture2D of it), and the path of a scene object for a GameObject or a
    // component of it (Transform included).
    static object Convert(string literal, Type type)
    {
        if (literal == "null")
        {
            return null;
        }
        if (literal.Length >= 2 && literal[0] == '"' && literal[literal.Length - 1] == '"')
        {
            literal = literal.Substring(1, literal.Length - 2);
        }
        if (type == typeof(string) || type == typeof(object))
        {
            return literal;
        }
        bool listType = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        Type element = type.IsArray ? type.GetElementType() : listType ? type.GetGenericArguments()[0] : null;
        if (element != null && literal.StartsWith("[") && literal.EndsWith("]"))
        {
            return Collection(SplitArgs(literal.Substring(1, literal.Length - 2)).Select(item => Convert(item, element)).ToList(), type, element);
        }
        if (type == typeof(SimpleJSON.JSONClass) || type == typeof(SimpleJSON.JSONNode))
        {
            return SimpleJSON.JSONNode.Parse(literal);
        }
        if (literal.StartsWith("{"))
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject(literal, type);
        }
        if (element == typeof(string))
        {
            return Collection(literal.Split(',').Cast<object>().ToList(), type, element);
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, literal.Substring(literal.LastIndexOf('.') + 1));
        }
        if (type == typeof(Vector3) || type == typeof(Vector2))
        {
            float[] v = literal.Trim('(', ')').Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f);
        }
        if (type == typeof(Texture2D) || type == typeof(Texture))
        {
            string[] size = literal.Split('x');
            Texture2D texture = System.IO.File.Exists(literal) ? new Texture2D(2, 2) : new Texture2D(int.Parse(size[0]), int.Parse(size[1]));
            if (System.IO.File.Exists(literal))
            {
                texture.LoadImage(System.IO.File.ReadAllBytes(literal));
            }
            texture.name = System.IO.Path.GetFileName(literal);
            return texture;
        }
        if (typeof(Object).IsAssignableFrom(type))
        {
            GameObject go = Lookup(literal, false) ?? Find(literal);
            return type == typeof(GameObject) ? (object)go : go.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType);
        }
        return System.Convert.ChangeType(literal, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
    }

    static object Collection(List<object> items, Type type, Type element)
    {
        Array array = Array.CreateInstance(element, items.Count);
        for (int i = 0; i < items.Count; i++)
        {
            array.SetValue(items[i], i);
        }
        return type.IsArray ? array : Activator.CreateInstance(type, array);
    }

    // Splits at the commas outside quotes, brackets, braces and parentheses.
    static List<string> SplitArgs(string text)
    {
        List<string> args = new List<string>();
        int depth = 0, start = 0;
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            quoted ^= ch == '"';
            depth += quoted ? 0 : "{[(".IndexOf(ch) >= 0 ? 1 : "}])".IndexOf(ch) >= 0 ? -1 : 0;
            if (ch == ',' && !quoted && depth == 0)
            {
                args.Add(text.Substring(start, i - start).Trim());
                start = i + 1;
            }
        }
        if (text.Trim().Length > 0)
        {
            args.Add(text.Substring(start).Trim());
        }
        return args;
    }

    // Prints the name and arguments of each event that a start component raises.
    static void PrintEvents(Type type, Component instance)
    {
        MethodInfo print = typeof(Program).GetMethod("PrintEvent", BindingFlags.NonPublic | BindingFlags.Static);
        foreach (EventInfo e in type.GetEvents(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance))
        {
            MethodInfo invoke = e.EventHandlerType.GetMethod("Invoke");
            if (invoke.ReturnType != typeof(void))
            {
                continue;
            }
            ParameterExpression[] ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression body = Expression.Call(print, Expression.Constant(e.Name),
                Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
            Delegate handler = Expression.Lambda(e.EventHandlerType, body, ps).Compile();
            e.AddMethod.Invoke(e.AddMethod.IsStatic ? null : instance, new object[] { handler });
        }
    }

    static void PrintEvent(string name, object[] args)
    {
        try
        {
            Console.WriteLine("[event] " + name + "(" + string.Join(", ", args.Select(a => Format(a, 0))) + ")");
        }
        catch (Exception e)
        {
            Console.WriteLine("[event] " + name + " (not printed: " + e.Message + ")");
        }
    }

    // A getter that throws (the object is not ready) shows the exception's name instead of its value.
    static string FormatProperty(PropertyInfo p, object owner, int depth)
    {
        try
        {
            return Format(p.GetValue(owner), depth);
        }
        catch (TargetInvocationException e)
        {
            return "<" + e.InnerException.GetType().Name + ">";
        }
    }

    static string Format(object value, int depth)
    {
        if (value == null)
        {
            return "null";
        }
        if (value is string)
        {
            string s = (string)value;
            return "\"" + (s.Length > 300 ? s.Substring(0, 300) + "..." : s) + "\"";
        }
        Type t = value.GetType();
        if (t.IsPrimitive || t.IsEnum || value is decimal || value is Vector2 || value is Vector3 || value is Quaternion || value is Color)
        {
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        // a small texture lists its pixels, bottom row first (as GetPixels gives them)
        if (value is Texture2D && ((Texture2D)value).width * ((Texture2D)value).height <= 16)
        {
            Texture2D texture = (Texture2D)value;
            return "Texture2D(" + texture.name + ", " + texture.width + "x" + texture.height + ": " + string.Join(", ", texture.GetPixels()) + ")";
        }
        if (value is Object)
        {
            return t.Name + "(" + ((Object)value).name + ")";
        }
        if (depth >= 2)
        {
            return t.Name;
        }
        if (value is IEnumerable)
        {
            List<string> items = ((IEnumerable)value).Cast<object>().Select(o => Format(o, depth + 1)).ToList();
            return "[" + items.Count + ": " + string.Join(", ", items.Take(10)) + (items.Count > 10 ? ", ..." : "") + "]";
        }
        IEnumerable<string> fields = t.GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Select(f => f.Name + "=" + Format(f.GetValue(value), depth + 1));
        // inherited properties too (each name once: the most derived one)
        IEnumerable<string> props = t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.GetIndexParameters().Length == 0 && p.GetMethod != null && p.GetMethod.IsPublic)
            .GroupBy(p => p.Name).Select(g => g.First())
            .Select(p => p.Name + "=" + FormatProperty(p, value, depth + 1));
        return t.Name + "{" + string.Join(", ", fields.Concat(props)) + "}";
    }
}
