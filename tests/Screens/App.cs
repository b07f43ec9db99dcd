// Test helper: the app's Unity-UI shell that the Player's `--ui unity` start places (AppCanvas), by its screens.
using Assets.Scripts.UI.Btn;
using UnityEngine;

namespace Tests.Screens
{
    /// <summary>
    /// Wraps the AppCanvas object and its top-level panels, each looked up by name once in the
    /// constructor. A panel that is absent at that point stays null.
    /// </summary>
    public sealed class App
    {
        public readonly Transform Root;
        public readonly Transform Login;
        public readonly Transform Personal;
        public readonly Transform Message;
        public readonly Transform Collect;
        public readonly Transform MenuBar;

        public App(Stage stage)
        {
            Root = GameObject.Find("AppCanvas").transform;
            Login = Root.Find("LoginPanel");
            Personal = Root.Find("DesignerPersonalCenterPanel");
            Message = Root.Find("MessagePanel");
            Collect = Root.Find("CollectPanel");
            MenuBar = Root.Find("MenuBarPanel");
            // Two frames let the panels run their start code before a test touches them.
            stage.Frames(2);
        }

        /// <summary>
        /// Resolves a menu bar child by name on each call and returns its button component.
        /// </summary>
        public static MainMenuBarBtn Tab(App app, string name)
        {
            return app.MenuBar.Find(name).GetComponent<MainMenuBarBtn>();
        }
    }
}
