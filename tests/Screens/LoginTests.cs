/*
 * Drives the login and registration panel through scripted clicks and typing on a Stage, then
 * checks the panel, the shared login state and the text the Stage records as output. Each test
 * builds its own Stage and App inside a using block, so each scene is disposed when the test ends.
 * Paths given to Stage.Click, Enter and TextOf are relative to the Transform passed in, mostly
 * LoginBgP. Every result that depends on a server reply is awaited through Until, and each call is
 * asserted true so that a timeout fails the test.
 */
using Oblavel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    // F4, F5: the login and registration panel (LoginPanelContoller) against the server stand-in.
    public class LoginTests
    {
        [Fact]
        public void F4_PhoneThenPasswordLogsInAndOpensPersonalCentre()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                Transform bg = app.Login.Find("LoginBgP");
                Stage.Click(app.Login, "LoginMainP/LoginBtn");
                // Eleven digits make the Next button interactable; the seven-digit case in the
                // rules test leaves it off.
                Stage.Enter(bg, "PhoneInputP/PhoneInput", "13800000001");
                Assert.True(bg.Find("PhoneInputP/NextBtn").GetComponent<Button>().interactable);
                Stage.Click(bg, "PhoneInputP/NextBtn");
                // 13800000001 is a known number, so Next leads to the password step rather than to
                // RegisterP, and that step echoes the phone back.
                Assert.True(s.Until(() => bg.Find("PasswordInputP").gameObject.activeSelf));
                Assert.Equal("13800000001", Stage.TextOf(bg, "PasswordInputP/PhoneShowTe"));

                Stage.Enter(bg, "PasswordInputP/PasswordInput", "111111");
                Stage.Click(bg, "PasswordInputP/LoginBtn");
                // A successful login hides the login panel. The checks that follow show that it
                // also set HaveLogin, gave this number the Consumer type and saved the phone under
                // UserName.
                Assert.True(s.Until(() => !app.Login.gameObject.activeSelf));
                Assert.True(ApplicationUiTool.Singleton.HaveLogin);
                Assert.Equal(UserType.Consumer, PlayerInfo.instance.UserType);
                Assert.Equal("13800000001", PlayerPrefs.GetString("UserName"));
                Assert.True(app.Personal.Find("PersonalCenterPanel").gameObject.activeSelf);
                // The login call carries the phone with an h0_ prefix, not the bare number,
                // together with the typed password.
                Assert.Contains("LogIn(\"h0_13800000001\", \"111111\")", s.Output);
            }
        }

        [Fact]
        public void F4_WrongPasswordShowsThePanelsErrorText()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                Transform bg = app.Login.Find("LoginBgP");
                Stage.Enter(bg, "PhoneInputP/PhoneInput", "13800000001");
                Stage.Click(bg, "PhoneInputP/NextBtn");
                Assert.True(s.Until(() => bg.Find("PasswordInputP").gameObject.activeSelf));
                Stage.Enter(bg, "PasswordInputP/PasswordInput", "999999");
                Stage.Click(bg, "PasswordInputP/LoginBtn");
                // The error text starts empty, so a non-empty string marks the handled reply. 密码错误
                // is the wrong-password message, and the panel stays open with HaveLogin still
                // false.
                Assert.True(s.Until(() => Stage.TextOf(bg, "PasswordInputP/PasswordErrorTe").Length > 0));
                Assert.Contains("密码错误", Stage.TextOf(bg, "PasswordInputP/PasswordErrorTe"));
                Assert.True(app.Login.gameObject.activeSelf);
                Assert.False(ApplicationUiTool.Singleton.HaveLogin);
            }
        }

        [Fact]
        public void F4_ThePanelsRulesRefuseAShortPhoneAndPassword()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                Transform bg = app.Login.Find("LoginBgP");
                // These input rules are checked without any server call. A seven-digit phone keeps
                // Next off. A five-character password, and a six-character one that holds an
                // underscore, keep Login off. Six letters and digits turn it on.
                Stage.Enter(bg, "PhoneInputP/PhoneInput", "1380000");
                Assert.False(bg.Find("PhoneInputP/NextBtn").GetComponent<Button>().interactable);
                Stage.Enter(bg, "PasswordInputP/PasswordInput", "12345");
                Assert.False(bg.Find("PasswordInputP/LoginBtn").GetComponent<Button>().interactable);
                Stage.Enter(bg, "PasswordInputP/PasswordInput", "pass_word");
                Assert.False(bg.Find("PasswordInputP/LoginBtn").GetComponent<Button>().interactable);
                Stage.Enter(bg, "PasswordInputP/PasswordInput", "abc123");
                Assert.True(bg.Find("PasswordInputP/LoginBtn").GetComponent<Button>().interactable);
            }
        }

        [Fact]
        public void F4_ForgottenPasswordLogsInWithTheSmsCode()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                Transform bg = app.Login.Find("LoginBgP");
                Stage.Enter(bg, "PhoneInputP/PhoneInput", "13800000002");
                Stage.Click(bg, "PhoneInputP/NextBtn");
                Assert.True(s.Until(() => bg.Find("PasswordInputP").gameObject.activeSelf));
                // The forgotten-password path reuses RegisterP but labels its button 登录 (log in)
                // instead of 注册 (register).
                Stage.Click(bg, "PasswordInputP/ForgetPswBtn");
                Assert.True(bg.Find("RegisterP").gameObject.activeSelf);
                Assert.Equal("登录", Stage.TextOf(bg, "RegisterP/RegisterBtn/Text"));
                // The resend button turning non-interactable shows that the SMS code was requested
                // and the countdown started; 130 frames later the field shows 58s.
                Assert.True(s.Until(() => !bg.Find("RegisterP/RegainCode").GetComponent<Button>().interactable));
                s.Frames(130);
                Assert.Equal("58s", Stage.TextOf(bg, "RegisterP/AuthCodeInput/ShowTime"));
                // 123456 is the code that is accepted; 654321 in F5 is refused.
                Stage.Enter(bg, "RegisterP/AuthCodeInput", "123456");
                Stage.Click(bg, "RegisterP/RegisterBtn");
                Assert.True(s.Until(() => !app.Login.gameObject.activeSelf));
                Assert.True(s.Bridge.P_IsUserLogIn);
                // 13800000002 logs in as DesignerOrMerchant, unlike the consumer number in the
                // first test.
                Assert.Equal(UserType.DesignerOrMerchant, PlayerInfo.instance.UserType);
            }
        }

        [Fact]
        public void F5_ConsumerRegistersWithTheSmsCodeAndIsLoggedIn()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                Transform bg = app.Login.Find("LoginBgP");
                Stage.Click(app.Login, "LoginMainP/LoginBtn");
                Stage.Enter(bg, "PhoneInputP/PhoneInput", "13900000009");
                Stage.Click(bg, "PhoneInputP/NextBtn");
                // An unknown number, 13900000009, sends Next straight to RegisterP with the
                // register label.
                Assert.True(s.Until(() => bg.Find("RegisterP").gameObject.activeSelf));
                Assert.Equal("注册", Stage.TextOf(bg, "RegisterP/RegisterBtn/Text"));
                Assert.True(s.Until(() => !bg.Find("RegisterP/RegainCode").GetComponent<Button>().interactable));

                // The first attempt uses a wrong code and must show 验证码错误 (wrong verification
                // code) while the panel stays open, before the right code is tried.
                Stage.Enter(bg, "RegisterP/AuthCodeInput", "654321");
                Stage.Enter(bg, "RegisterP/NewPasswordInput", "abc123");
                Stage.Click(bg, "RegisterP/RegisterBtn");
                Assert.True(s.Until(() => Stage.TextOf(bg, "RegisterP/RegisterErrorTe").Length > 0));
                Assert.Contains("验证码错误", Stage.TextOf(bg, "RegisterP/RegisterErrorTe"));

                Stage.Enter(bg, "RegisterP/AuthCodeInput", "123456");
                Stage.Enter(bg, "RegisterP/NewPasswordInput", "abc123");
                Stage.Click(bg, "RegisterP/RegisterBtn");
                Assert.True(s.Until(() => !app.Login.gameObject.activeSelf));
                Assert.True(s.Bridge.P_IsUserLogIn);
                // After registration nothing is kept under PassWord in PlayerPrefs, yet the login
                // call still used the new password abc123.
                Assert.Equal("", PlayerPrefs.GetString("PassWord"));
                Assert.Contains("LogIn(\"h0_13900000009\", \"abc123\")", s.Output);
            }
        }

        [Fact]
        public void F5_DesignerRegistersThenPassesTheIdCheckAndIsLoggedIn()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                Transform bg = app.Login.Find("LoginBgP");
                // The designer register button goes through the same phone and SMS steps but adds
                // the identity check panel ChekIdP before logging in.
                Stage.Click(app.Login, "LoginMainP/RegisterDesignerBtn");
                Stage.Enter(bg, "PhoneInputP/PhoneInput", "13900000008");
                Stage.Click(bg, "PhoneInputP/NextBtn");
                Assert.True(s.Until(() => bg.Find("RegisterP").gameObject.activeSelf));
                Stage.Enter(bg, "RegisterP/AuthCodeInput", "123456");
                Stage.Enter(bg, "RegisterP/NewPasswordInput", "abc123");
                Stage.Click(bg, "RegisterP/RegisterBtn");
                Assert.True(s.Until(() => bg.Find("ChekIdP").gameObject.activeSelf));

                Button submit = bg.Find("ChekIdP/Bg/Bottom/SubmitBtn").GetComponent<Button>();
                Stage.Enter(bg, "ChekIdP/Bg/Middle/NameInput", "张三丰");
                // With the name filled in, a five-digit ID keeps Submit off and an
                // eighteen-character one turns it on.
                Stage.Enter(bg, "ChekIdP/Bg/Bottom/IdInput", "12345");
                Assert.False(submit.interactable);
                Stage.Enter(bg, "ChekIdP/Bg/Bottom/IdInput", "110101199001011234");
                Assert.True(submit.interactable);
                // The click handler is invoked directly on the Button. The alert text in the
                // output confirms that the check passed before the login panel closed.
                submit.onClick.Invoke();
                Assert.True(s.Until(() => !app.Login.gameObject.activeSelf));
                Assert.Contains("ShowAlertView_L(\"验证通过，正在登录\")", s.Output);
                Assert.True(s.Bridge.P_IsUserLogIn);
            }
        }
    }
}
