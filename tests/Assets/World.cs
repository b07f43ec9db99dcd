// Test helper: a fresh app for one test of area C: the app started as the Player does
// (its start objects pointed at the in-process server stand-in, and the 3D scene's objects of its `scene3d`).
using System;
using System.Collections.Generic;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Tests.Assets
{
    /// <summary>
    /// A World serves one test. Dispose unhooks the log handler and disposes the host, so state
    /// does not carry into the next test.
    /// </summary>
    internal sealed class World : IDisposable
    {
        public readonly Host Host;
        public readonly List<string> Errors = new List<string>();

        public World(bool login = false)
        {
            Host = new Host();
            // The log hook is attached before start-up, so exceptions thrown while starting also
            // end up in Errors.
            Application.logMessageReceived += OnLog;

            // The start objects as the Player creates them, then the 3D scene as its `scene3d` places it.
            Program.Start(Host.Address, false);
            Program.Execute("scene3d");
            Until(() => TbServerBridge.Singleton.P_IsServerBridgeInit, "bridge start");
            if (login)
            {
                // Logging in also waits for the login flag, so tests built with login: true start
                // with a user.
                TbServerBridge.Singleton.Tb_UserLogIn("13800000002", "222222");
                Until(() => TbServerBridge.Singleton.P_IsUserLogIn, "login");
            }
        }

        public static TbAssetsManager Manager
        {
            get { return TbAssetsManager.Singleton; }
        }

        public static TbDesignSet_SceneData_Obj DesignSet
        {
            get { return TbAssetsManager.Singleton.designSet_SceneData; }
        }

        public static TbEmptyScene_Rep_Obj House
        {
            get { return DesignSet.P_EmptySceneObj; }
        }

        public static bool HouseLoaded
        {
            get { return House != null && House.Pb_IsSceneLoaded; }
        }

        public static TbProduct_Rep_Obj Product(string id)
        {
            return DesignSet.All_Products_RepObjs().Find(p => p.P_ID == id);
        }

        public void Until(Func<bool> condition, string what)
        {
            if (!Host.Until(condition))
            {
                // The timeout message carries the scene state and every exception logged so far,
                // so a hang can be read without a debugger.
                throw new TimeoutException("timed out waiting for " + what + "; " + State() + (Errors.Count > 0 ? "; errors: " + string.Join(" | ", Errors) : ""));
            }
        }

        // Loads the design (or the house) as the native app asks for it and waits for the house and the start room's products.
        public void Open(string id, Start3DSceneOption option, params string[] products)
        {
            // The current house is captured so the wait can require a different house object.
            TbEmptyScene_Rep_Obj before = House;
            TbServerBridge.Singleton.TbCommand_To_Load_Scene(id, option, EditOption.CanEdit, 0, false);
            // With no products given, TrueForAll on the empty array is true, and Open waits only
            // for the house.
            Until(() => House != before && HouseLoaded && Array.TrueForAll(products, p => Product(p) != null && Product(p).Pb_IsMainGameObjectLoaded), "house and products");
        }

        static string State()
        {
            // The manager singleton may not exist yet, so the state text falls back to "none".
            TbDesignSet_SceneData_Obj set = TbAssetsManager.Singleton == null ? null : DesignSet;
            return "design set " + (set == null ? "none" : "init=" + set.P_IsInit + " data=" + set.P_IsSceneDataReady)
                + ", house " + (set == null || House == null ? "none" : House.P_ID + " data=" + House.Pb_IsDataReady + " loaded=" + House.Pb_IsSceneLoaded)
                + ", downloading=" + (WWWHelp.Instance != null && WWWHelp.Instance.isLoadingOrDispoing);
        }


        void OnLog(string condition, string stackTrace, LogType type)
        {
            // Only exceptions are collected. Errors and warnings do not show up in the timeout
            // message.
            if (type == LogType.Exception)
            {
                Errors.Add(condition + " " + stackTrace);
            }
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Host.Dispose();
        }
    }
}
