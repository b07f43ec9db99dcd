/*
 * Runs a Unity login and registration panel. The user enters a phone number, then either logs in
 * with a password or registers with an SMS code; designer accounts add a name and ID check, and a
 * forgotten password falls back to logging in with a code. Button clicks send requests through
 * TbServerBridge and show a loading indicator. Replies arrive on static bridge events that are
 * subscribed in Awake and removed in OnDestroy; each handler that accepts a reply closes the
 * indicator and moves between panels through ApplicationUiTool. Input listeners check text with
 * regexes to enable buttons. Shared flags carry the chosen mode from a click to its asynchronous
 * reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text.RegularExpressions;
using Oblavel;

public class LoginPanelContoller : MonoBehaviour
{
    //手机号的正则表达式
    Regex dReg = new Regex("[0-9]{11,11}");
    /// <summary>
    /// Login password: the whole text must be 6 to 20 ASCII letters or digits, so "abc123" passes
    /// and "abc12" or "abc_123" fails.
    /// </summary>
    Regex pwReg = new Regex("^[0-9a-zA-Z]{6,20}$");
    /// <summary>
    /// Same pattern as pwReg, but only the new-password field on the register panel uses it.
    /// </summary>
    Regex regPwReg = new Regex("^[0-9a-zA-Z]{6,20}$");
    /// <summary>
    /// SMS code: exactly six ASCII digits for the whole text.
    /// </summary>
    Regex authReg = new Regex("^[0-9]{6}$");
    /// <summary>
    /// ID number: exactly eighteen ASCII digits for the whole text.
    /// </summary>
    Regex idReg = new Regex("^[0-9]{18}$");
    /// <summary>
    /// Name: two to five characters from a CJK range, optionally followed by groups of "·" plus two
    /// to five more; it is unanchored, so a match anywhere in the text counts.
    /// </summary>
    Regex nameReg = new Regex(@"[一-龥]{2,5}(?:·[一-龥]{2,5})*");


    ApplicationUiTool ut;
    Oblavel.OblavelEMObject tbObj;
    Oblavel.TbServerBridge tsb;
    /// <summary>
    /// Panels found by child name in Awake; the input, register, password and ID panels all sit
    /// under loginBgP.
    /// </summary>
    Transform loginMainP;
    Transform loginBgP;
    Transform phoneInputP;
    Transform registerP;
    Transform passwordInputP;
    Transform ChekIdP;

    InputField phoneInput;
    InputField loginPwInput;
    InputField registerPwInput;
    InputField authCodeInput;
    InputField nameInput;
    InputField idInput;

    Button phonePNextBtn;
    Button loginBtn;
    Button registerBtn;
    Button getAuthCodeBtn;
    Button checkBtn;

    Text registerBtn_Te;
    Text passwordErrorTe;
    Text registerErrorTe;

    /// <summary>
    /// Set by which main-panel button was pressed; it chooses between the designer path (account
    /// type and ID check) and the plain user path.
    /// </summary>
    bool isRgsDesigner;
    Oblavel.UserType userType;

    /// <summary>
    /// Each input listener sees only its own field, so these flags keep the last validation result
    /// of the other fields for the combined button checks.
    /// </summary>
    bool newPswIsTrue = false;
    bool authCodeIsTrue = false;
    bool nameIsOk = false;
    bool idIsOk = false;

    /// <summary>
    /// Seconds left before the get-code button is enabled again; the reply handlers set it to 60.
    /// </summary>
    int getCodeTimer_Int;

    /// <summary>
    /// Collects Time.deltaTime until a full second has passed.
    /// </summary>
    float tempTimer = 0f;

    Text getCodeTimeTe;

    /// <summary>
    /// While true, Update runs the countdown; the successful code-sent replies set it and Update
    /// clears it at zero.
    /// </summary>
    bool isStartTime = false;

    /// <summary>
    /// True on the registration path and false on the forgot-password path; it decides which
    /// request OnGetAuthCodeBtnClick and OnRegisterBtnClick send.
    /// </summary>
    bool codeIsByRgsUser = false;

    /// <summary>
    /// Copy of the password used for the pending login. onLogInCompleted passes it to tbObj.LogIn
    /// after the input fields may already have been cleared; it is empty for a code login.
    /// </summary>
    string logInPassword = string.Empty;

    #region Unity

    /// <summary>
    /// Finds panels, inputs and buttons by path, wires their listeners, then subscribes to bridge
    /// events.
    /// </summary>
    void Awake()
    {
        #region 初始化

        // With the native UI in use nothing is looked up or subscribed, and every field stays
        // null.
        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
        {
            return;
        }
        ut = ApplicationUiTool.Singleton;
        tbObj = OblavelEMObject.Singleton;
        tsb = TbServerBridge.Singleton;
        loginMainP = transform.Find("LoginMainP");
        loginBgP = transform.Find("LoginBgP");
        phoneInputP = loginBgP.Find("PhoneInputP");
        registerP = loginBgP.Find("RegisterP");
        passwordInputP = loginBgP.Find("PasswordInputP");
        ChekIdP = loginBgP.Find("ChekIdP");

        phoneInput = ut.GetInputField(phoneInputP, "PhoneInput");
        phoneInput.onValueChanged.AddListener(OnPhoneInputValueChange);
        loginPwInput = ut.GetInputField(passwordInputP, "PasswordInput");
        loginPwInput.onValueChanged.AddListener(OnLoginPwInputValueChange);
        registerPwInput = ut.GetInputField(registerP, "NewPasswordInput");
        registerPwInput.onValueChanged.AddListener(OnRegisterPwInputValueChange);
        authCodeInput = ut.GetInputField(registerP, "AuthCodeInput");
        authCodeInput.onValueChanged.AddListener(OnRegisterAuthCodeInputValueChange);
        nameInput = ut.GetInputField(ChekIdP, "Bg/Middle/NameInput");
        nameInput.onValueChanged.AddListener(OnCheckPNameInputValueChange);
        idInput = ut.GetInputField(ChekIdP, "Bg/Bottom/IdInput");
        idInput.onValueChanged.AddListener(OnCheckPIdInputValueChange);

        phonePNextBtn = ut.GetButton(OnPhonePNextBtnClick, phoneInputP, "NextBtn");
        loginBtn = ut.GetButton(OnLoginBtnClick, passwordInputP, "LoginBtn");
        registerBtn = ut.GetButton(OnRegisterBtnClick, registerP, "RegisterBtn");
        registerBtn_Te = registerBtn.GetComponentInChildren<Text>();
        getAuthCodeBtn = ut.GetButton(OnGetAuthCodeBtnClick, registerP, "RegainCode");
        checkBtn = ut.GetButton(OnCheckIdBtnClick, ChekIdP, "Bg/Bottom/SubmitBtn");

        getCodeTimeTe = ut.GetText(authCodeInput.transform, "ShowTime");

        passwordErrorTe = passwordInputP.Find("PasswordErrorTe").GetComponent<Text>();
        registerErrorTe = registerP.Find("RegisterErrorTe").GetComponent<Text>();

        // Both main buttons open the same phone-entry flow; only the isRgsDesigner value passed
        // differs.
        loginMainP.transform.Find("LoginBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            OnMainPLoginBtnClick(false);
        });

        loginMainP.transform.Find("RegisterDesignerBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            OnMainPLoginBtnClick(true);
        });

        passwordInputP.transform.Find("ForgetPswBtn").GetComponent<Button>().onClick.AddListener(OnForgetPswBtnClick);
        #endregion

        // Subscribed last, because the handlers use the fields looked up above.
        RegisterEvent();
    }

    void OnDestroy()
    {
        // Mirrors the early return in Awake, so handlers that were never added are not removed.
        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
        {
            return;
        }
        UnRegisterEvent();
    }

    /// <summary>
    /// The events are static, so the handlers must be removed in OnDestroy or the bridge would keep
    /// calling into a destroyed component.
    /// </summary>
    void RegisterEvent()
    {
        TbServerBridge._onIsUserRegisterReturn += TbServerBridge__onIsUserRegisterReturn;
        TbServerBridge._onVerifyUserMobileReturn += TbServerBridge__onRequestSmsVeriCode;
        TbServerBridge._onRegisterUserReturn += TbServerBridge__onRegisterUserReturn;
        TbServerBridge._onLogInCompleted += TbServerBridge__onLogInCompleted;
        TbServerBridge._onFindPassword += TbServerBridge__onFindPassword;
        TbServerBridge._onVerifyUserIDReturn += TbServerBridge__onVerifyUserIDReturn;
    }

    void UnRegisterEvent()
    {
        TbServerBridge._onIsUserRegisterReturn -= TbServerBridge__onIsUserRegisterReturn;
        TbServerBridge._onVerifyUserMobileReturn -= TbServerBridge__onRequestSmsVeriCode;
        TbServerBridge._onRegisterUserReturn -= TbServerBridge__onRegisterUserReturn;
        TbServerBridge._onLogInCompleted -= TbServerBridge__onLogInCompleted;
        TbServerBridge._onFindPassword -= TbServerBridge__onFindPassword;
        TbServerBridge._onVerifyUserIDReturn -= TbServerBridge__onVerifyUserIDReturn;
    }

    /// <summary>
    /// The login and ID-check events are static and may fire for requests this panel did not send;
    /// these flags let their handlers drop such replies.
    /// </summary>
    bool isCheckIdWatingRes; // Tb_VerifyUserPersonalId
    bool isLoginPanelWatingRes; // Tb_UserLogin

    void Update()
    {
        if (isStartTime)
        {
            // Example: with a 0.4 s frame time the total goes 0.4, 0.8, 1.2; it then resets to 0
            // and drops the extra 0.2.
            tempTimer += Time.deltaTime;

            if (tempTimer >= 1)
            {
                tempTimer = 0;
                getCodeTimer_Int--;
                getCodeTimeTe.text = getCodeTimer_Int + "s";

                // Once zero is reached the button is enabled again, and the label is reset for the
                // next countdown.
                if (getCodeTimer_Int <= 0)
                {
                    getAuthCodeBtn.interactable = true;
                    getCodeTimeTe.text = "60s";
                    isStartTime = false;
                }
            }

        }
    }
    #endregion

    #region Event

    /// <summary>
    /// Records the mode before the phone panel opens, because the reply to the registration check
    /// depends on it.
    /// </summary>
    void OnMainPLoginBtnClick(bool isRgsDesigner)
    {
        this.isRgsDesigner = isRgsDesigner;
        ut.PanelPush(loginMainP, loginBgP, false, true);
        ut.InitPanel(loginBgP, 0, 1);
    }

    /// <summary>
    /// Replaces the password panel with the register panel set up for code login. codeIsByRgsUser
    /// must be false before OnGetAuthCodeBtnClick so that the find-password request is sent.
    /// </summary>
    void OnForgetPswBtnClick()
    {
        ut.PanelPop();
        ut.PanelPush(phoneInputP, registerP, false, true);
        codeIsByRgsUser = false;
        OnGetAuthCodeBtnClick();
        // Hides the new-password field, because on this path the button logs in with the code
        // alone.
        registerPwInput.gameObject.SetActive(false);
        registerBtn_Te.text = "登录";
    }

    void OnPhoneInputValueChange(string str)
    {
        if (dReg.IsMatch(str))
        {
            phonePNextBtn.interactable = true;
        }
        else
        {
            phonePNextBtn.interactable = false;
        }
    }

    void OnLoginPwInputValueChange(string str)
    {
        if (pwReg.IsMatch(str))
        {
            loginBtn.interactable = true;
        }
        else
        {
            loginBtn.interactable = false;
        }
    }

    void OnRegisterPwInputValueChange(string str)
    {
        // On the registration path the button needs both the password and the code, e.g. "abc123"
        // with "123456".
        newPswIsTrue = (regPwReg.IsMatch(str));
        if (newPswIsTrue && authCodeIsTrue)
        {
            registerBtn.interactable = true;
        }
        else
        {
            registerBtn.interactable = false;
        }
    }

    void OnRegisterAuthCodeInputValueChange(string str)
    {
        authCodeIsTrue = authReg.IsMatch(str);

        // On the forgot-password path a valid code alone enables the button; otherwise a valid new
        // password is also needed.
        if (authCodeIsTrue && (!codeIsByRgsUser))
        {
            registerBtn.interactable = true;
        }
        else if (authCodeIsTrue && newPswIsTrue)
        {
            registerBtn.interactable = true;
        }
        else
        {
            registerBtn.interactable = false;
        }
    }

    void OnCheckPIdInputValueChange(string idStr)
    {
        idIsOk = idReg.IsMatch(idStr);
        // The submit button needs both a matching ID and a matching name.
        if (idIsOk && nameIsOk)
        {
            checkBtn.interactable = true;
        }
        else
        {
            checkBtn.interactable = false;
        }
    }

    void OnCheckPNameInputValueChange(string nameStr)
    {
        nameIsOk = nameReg.IsMatch(nameStr);
        if (idIsOk && nameIsOk)
        {
            checkBtn.interactable = true;
        }
        else
        {
            checkBtn.interactable = false;
        }
    }

    void OnPhonePNextBtnClick()
    {
        // The reply arrives in TbServerBridge__onIsUserRegisterReturn, which picks the login or
        // register panel.
        tsb.Tb_IsUserRegister(phoneInput.text);
        ut.ShowLoadingStatu(true);
    }

    void OnGetAuthCodeBtnClick()
    {
        // Registration sends a mobile verification request; forgot-password sends a find-password
        // request. Each reply starts the 60-second countdown when it succeeds.
        if (codeIsByRgsUser)
        {
            tsb.Tb_VerifyUserMobile(phoneInput.text);
        }
        else
        {
            tsb.Tb_FindPassWord(phoneInput.text);
        }
        // Clears stale entries, so the new code and password must be typed again before the
        // register button is re-enabled.
        authCodeInput.text = string.Empty;
        registerPwInput.text = string.Empty;
        ut.ShowLoadingStatu(true);
        Debug.Log("获取验证码的手机号---" + phoneInput.text);
    }

    void OnRegisterBtnClick()
    {
        // Registration: the reply arrives in TbServerBridge__onRegisterUserReturn. The phone is
        // saved under "UserName" and any stored "PassWord" key is deleted.
        if (codeIsByRgsUser)
        {
            tsb.Tb_RegisterUser(phoneInput.text, authCodeInput.text, registerPwInput.text);
            PlayerPrefs.SetString("UserName", phoneInput.text);
            PlayerPrefs.DeleteKey("PassWord");
        }
        else
        {
            // Forgot-password: logs in with phone and code, so no password is kept and the reply
            // goes to TbServerBridge__onLogInCompleted.
            tsb.Tb_UserLogin_UsingMobile(phoneInput.text, authCodeInput.text, string.Empty);
            logInPassword = string.Empty;
            isLoginPanelWatingRes = true;
        }

        ut.ShowLoadingStatu(true);
        Debug.Log("获取验证码的手机号---" + phoneInput.text);
    }

    void OnLoginBtnClick()
    {
        tsb.Tb_UserLogIn(phoneInput.text, loginPwInput.text);
        // Kept because TbServerBridge__onLogInCompleted passes it to tbObj.LogIn.
        logInPassword = loginPwInput.text;
        isLoginPanelWatingRes = true;
        PlayerPrefs.SetString("UserName", phoneInput.text);
        PlayerPrefs.DeleteKey("PassWord");
        ut.ShowLoadingStatu(true);
    }

    void OnCheckIdBtnClick()
    {
        // The reply arrives in TbServerBridge__onVerifyUserIDReturn, which logs in when the ID
        // check succeeds.
        tsb.Tb_VerifyUserPersonalId(idInput.text, nameInput.text);
        isCheckIdWatingRes = true;
        ut.ShowLoadingStatu(true);
        PlayerPrefs.SetString("UserName", phoneInput.text);
        PlayerPrefs.DeleteKey("PassWord");
    }

    void TbServerBridge__onIsUserRegisterReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isRegister, UserType type)
    {
        ut.ClossLoadingStatu();
        Debug.Log("onIsUserRegisterReturn:"
            + "/RequestState " + reqState
            + "/TbAbsoluteData.ErrType " + err
            + "/msg " + msg
            + "/isRegister " + isRegister
            + "/UserType " + type
        );
        if ((reqState == RequestState.Completed) && (err == TbAbsoluteData.ErrType.Succeed))
        {
            // Shows the entered phone on both follow-up panels before either is opened.
            registerP.Find("PhoneShowTe").GetComponent<Text>().text = phoneInput.text;
            loginBgP.Find("PasswordInputP/PhoneShowTe").GetComponent<Text>().text = phoneInput.text;

            userType = type;
            // Login panel: a user who is already registered, or a designer whose account type is
            // DesignerOrMerchant. Everything else on a successful reply goes to the register
            // branch below, e.g. a designer whose account is registered as another type.
            if (((!isRgsDesigner) && (isRegister))
                || ((isRgsDesigner) && (type == UserType.DesignerOrMerchant)))
            {
                ut.PanelPush(phoneInputP, passwordInputP, false, true);
                tbObj.ShowAlertView("进入登录页面", AlertViewDuration.Long);
            }
            else if (
           ((!isRgsDesigner) && (!isRegister))
           || ((isRgsDesigner) && (type != UserType.DesignerOrMerchant))
           )
            {
                // Restores the password field and label that the forgot-password path may have
                // changed. codeIsByRgsUser is set before OnGetAuthCodeBtnClick so that the
                // verification request is sent.
                registerPwInput.gameObject.SetActive(true);
                registerBtn_Te.text = "注册";
                ut.PanelPush(phoneInputP, registerP, false, true);
                codeIsByRgsUser = true;
                OnGetAuthCodeBtnClick();
                tbObj.ShowAlertView("进入注册页面", AlertViewDuration.Long);
            }
        }
        else
        {
            tbObj.ShowAlertView("判断失败" + err, AlertViewDuration.Long);
        }
    }

    void TbServerBridge__onRequestSmsVeriCode(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSucceed)
    {
        ut.ClossLoadingStatu();
        Debug.Log("TbServerBridge__onRequestSmsVeriCode:"
            + "/RequestState " + reqState
            + "/TbAbsoluteData.ErrType " + err
            + "/msg " + msg
            + "/resultString " + isSucceed);

        if ((reqState == RequestState.Completed)
            && (err == TbAbsoluteData.ErrType.Succeed))
        {
            // The request can complete without the code being sent; only a true result starts the
            // countdown.
            if (isSucceed)
            {
                getAuthCodeBtn.interactable = false;
                getCodeTimer_Int = 60;
                tempTimer = 0;
                isStartTime = true;
            }
            else
            {
                tbObj.ShowAlertView("获取验证码失败", AlertViewDuration.Long);
                Debug.Log("获取验证码失败");
            }
        }
        else
        {
            tbObj.ShowAlertView("获取失败：" + err, AlertViewDuration.Long);
            Debug.Log("获取失败：" + err);
        }
    }

    void TbServerBridge__onRegisterUserReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, RegisterState resultState, bool isRegisterSucceed)
    {
        ut.ClossLoadingStatu();
        Debug.Log("onRegisterUserReturn:"
           + "/RequestState " + reqState
           + "/TbAbsoluteData.ErrType " + err
           + "/msg " + msg
           + "/RegisterState " + resultState
           + "/isRegisterSucceed " + isRegisterSucceed
        );
        if ((reqState == RequestState.Completed) && (err == TbAbsoluteData.ErrType.Succeed))
        {
            switch (resultState)
            {
                case (RegisterState.Unknow):
                    break;
                case (RegisterState.Succeed):
                    // Designers go to the ID check and log in only after it passes; plain users
                    // log in at once with the new password.
                    if (isRgsDesigner)
                    {
                        ut.PanelPush(registerP, ChekIdP, true, true);
                    }
                    else
                    {
                        tsb.Tb_UserLogIn(phoneInput.text, registerPwInput.text);
                        logInPassword = registerPwInput.text;
                    }
                    // Set on both paths. For designers the login sent after the ID check sets it
                    // again.
                    isLoginPanelWatingRes = true;
                    break;
                case (RegisterState.VeriCodeError):
                    tbObj.ShowAlertView("---验证码错误/超时，请重新输入验证码---", AlertViewDuration.Long);
                    registerErrorTe.text = "---验证码错误/超时，请重新输入验证码---";
                    StartCoroutine(ClearTextContent(registerErrorTe, 4));
                    authCodeInput.text = string.Empty;
                    break;
                case (RegisterState.PhoneNumberHasRegistered):
                    tbObj.ShowAlertView("此手机号码已注册", AlertViewDuration.Long);
                    break;
                default:
                    break;
            }

            // Designers keep the register password, because the login after a passed ID check
            // reads registerPwInput.text.
            if (!isRgsDesigner)
            {
                authCodeInput.text = string.Empty;
                registerPwInput.text = string.Empty;
            }
        }
        else
        {
            tbObj.ShowAlertView("注册失败：" + err, AlertViewDuration.Long);
        }
    }

    /// <summary>
    /// Clears the text after waitTime seconds. It runs as a coroutine on this component, so
    /// disabling the panel stops a pending clear.
    /// </summary>
    public IEnumerator ClearTextContent(Text text, float waitTime = 2)
    {
        yield return new WaitForSeconds(waitTime);
        text.text = string.Empty;
    }

    void TbServerBridge__onLogInCompleted(RequestState reqState, TbAbsoluteData.ErrType err, string msg, UserType userType, bool isLoginSusscee, int loginFailTimes)
    {
        // Replies to logins sent elsewhere are ignored; the flag is cleared before handling, so a
        // second reply is also ignored.
        if (!isLoginPanelWatingRes)
        {
            return;
        }
        isLoginPanelWatingRes = false;

        ut.ClossLoadingStatu();
        Debug.Log("------------------------------onLogInCompleted:"
           + "/RequestState " + reqState
           + "/TbAbsoluteData.ErrType " + err
           + "/msg " + msg
           + "/userType " + userType
           + "/isLoginSusscee " + isLoginSusscee
           + "/loginFailTimes " + loginFailTimes
        );
        if ((reqState == RequestState.Completed) && (err == TbAbsoluteData.ErrType.Succeed))
        {
            if (isLoginSusscee)
            {
                // Resets the panel stack to the personal center panel, with its first child
                // recorded as the current panel.
                ut.ClearPanelList();
                Transform pcPanel = ut.GetPanelByPanelStorage("DesignerPersonalCenterPanel");
                ut.InitPanel(pcPanel, 0, 1);
                ut.panelList.Add(pcPanel.GetChild(0));

                // The phone is read here before the inputs are cleared below; the password comes
                // from logInPassword.
                tbObj.LogIn("h0_" + phoneInput.text, logInPassword);

                phoneInput.text = string.Empty;
                loginPwInput.text = string.Empty;
                registerPwInput.text = string.Empty;
                authCodeInput.text = string.Empty;
                nameInput.text = string.Empty;
                idInput.text = string.Empty;

                PlayerInfo.instance.SetUserType(userType);
                // Hides the whole login panel after a successful login.
                gameObject.SetActive(false);
                tbObj.ShowAlertView("登录成功", AlertViewDuration.Long);
            }
            else
            {
                // A completed reply with a failed login shows this message, which is cleared after
                // the default two seconds.
                passwordErrorTe.text = "---密码错误：请重新输入正确密码（5）---";
                StartCoroutine(ClearTextContent(passwordErrorTe));
            }
        }
        else
        {
            tbObj.ShowAlertView("登录失败:" + err, AlertViewDuration.Long);
        }
    }

    void TbServerBridge__onFindPassword(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isSent)
    {
        ut.ClossLoadingStatu();
        Debug.Log("TbServerBridge__onFindPassword:"
            + "/RequestState " + reqState
            + "/TbAbsoluteData.ErrType " + err
            + "/msg " + msg
            + "/resultString " + isSent);

        if ((reqState == RequestState.Completed)
            && (err == TbAbsoluteData.ErrType.Succeed))
        {
            // Same countdown start as the code-sent reply; on failure the button is enabled so the
            // user can ask again.
            if (isSent)
            {
                tbObj.ShowAlertView("成功发送验证码", AlertViewDuration.Long);
                getAuthCodeBtn.interactable = false;
                getCodeTimer_Int = 60;
                tempTimer = 0;
                isStartTime = true;
            }
            else
            {
                tbObj.ShowAlertView("验证码发送失败", AlertViewDuration.Long);
                Debug.Log("验证码发送失败");
                getAuthCodeBtn.interactable = true;
            }
        }
        else
        {
            tbObj.ShowAlertView("获取失败：" + err, AlertViewDuration.Long);
            Debug.Log("获取失败：" + err);
        }
    }

    void TbServerBridge__onVerifyUserIDReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, IdCardAuthResult result)
    {
        // Replies to ID checks this panel did not send are ignored.
        if (!isCheckIdWatingRes)
        {
            return;
        }
        isCheckIdWatingRes = false;

        ut.ClossLoadingStatu();
        Debug.Log("TbServerBridge__onVerifyUserIDReturn:"
            + "/RequestState " + reqState
            + "/TbAbsoluteData.ErrType " + err
            + "/msg " + msg
            + "/IdCardAuthResult " + result);

        if ((reqState == RequestState.Completed)
            && (err == TbAbsoluteData.ErrType.Succeed))
        {
            switch (result)
            {
                case (IdCardAuthResult.Unknown):
                    break;
                case (IdCardAuthResult.Succeed):
                    ut.ShowTip("验证通过，正在登录", AlertViewDuration.Long);
                    // Logs in with the phone and the password kept from registration;
                    // logInPassword takes a copy for the completion handler.
                    tsb.Tb_UserLogIn(phoneInput.text, registerPwInput.text);
                    logInPassword = registerPwInput.text;
                    isLoginPanelWatingRes = true;
                    ut.ShowLoadingStatu(true);
                    break;
                // Error and BeenUsed only close the loading indicator and show no message.
                case (IdCardAuthResult.Error):
                    break;
                case (IdCardAuthResult.BeenUsed):
                    break;
                case (IdCardAuthResult.AlreadyAuthenticated):
                    ut.ShowTip("之前已通过认证，无需再认证", AlertViewDuration.Long);
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Failed or incomplete requests show the error type as a tip.
            ut.ShowTip("验证失败:" + err, AlertViewDuration.Long);
        }
    }
    #endregion


}
