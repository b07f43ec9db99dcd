/*
 * Holds the signed-in user's profile and account figures for the Unity UI and keeps them in step
 * with the server bridge. Awake registers the one instance and subscribes to the bridge's
 * user-info, account-info, logout and edit-user results. When native UI is in use it does none of
 * this, so instance stays null. Each successful result writes the properties and raises the static
 * OnPlayerInfoChanged event with the kind of data that changed. Edits take two steps: ChangeName
 * or ChangeHeadIma records a pending value and sends the request, and only the edit-completed
 * handler copies that value into the live properties.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel;

//单例
public class PlayerInfo : MonoBehaviour
{

    //住处
    //姓名，头像，地址（城市，楼盘，室号），积分（等级，余额，总收入）

    public static event OnPlayerInfoChangedEvent OnPlayerInfoChanged;

    /// <summary>
    /// Set only in Awake, so it stays null under native UI or before Awake has run.
    /// </summary>
    private static PlayerInfo _instance;
    public static PlayerInfo instance { get { return _instance; } }

    OblavelEMObject tbObj;
    TbServerBridge tsb;
    ApplicationUiTool ut;

    public Image ima;
    //用户类型
    private UserType _userType;
    public UserType UserType
    {
        set { _userType = value; }
        get { return _userType; }
    }

    //姓名
    private string _playerName;
    public string PlayerName
    {
        set { _playerName = value; }
        get { return _playerName; }
    }


    //头像
    private Texture2D _headPortrait;
    public Texture2D HeadPortrait
    {
        set { _headPortrait = value; }
        get { return _headPortrait; }
    }

    //地址（城市）
    private string _city;
    public string City
    {
        set { _city = value; }
        get { return _city; }
    }

    //地址（楼盘 室号）
    private string _houseAddress;
    public string HouseAddress
    {
        set { _houseAddress = value; }
        get { return _houseAddress; }
    }


    //积分（等级）
    private int _level = 1;
    /// <summary>
    /// The initializer of 1 is overwritten with 0 by InitDateToNormal in Awake, and none of the
    /// handlers here set it, so it reads 0 unless set from outside.
    /// </summary>
    public int Level
    {
        set { _level = value; }
        get { return _level; }
    }

    //余额
    private string _balance;
    public string Balance
    {
        set { _balance = value; }
        get { return _balance; }
    }

    //积分（总收入）
    private string _accumulatedBalance;
    public string AccumulatedBalance
    {
        set { _accumulatedBalance = value; }
        get { return _accumulatedBalance; }
    }

    //身份验证
    private string _checkIdStatus;
    public string CheckIdStatus
    {
        set { _checkIdStatus = value; }
        get { return _checkIdStatus; }
    }


    private bool isReceiveInform;
    /// <summary>
    /// Reset to true by InitDateToNormal, but every successful user-info reply sets this and
    /// IsReceivePush to false.
    /// </summary>
    public bool IsReceiveInform
    {
        set { isReceiveInform = value; }
        get { return isReceiveInform; }
    }

    private bool isReceivePush;
    public bool IsReceivePush
    {
        set { isReceivePush = value; }
        get { return isReceivePush; }
    }
    void Awake()
    {
        // Under native UI the component stays inert: no instance, no cached singletons and no
        // subscriptions.
        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            return;
        _instance = this;
        tbObj = OblavelEMObject.Singleton;
        tsb = TbServerBridge.Singleton;
        ut = ApplicationUiTool.Singleton;
        OnPlayerInfoChanged += OnPlayerInfoChange;
        TbServerBridge._onGetUserInfoReturn += TbServerBridge__onGetUserInfoReturn;
        TbServerBridge._onAccountInfoReturn += TbServerBridge__onAccountInfoReturn;
        TbServerBridge._onLogOutCompleted += TbServerBridge__onLogOutCompleted;
        TbServerBridge._onEditUserCompleted += TbServerBridge__onEditUserCompleted;
        // Fills every property with placeholders so none of them is null before the first server
        // reply.
        InitDateToNormal();
    }
    /// <summary>
    /// A plain method, not a Unity message; OnDestroy calls it, and it repeats Awake's native-UI
    /// check so it only unsubscribes what Awake subscribed.
    /// </summary>
    void Destroy()
    {
        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            return;
        OnPlayerInfoChanged -= OnPlayerInfoChange;
        TbServerBridge._onGetUserInfoReturn -= TbServerBridge__onGetUserInfoReturn;
        TbServerBridge._onAccountInfoReturn -= TbServerBridge__onAccountInfoReturn;
        TbServerBridge._onLogOutCompleted -= TbServerBridge__onLogOutCompleted;
        TbServerBridge._onEditUserCompleted -= TbServerBridge__onEditUserCompleted;
    }
    void OnDestroy()
    {
        Destroy();
    }
    private void OnPlayerInfoChange(InfoChangeType infoChangeType)
    {
        Debug.Log(string.Format("账户信息有所改变：名称{0}，头像{1}，城市{2}，地址{3}，余额{4}，总收入{5}，是否验证{6},改变的信息类型{7}", PlayerName, HeadPortrait, City, HouseAddress, Balance, AccumulatedBalance, CheckIdStatus, infoChangeType));
    }

    /// <summary>
    /// Used at startup and after logout; the portrait becomes a new blank 124x124 texture each
    /// time.
    /// </summary>
    private void InitDateToNormal()
    {
        UserType = UserType.Unknown;
        PlayerName = "NormalName";
        HeadPortrait = new Texture2D(124, 124);
        City = "未知";
        HouseAddress = "未知";
        Level = 0;
        Balance = "未知";
        AccumulatedBalance = "未知";
        CheckIdStatus = "未知";
        IsReceiveInform = true;
        IsReceivePush = true;
    }

    /// <summary>
    /// Pending name from ChangeName; empty means no rename is waiting. It is cleared only on a
    /// successful edit, so after a failure it stays and is applied by the next successful edit.
    /// </summary>
    private string newTempName = string.Empty;
    public void ChangeName(string newName)
    {
        Debug.Log("newName:" + newName);
        newTempName = newName;
        tsb.Tb_EditUser(newName, null, null, null);
    }

    private Texture2D headTempIma;
    public void ChangeHeadIma(Texture2D headIma)
    {
        Debug.Log("headIma:" + headIma);
        headTempIma = headIma;
        // Sends the current PlayerName along with the new image; the image waits in headTempIma
        // until the edit-completed handler sees success.
        tsb.Tb_EditUser(PlayerName, null, null, headIma);
    }

    /// <summary>
    /// 设置用户类型
    /// </summary>
    /// <param name="type"></param>
    public void SetUserType(UserType type)
    {
        this.UserType = type;
    }


    private void TbServerBridge__onGetUserInfoReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbUserInfo info)
    {
        if (reqState == RequestState.Completed && err == TbAbsoluteData.ErrType.NoError)
        {
            PlayerName = info.Name;
            // The portrait loads asynchronously from ThumbUrl, and GetHeadTextrueReturn raises
            // PersonaInfo a second time when it arrives, so listeners can see the new name before
            // the new picture.
            ut.LoadTexture2DByPath(info.ThumbUrl, GetHeadTextrueReturn);
            City = info.Region;
            HouseAddress = info.Address;
            IsReceiveInform = false;
            IsReceivePush = false;
            OnPlayerInfoChanged(InfoChangeType.PersonaInfo);
        }
        else
            tbObj.ShowAlertView("获取用户信息失败", AlertViewDuration.Normal_3sec);
    }

    private void GetHeadTextrueReturn(bool isSuccess, Texture2D arg2)
    {
        if (isSuccess)
        {
            HeadPortrait = arg2;
            OnPlayerInfoChanged(InfoChangeType.PersonaInfo);
        }
        else
            tbObj.ShowAlertView("获取图片失败", AlertViewDuration.Normal_3sec);
    }

    private void TbServerBridge__onAccountInfoReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbBasicAccountInfo accInfo)
    {
        if (reqState == RequestState.Completed && err == TbAbsoluteData.ErrType.NoError)
        {
            // A successful reply with null account info changes nothing and shows no alert.
            if (accInfo != null)
            {
                Balance = accInfo.Balance;
                AccumulatedBalance = accInfo.AccumulatedBalance;
                CheckIdStatus = accInfo.IsVerifiedAcount ? "已验证身份" : "未验证";
                OnPlayerInfoChanged(InfoChangeType.AccountInfo);
            }
        }
        else
            tbObj.ShowAlertView("获取账户信息失败", AlertViewDuration.Normal_3sec);
    }


    private void TbServerBridge__onLogOutCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isLogOutSuccess)
    {
        // All three conditions must hold; a failed logout leaves the profile untouched and shows
        // no alert.
        if (reqState == RequestState.Completed && err == TbAbsoluteData.ErrType.NoError && isLogOutSuccess)
        {
            InitDateToNormal();
            OnPlayerInfoChanged(InfoChangeType.NullInfo);
        }
    }

    private void TbServerBridge__onEditUserCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed)
    {
        if (reqState == RequestState.Completed && err == TbAbsoluteData.ErrType.NoError && isSucceed)
        {
            // Either or both pending values may be set; each is applied and then cleared so a
            // later edit does not apply it again.
            if (newTempName != string.Empty)
            {
                PlayerName = newTempName;
                newTempName = string.Empty;
            }
            if (headTempIma != null)
            {
                HeadPortrait = headTempIma;
                headTempIma = null;
            }
            OnPlayerInfoChanged(InfoChangeType.PersonaInfo);
            // The current panel closes only after success; on failure it stays open and an alert
            // is shown instead.
            ut.PanelPop();
        }

        else
            tbObj.ShowAlertView("更新失败，检查网络设置", AlertViewDuration.Normal_3sec);
    }
}
