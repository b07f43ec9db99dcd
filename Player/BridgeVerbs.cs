// Host verbs for the server bridge area: the calling script's part where a call takes what a line can't spell (a callback,
// a list of ids, a JSON object), goes through the generic channel, a static class or HttpHelper.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
    // `callwith Object.Method(args)`: like `Object.Method(args)`, and a last callback parameter gets one that prints
    // "[callback] Method(arguments)".
    static void Verb_callwith(string args)
    {
        int dot = args.IndexOf('.'), paren = args.IndexOf('(');
        string objectName = args.Substring(0, dot), method = args.Substring(dot + 1, paren - dot - 1);
        List<string> values = SplitArgs(args.Substring(paren + 1, args.Length - paren - 2));
        foreach (Component c in Find(objectName).GetComponents<Component>())
        {
            foreach (MethodInfo m in c.GetType().GetMethods().Where(x => x.Name == method))
            {
                ParameterInfo[] ps = m.GetParameters();
                bool withCallback = ps.Length > 0 && typeof(Delegate).IsAssignableFrom(ps[ps.Length - 1].ParameterType) && ps.Length == values.Count + 1;
                if (!withCallback && ps.Length != values.Count)
                {
                    continue;
                }
                object[] call = new object[ps.Length];
                for (int i = 0; i < values.Count; i++)
                {
                    call[i] = Convert(values[i], ps[i].ParameterType);
                }
                if (withCallback)
                {
                    call[ps.Length - 1] = Printer(ps[ps.Length - 1].ParameterType, method);
                }
                m.Invoke(m.IsStatic ? null : c, call);
                return;
            }
        }
        throw new ArgumentException("no method " + objectName + "." + method + " for callwith");
    }

    // `sendcommand act [key=value ...]`: a script sends an act over the generic channel (Network.Message, GET) and its
    // handler prints "[callback] act(reply)".
    static void Verb_sendcommand(string args)
    {
        string[] parts = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        Dictionary<string, string> param = new Dictionary<string, string>();
        foreach (string pair in parts.Skip(1))
        {
            string[] kv = pair.Split(new[] { '=' }, 2);
            param[kv[0]] = kv[1];
        }
        string act = parts[0];
        TSingleton<Network.Message>.Me.SendCommand(act, Network.HttpSendType.Get, param, data => PrintCallback(act, new[] { data }));
    }

    // `static Type.Method(args)`: a script calls a public static method of the app (e.g. RCD.LoadAllTextFile()), or with
    // `static Type.Singleton.Method(args)` a method of the object a static property gives (as the app's callers reach
    // OblavelEMObject.Singleton); the result is printed, and an IEnumerator runs as a coroutine on UIManagerController. An
    // argument cast from an enum member as the app's code writes it, (int)UtilGlobalEvent.EventType.OpenVrSingleEntity, is
    // that member's number.
    // `static Type.Field` prints a public static field, `static Type.Field = literal` sets it (as a script or the inspector
    // would set DesignUI.ID) and prints it.
    static void Verb_static(string args)
    {
        int paren = args.IndexOf('('), equals = args.IndexOf('=');
        if (paren < 0 || (equals > 0 && equals < paren))
        {
            string name = (equals > 0 ? args.Substring(0, equals) : args).Trim();
            int last = name.LastIndexOf('.');
            FieldInfo f = App.GetType(name.Substring(0, last)).GetField(name.Substring(last + 1), BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                ?? throw new ArgumentException("no static field " + name);
            if (equals > 0)
            {
                f.SetValue(null, Convert(args.Substring(equals + 1).Trim(), f.FieldType));
            }
            Console.WriteLine("[player] " + name + " = " + Format(f.GetValue(null), 0));
            return;
        }
        int dot = args.LastIndexOf('.', paren);
        string target = args.Substring(0, dot);
        Type type = App.GetType(target);
        object instance = null;
        if (type == null)
        {
            int inner = target.LastIndexOf('.');
            type = App.GetType(target.Substring(0, inner));
            instance = type.GetProperty(target.Substring(inner + 1), BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
            type = instance.GetType();
        }
        string method = args.Substring(dot + 1, paren - dot - 1);
        List<string> values = SplitArgs(args.Substring(paren + 1, args.Length - paren - 2)).Select(EnumNumber).ToList();
        MethodInfo m = type.GetMethods(BindingFlags.Public | (instance == null ? BindingFlags.Static : BindingFlags.Instance)).First(x => x.Name == method
            && x.GetParameters().Count(p => !p.IsOptional) <= values.Count && x.GetParameters().Length >= values.Count);
        object ret = m.Invoke(instance, m.GetParameters().Select((p, i) => i < values.Count ? Convert(values[i], p.ParameterType) : p.DefaultValue).ToArray());
        if (ret is System.Collections.IEnumerator)
        {
            Find("UIManagerController").GetComponent<MonoBehaviour>().StartCoroutine((System.Collections.IEnumerator)ret);
        }
        else if (m.ReturnType != typeof(void))
        {
            Console.WriteLine("[player] " + method + " = " + Format(ret, 0));
        }
    }

    static string EnumNumber(string literal)
    {
        int dot = literal.LastIndexOf('.');
        Type type = literal.StartsWith("(int)") ? App.GetTypes().FirstOrDefault(t => t.IsEnum && t.FullName.Replace('+', '.') == literal.Substring(5, dot - 5)) : null;
        return type == null ? literal : ((Enum)Enum.Parse(type, literal.Substring(dot + 1))).ToString("D");
    }

    // `httphelper url`: a script downloads an image through the app's cached HttpHelper; its callback prints.
    static void Verb_httphelper(string args)
    {
        new HttpHelper(args, (helper, res) => PrintCallback("HttpHelper", new object[] { res })).Send();
    }

    static Delegate Printer(Type delegateType, string name)
    {
        MethodInfo print = typeof(Program).GetMethod("PrintCallback", BindingFlags.NonPublic | BindingFlags.Static);
        ParameterExpression[] ps = delegateType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
        Expression body = Expression.Call(print, Expression.Constant(name),
            Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
        return Expression.Lambda(delegateType, body, ps).Compile();
    }

    static void PrintCallback(string name, object[] args)
    {
        Console.WriteLine("[callback] " + name + "(" + string.Join(", ", args.Select(a => Format(a, 0))) + ")");
    }
}
