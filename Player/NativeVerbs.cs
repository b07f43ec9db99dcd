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
        ScenePlace("EntityRoot/Product");
        if (JhShowProInfoManager.Me == null)
        {
            foreach (string view in new[] { "GroupView", "DateView", "EquipView" })
            {
                ScenePlace("JhShowProInfoManager/Cancvas_SingleShow/" + view + "/ButtonPre");
                ScenePlace("JhShowProInfoManager/Cancvas_SingleShow/" + view + "/Grid");
            }
            ScenePlace("JhShowProInfoManager/start");
            ScenePlace("JhShowProInfoManager/Cancvas_SingleShow/GroupView").AddComponent<GroupView>();
            ScenePlace("JhShowProInfoManager/Cancvas_SingleShow/DateView").AddComponent<DateView>();
            ScenePlace("JhShowProInfoManager/Cancvas_SingleShow/EquipView").AddComponent<EquipView>();
            foreach (string text in new[] { "ProductNameTe", "BrandTe", "MaterialTe", "WeightTe", "SizeTe", "StyleTe", "ColorTe", "UserByTe" })
            {
                ScenePlace("JhShowProInfoManager/Cancvas_SingleShow/ProductInfoBg/" + text).AddComponent<Text>();
            }
            ScenePlace("JhShowProInfoManager/Cancvas_SingleShow/ProductInfoBg").AddComponent<SingleShpwProductInfo>();
            foreach (string button in new[] { "SingleViewBackBtn", "ProductDetailsBtn", "AddToShoppingCartBtn", "CollectTog" })
            {
                ScenePlace("JhShowProInfoManager/Cancvas_SingleShow/" + button).AddComponent<Button>();
            }
            ScenePlace("JhShowProInfoManager").AddComponent<JhShowProInfoManager>();
        }
        Console.WriteLine("[player] native_scene: MainLogic, JhShowProInfoManager");
    }
}
