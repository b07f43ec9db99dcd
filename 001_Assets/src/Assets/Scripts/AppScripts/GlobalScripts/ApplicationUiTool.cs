/*
 * Shared UI helper that panels reach through a singleton, found in the scene or created on first
 * use, to look up controls, load images and navigate. Navigation keeps a stack of panel
 * Transforms: PanelPush hides the current panel and appends the next one, and PanelPop removes the
 * top entry and shows the one below it. At the root, PanelPop instead starts a press-twice-to-quit
 * window, which LateUpdate times. Login state follows static TbServerBridge events that are
 * subscribed only while enabled. A name-keyed dictionary lets panels be fetched by GameObject
 * name, and small helpers clone, clear and toggle children or pass tips and loading indicators on
 * to other singletons.
 */
using Oblavel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 辅助程序UI类
/// </summary>
public class ApplicationUiTool : MonoBehaviour
{
    /// <summary>
    /// Changes only through the login and logout events, so it reflects only events received while
    /// this component was enabled.
    /// </summary>
    private bool haveLogin;

    public bool isDesigner;

    /// <summary>
    /// 是否有登录
    /// </summary>
    public bool HaveLogin
    {
        get { return haveLogin; }
    }

    /// <summary>
    ///界面面板顺序 ： 在此界面添加一个界面面板（除返回面板可以重复加入，其他面板不做限制）
    /// </summary>
    public List<Transform> panelList = new List<Transform>();

    /// <summary>
    /// 界面面板存储器 ：在此界面添加界面面板
    /// </summary>
    private Dictionary<string, Transform> panelStorage = new Dictionary<string, Transform>();

    /// <summary>
    /// Set by PanelPop on the first back press at the root, and cleared by LateUpdate when the
    /// window runs out.
    /// </summary>
    private bool canQuit = false;

    /// <summary>
    /// Becomes true in the first LateUpdate after canQuit is set, so a second back press in the
    /// same frame as the first does not quit.
    /// </summary>
    private bool nowQuit = false;
    /// <summary>
    /// 单例
    /// </summary>
    private static ApplicationUiTool _applicationUiTool = null;

    /// <summary>
    /// The pattern is not anchored, so it matches any string that contains a run of 11 digits.
    /// </summary>
    public static Regex checkPhone = new Regex("[0-9]{11,11}");

    /// <summary>
    /// Remaining length of the quit window in seconds, counted down in LateUpdate and reset to 1.5
    /// when it expires.
    /// </summary>
    private float canQuitTime = 1.5f;

    private LoadingPanel lp;

    public string phoneNumber;

    public string pwValue;

    public static ApplicationUiTool Singleton
    {
        get
        {
            if (_applicationUiTool == null)
            {
                //找到一个对象类型为ApplicationUiTool的游戏物品
                _applicationUiTool = FindObjectOfType<ApplicationUiTool>();
                //若第一层没有找到，则创建一个名字为ApplicationUiTool游戏物品，这样各个panel可以直接使用Singleton方法获取，不需要在inspector面板重复赋值
                if (_applicationUiTool == null)
                {
                    // Only an instance created here is marked DontDestroyOnLoad; an instance found
                    // in the scene is left as it is.
                    GameObject go = new GameObject("ApplicationUiTool");
                    _applicationUiTool = go.AddComponent<ApplicationUiTool>();
                    //即使场景发送切换，此脚本不会被销毁
                    DontDestroyOnLoad(go);
                }
            }
            return _applicationUiTool;
        }
    }


    void LateUpdate()
    {
        if (this.canQuit)
        {
            // For example, after a first press at the root, a second press within about 1.5
            // seconds quits; after that the flags reset and the next press starts a new window.
            this.canQuitTime -= Time.deltaTime;
            this.nowQuit = true;
            if (this.canQuitTime < 0)
            {
                canQuitTime = 1.5f;
                this.canQuit = false;
                this.nowQuit = false;
            }
        }
    }

    private void OnEnable()
    {
        // These are static events, so the handlers are removed in OnDisable to keep them from
        // running on a disabled or destroyed component.
        TbServerBridge._onLogInCompleted += TbServerBridge__onLogInCompleted;
        TbServerBridge._onLogOutCompleted += TbServerBridge__onLogOutCompleted;
    }

