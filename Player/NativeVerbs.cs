// Host verbs of the native phone bridge: the device's answers, and the 3D scene's objects that the native commands reach.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    // `android_answer <method> <answer>`: the Android side answers this call with the given text (e.g. the gallery path).
    static void Verb_android_answer(string args)
    {
        string[] parts = args.Split(new[] { ' ' }, 2);
        int number;
        AndroidJavaObject.Answers[parts[0]] = parts.Length < 2 ? null : int.TryParse(parts[1], out number) ? (object)number : parts[1];
        Console.WriteLine("[player] device answers " + parts[0] + " with " + (parts.Length > 1 ? parts[1] : "null"));
    }

    // `native_scene`: the objects of the phone app's 3D scene that a native command's handler looks up:
    // MainLogic (vip id, args item) and the single-product panel JhShowProInfoManager with the children its Awake finds
    // (those another verb made already are kept).
    static void Verb_native_scene(string args)
    {
        if (MainLogic.Instance == null)
        {
            // MainLogic's own panels (its Start) are the goods panel's, not looked up here: it stays disabled.
            new GameObject("MainLogic").AddComponent<MainLogic>().enabled = false;
        }
        NativePlace("WorldRoot/EntityRoot/Product");
        if (JhShowProInfoManager.Me == null)
        {
            foreach (string view in new[] { "GroupView", "DateView", "EquipView" })
            {
                NativePlace("JhShowProInfoManager/Cancvas_SingleShow/" + view + "/ButtonPre");
                NativePlace("JhShowProInfoManager/Cancvas_SingleShow/" + view + "/Grid");
            }
            NativePlace("JhShowProInfoManager/start");
            NativePlace("JhShowProInfoManager/Cancvas_SingleShow/GroupView").AddComponent<GroupView>();
            NativePlace("JhShowProInfoManager/Cancvas_SingleShow/DateView").AddComponent<DateView>();
            NativePlace("JhShowProInfoManager/Cancvas_SingleShow/EquipView").AddComponent<EquipView>();
            foreach (string text in new[] { "ProductNameTe", "BrandTe", "MaterialTe", "WeightTe", "SizeTe", "StyleTe", "ColorTe", "UserByTe" })
            {
                NativePlace("JhShowProInfoManager/Cancvas_SingleShow/ProductInfoBg/" + text).AddComponent<Text>();
            }
            NativePlace("JhShowProInfoManager/Cancvas_SingleShow/ProductInfoBg").AddComponent<SingleShpwProductInfo>();
            foreach (string button in new[] { "SingleViewBackBtn", "ProductDetailsBtn", "AddToShoppingCartBtn", "CollectTog" })
            {
                NativePlace("JhShowProInfoManager/Cancvas_SingleShow/" + button).AddComponent<Button>();
            }
            NativePlace("JhShowProInfoManager").AddComponent<JhShowProInfoManager>();
        }
        Console.WriteLine("[player] native_scene: MainLogic, JhShowProInfoManager");
    }

    // The object at this path, made (with its parents) when the scene does not hold it yet.
    static GameObject NativePlace(string path)
    {
        GameObject go = GameObject.Find(path);
        if (go == null)
        {
            int slash = path.LastIndexOf('/');
            go = new GameObject(path.Substring(slash + 1));
            if (slash > 0)
            {
                go.transform.SetParent(NativePlace(path.Substring(0, slash)).transform);
            }
        }
        return go;
    }
}
