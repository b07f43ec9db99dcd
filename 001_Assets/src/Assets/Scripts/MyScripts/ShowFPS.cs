/*
 * Measures frame rate over fixed real-time windows and can draw it on screen, in red below 30.
 * Update counts frames and recomputes fps every updateInterval seconds, and OnGUI draws the latest
 * value while Show is true. A CanDetect flag follows design-set loading: basic data being ready
 * clears it, and all products in a channel finishing loading sets it. The camera-change event or
 * Close clears it again.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel;

namespace TestCenter.Utils
{
    public class ScreenR
    {
        public int dir;
        public Vector2 resolution;
    }

    public class ShowFPS : MonoBehaviour
    {
        private float lastInterval;
        private int frames;
        private float fps;
        private bool CanDetect;
        public static ShowFPS ME;
        private Light[] Directlights;
        private float lastTime;
        private int warnFPS = 30;

        public GUIStyle FPSStyle = new GUIStyle();
        public float updateInterval = 0.5f;
        void Start()
        {
            ME = this;
            lastInterval = Time.realtimeSinceStartup;
            frames = 0;
            // Larger text on Android; OnGUI also places the label lower there.
            if (Application.platform == RuntimePlatform.Android)
                FPSStyle.fontSize = 40;
            TbDesignSet_SceneData_Obj._on_DesignSet_BasicData_Ready += TbDesignSet_SceneData_Obj__on_DesignSet_BasicData_Ready;
            TbDesignSet_SceneData_Obj._on_DesignSet_Load_AllProducts_InChannel_Finished += onDesignSetLoadAllProductsInChannelFinished;

            //当切换到户型大图之后，停止检测
            TSingletonX<UtilGlobalEvent>.Me.RegisterEvent((int)GlobalEvent.FPSTest, onCameraChange);
        }

        void onCameraChange(object arg)
        {
            // The argument must be a boxed bool or the cast throws; true stops detection, and
            // false leaves it as it is.
            bool isOpen = (bool)arg;
            if (isOpen)
                CanDetect = false;
        }
        private void TbDesignSet_SceneData_Obj__on_DesignSet_BasicData_Ready(TbDesignSet_SceneData_Obj whichdesignsetdataobj)
        {
            CanDetect = false;
            lowTime = 0;
            // Subscribes again for each design set, since the finished handler removes itself
            // after one call.
            TbDesignSet_SceneData_Obj._on_DesignSet_Load_AllProducts_InChannel_Finished += onDesignSetLoadAllProductsInChannelFinished;
        }

        [SerializeField]
        public Shader[] shaders;
        private ScreenR lastScreen;

        private void onDesignSetLoadAllProductsInChannelFinished(TbDesignSet_SceneData_Obj whichdesignsetdataobj, int currentchannel, TbProduct_Rep_Obj[] failedtoloads)
        {
            // One-shot: removes itself, so detection turns on once per design-set load.
            TbDesignSet_SceneData_Obj._on_DesignSet_Load_AllProducts_InChannel_Finished -= onDesignSetLoadAllProductsInChannelFinished;
            CanDetect = true;
            lastResult = true;
        }

        public bool Show = false;
        private bool lastResult = true;
        void OnGUI()
        {
            if (!Show)
                return;
            // warnFPS is 30, so a reading of 24.5 draws red and 30.0 draws white.
            if (fps < warnFPS)
                FPSStyle.normal.textColor = Color.red;
            else
                FPSStyle.normal.textColor = Color.white;
            result = string.Empty;

            if (Application.platform == RuntimePlatform.Android)
            {
                GUI.Label(new Rect(5, 520, 80, 30), "FPS:" + fps.ToString("f2") + result, FPSStyle);
            }
            else
            {
                GUI.Label(new Rect(5, 330, 80, 30), "FPS:" + fps.ToString("f2") + result, FPSStyle);
            }
        }

        /// <summary>
        /// 测试时间
        /// </summary>
        private int lowTime = 0;
        int LowFPS = 9;
        private string result = string.Empty;
        void Update()
        {
            frames++;
            // Uses unscaled real time, so time-scale changes do not skew the rate. Example: 27
            // frames counted when 0.54 s have passed since lastInterval gives fps = 27 / 0.54 =
            // 50, and then the counter and start time reset for the next window.
            if (Time.realtimeSinceStartup > lastInterval + updateInterval)
            {
                fps = (float)frames / (Time.realtimeSinceStartup - lastInterval);
                frames = 0;
                lastInterval = Time.realtimeSinceStartup;
            }

            // Checked only on every 30th frame and only while detection is on, against the LowFPS
            // threshold of 9.
            if (Time.frameCount % 30 == 0 && CanDetect)
            {
                if (fps < LowFPS)
                {
                    return;
                }
            }
        }


        public void Close()
        {
            CanDetect = false;
        }

    }
}