    private void TbServerBridge__onLogOutCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isLogOutSuccess)
    {
        if (isLogOutSuccess)
        {
            haveLogin = false;
        }
    }

    private void TbServerBridge__onLogInCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, UserType userType, bool isLoginSusscee, int loginFailTimes)
    {
        if (isLoginSusscee)
        {
            haveLogin = true;
        }
    }

    private void OnDisable()
    {
        TbServerBridge._onLogInCompleted -= TbServerBridge__onLogInCompleted;
        TbServerBridge._onLogOutCompleted -= TbServerBridge__onLogOutCompleted;
    }

    #region  Unity_button方法
    /// <summary>
    /// 注册按钮
    /// </summary>
    /// <param name="actionFun"></param>
    /// <param name="parent"></param>
    /// <param name="path"></param>
    public Button GetButton(UnityAction actionFun, Transform parent, string path = "")
    {
        // An empty path returns null without adding a listener, so callers must check for null.
        if (path == string.Empty)
        {
            return null;
        }
        Button btn = parent.Find(path).GetComponent<Button>();
        btn.onClick.AddListener(actionFun);
        return btn;
    }

    /// <summary>
    /// 获取Toggle
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    public Toggle GetToggle(Transform parent, string path = "")
    {
        if (path == string.Empty)
        {
            return null;
        }
        return parent.Find(path).GetComponent<Toggle>();
    }

    /// <summary>
    /// 获取输入框
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    public InputField GetInputField(Transform parent, string path = "")
    {
        if (path == string.Empty)
        {
            return null;
        }
        return parent.Find(path).GetComponent<InputField>();
    }
    /// <summary>
    /// 获取图片控件
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    public Image GetImage(Transform parent, string path = "")
    {
        if (path == string.Empty)
        {
            return null;
        }
        return parent.Find(path).GetComponent<Image>();
    }
    /// <summary>
    /// 获取文字
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    public Text GetText(Transform parent, string path = "")
    {
        if (path == string.Empty)
        {
            return null;
        }
        return parent.Find(path).GetComponent<Text>();
    }
    #endregion

    #region Load Image
    /// <summary>
    /// 通过路径加载图片
    /// </summary>
    /// <param name="url"></param>
    /// <param name="func"></param>
    public void LoadTexture2DByPath(string url, Action<bool, Texture2D> func)
    {
        // The coroutine runs on this component, so the callback arrives in a later frame, never
        // during this call.
        StartCoroutine(LoadImage(url, func));
    }

    /// <summary>
    ///  通过路径加载图片的协程
    /// </summary>
    /// <param name="url"></param>
    /// <param name="func"></param>
    /// <returns></returns>
    IEnumerator LoadImage(string url, Action<bool, Texture2D> func)
    {
        WWW www = new WWW(url);
        yield return www;
        Debug.Log("---需要加载的图片路径--------" + url);
        //WWW 读取如果有问题
        if (www.error != null)
        {
            Debug.LogError("需要加载的图片路径：" + url + (www.error == null) + "---发生的错误---" + www.error);
            // On error the callback gets false and a null texture, so callers must check the flag
            // before they use the texture.
            func(false, null);
        }
        else
        {
            func(true, www.texture);
        }
    }

    #endregion

    #region 页面压栈弹栈函数
    /// <summary>
    /// 切页面压栈
    /// </summary>
    /// <param name="currentP">需要关闭的页面</param>
    /// <param name="nextP">新页面</param>
    public void PanelPush(Transform currentP, Transform nextP, bool isHideCurrenP = true, bool isPushNextP = true)
    {
        // With native UI the stack is not used, so pushes and pops do nothing.
        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
        {
            return;
        }
        //隐藏当前页面
        if (currentP != null && isHideCurrenP)
        {
            currentP.gameObject.SetActive(false);
        }
        //将新页面放入页面栈,并激活
        if (nextP != null)
        {
            nextP.gameObject.SetActive(true);
            if (isPushNextP)
            {
                // With isPushNextP false the panel is shown but not stacked, so PanelPop will skip
                // it.
                panelList.Add(nextP);
            }
        }
    }

    /// <summary>
    /// 切页面弹栈
    /// </summary>
    public void PanelPop()
    {
        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
        {
            return;
        }
        int index = panelList.Count;
        // For example, with [A, B, C] on the stack, C is hidden, B is shown and the stack becomes
        // [A, B]; the bottom panel is never popped.
        if (index > 1)
        {
            panelList[index - 1].gameObject.SetActive(false);
            panelList[index - 2].gameObject.SetActive(true);
            panelList.RemoveAt(index - 1);
        }
        else
        {
            if (nowQuit)
            {
                Application.Quit();
                Debug.Log("退出");
                return;
            }
            this.canQuit = true;
            OblavelEMObject.Singleton.ShowAlertView("再按一次退出程序");
            Debug.Log("再按一次退出程序");
        }
    }
    #endregion
    #region 清空页面栈
    /// <summary>
    /// 清空页面栈
    /// </summary>
    public void ClearPanelList()
    {
        panelList.Clear();
    }
    #endregion
    #region 界面面板存储器操作
    /// <summary>
    /// 将界面添加到 存储器
    /// </summary>
    /// <param name="panelTran"></param>
    public void AddPanelToPanelStorage(Transform panelTran)
    {
        // Keyed by the GameObject name, and Dictionary.Add throws if a panel with the same name
        // was already added.
        panelStorage.Add(panelTran.name, panelTran);
    }

    /// <summary>
    /// 根据名称获取对应面板
    /// </summary>
    /// <param name="panelTranName"></param>
    /// <returns></returns>
    public Transform GetPanelByPanelStorage(string panelTranName)
    {

        Transform panelTran = null;
        // On a miss TryGetValue leaves panelTran null, so the method logs the name and returns
        // null.
        panelStorage.TryGetValue(panelTranName, out panelTran);
        if (panelTran == null)
        {
            Debug.Log("未找到  " + panelTranName);
            return null;
        }
        return panelTran;
    }
    #endregion

    #region 注册返回页面栈按钮

    /// <summary>
    /// 经常使用的返回上一个已打开的页面(注册默认按钮)
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="path"></param>
    public void RegisterBackBtnEvent(Transform parent, string path = "BackBtn")
    {
        Button backBtnTemp = parent.Find(path).GetComponent<Button>();
        // Every call adds another listener, so registering the same button twice makes one click
        // pop twice.
        backBtnTemp.onClick.AddListener(() =>
        {
            PanelPop();
        });

    }
    #endregion

    #region 指定显示的页面
    /// <summary>
    /// 指定页面中的显示部分
    /// </summary>
    /// <param name="panelTran">需要处理的面板</param>
    /// <param name="startIndex">-1全部关闭，其他为从startIndex开始将待定数量显示、其余隐藏（如果参数越界则全错不处理）</param>
    /// <param name="count">从startIndex开始显示的数量，默认为1</param>
    public void InitPanel(Transform panelTran, int startIndex = 0, int count = 1)
    {
        int num = panelTran.childCount;
        //检测越界
        if (startIndex < -1 || startIndex + count > num)
        {
            return;
        }
        for (int i = 0; i < num; i++)
        {
            // With startIndex -1 and count 1 the range is [-1, 0), so every child is hidden.
            if (i >= startIndex && i < startIndex + count)
            {
                panelTran.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                panelTran.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region 克隆GameObject到指定组件(克隆东西都考虑这个)
    /// <summary>
    /// 克隆GameObject到指定组件
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="child"></param>
    public GameObject AddChild(GameObject parent, GameObject child)
    {
        GameObject tmp = GameObject.Instantiate(child);
        tmp.SetActive(true);
        // SetParent keeps the world position by default, so local scale and position are reset
        // afterwards to place the clone at the parent's origin at unit scale.
        tmp.transform.SetParent(parent.transform);
        tmp.transform.localScale = Vector3.one;
        tmp.transform.localPosition = Vector3.zero;
        return tmp;
    }
    #endregion

    #region 清理游戏物品(克隆东西都考虑这个)
    /// <summary>
    /// 清空所有子内容到情理保留个数
    /// </summary>
    /// <param name="parentTran">待情理的父物品</param>
    /// <param name="retainNum">保留几个为原来的物品</param>
    public void ClearChild(Transform parentTran, int retainNum = 0)
    {
        int count = parentTran.childCount;
        if (count < retainNum)
        {
            return;
        }
        // Destroys from the last child down to index retainNum, so the first retainNum children,
        // often templates, survive; for example, 5 children with retainNum 2 destroy indices 4, 3
        // and 2.
        for (int i = count; i > retainNum; i--)
        {
            GameObject.Destroy(parentTran.GetChild(i - 1).gameObject);
        }
    }
    #endregion

    public void ShowTip(string message, AlertViewDuration ShowTimeType = AlertViewDuration.ShortTime)
    {
        OblavelEMObject.Singleton.ShowAlertView(message, ShowTimeType);
    }

    public void ShowLoadingStatu(bool isShowBg = false)
    {
        // LoadingPanel.Me is fetched and cached on first use here or in ClossLoadingStatu.
        if (lp == null)
        {
            lp = LoadingPanel.Me;
        }
        lp.showLoadingImgs(isShowBg);
    }

    public void ClossLoadingStatu()
    {
        if (lp == null)
        {
            lp = LoadingPanel.Me;
        }
        lp.CloseLoadingImgs();
    }
}
