using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using SimpleJSON;

namespace Oblavel
{
	public partial class TbServerBridge : MonoBehaviour
	{
		/// <summary>
		/// Builds the text for a failed request and prefers the most specific cause. It returns the
		/// exception message if there is one, else the status of a response that arrived but was
		/// not a success (a 500 reply gives "Status Code 500"), else the request's final state when
		/// there is no response at all.
		/// </summary>
		private static string DescribeRequestError(HTTPRequest req, HTTPResponse res)
		{
			if (req.Exception != null)
				return req.Exception.Message;
			if (res != null)
				return "Status Code " + res.StatusCode;
			return "Request State " + req.State;
		}

		//====================================================================

		#region  1 ID实名认证接口

		//1.1 身份认证
		//业务层面：通过Tb_VerifyUserPersonalId／IVerifyUserPersonalId  调用身份认证，（客户端接口）
		public void Tb_VerifyUserPersonalId(string idCardNumber, string iName)
		{
			// These guards mirror the private method so that a refused call returns before any
			// work is done. The private method repeats them because it is the one that sets the
			// in-progress flag.
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			// A verification that is already pending makes this return silently with no callback,
			// so a caller waiting on _onVerifyUserIDReturn hears nothing about the dropped call.
			if (_VerifyUserPersonalId_InP){
				return;
			}

			// The ID number and name go to the server unchanged here; escaping happens in the
			// private method.
			IVerifyUserPersonalId (idCardNumber, iName);
		}
		/// <summary>
		/// Sends the ID number and name as an escaped GET query to idcard_auth. This is the only
		/// request here whose in-progress flag stays set until the response handler runs, so a
		/// second verification cannot start while one is in flight.
		/// </summary>
		private void IVerifyUserPersonalId(string idCardNumber, string iName)
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (_VerifyUserPersonalId_InP){
				return;
			}
			// The flag is set before the request is built, so a re-entrant call is refused by the
			// check above.
			_VerifyUserPersonalId_InP = true;

			// Both values are escaped with UsingEncoding before MakeParamsString joins them,
			// because they travel in the query string rather than in a body.
			KeyValuePair<string, string>[] ps = new KeyValuePair<string, string>[] {
				new KeyValuePair<string, string>("id_card", WWW.EscapeURL(idCardNumber, UsingEncoding)),
				new KeyValuePair<string, string>("name", WWW.EscapeURL(iName, UsingEncoding))
			};
			// The endpoint name selects the URL through FormRequiredBaseUrl, and the query built
			// from ps is appended to it.
			string getUrl = FormRequiredBaseUrl("idcard_auth") + MakeParamsString (ps);
			// Send only starts the request. The lambda runs later, when BestHTTP finishes, with
			// the request and the response, which may be null.
			new HTTPRequest(new System.Uri(getUrl), HTTPMethods.Get,
				(req, res) =>
				{
					// The flag is cleared first, before any parsing, so every outcome below
					// re-opens verification: success, server error code, field exception or
					// network failure.
					_VerifyUserPersonalId_InP = false;
					// A response counts as usable only if one arrived and IsSuccess holds.
					// Anything else goes to the WebRequestError branch with DescribeRequestError's
					// text.
					if(res!=null && res.IsSuccess)
					{
						string txt = res.DataAsText;
						var N = JSONNode.Parse(txt);
						try{
							// The mapped error type decides the branch. Only ErrType.None reads
							// result. Any other type is still reported with RequestState.Succeed,
							// because the HTTP exchange worked and the failure comes from the
							// server.
							string errorTag = N["error"].Value;
							TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(errorTag);
							if(errType == TbAbsoluteData.ErrType.None){
								// The integer is cast to IdCardAuthResult without a range check,
								// so an unexpected server code arrives as an unnamed enum value
								// rather than as Unknown.
								IdCardAuthResult idCardAuthResult = (IdCardAuthResult)N ["result"].AsInt;
								string msg = "idcard_auth : Return Json Success";
								_onVerifyUserIDReturn(RequestState.Succeed, errType, msg, idCardAuthResult);
							}else{
								string msg = "idcard_auth : Server Return Error Code: " + errType;
								_onVerifyUserIDReturn(RequestState.Succeed, errType, msg, IdCardAuthResult.Unknown);
							}
						}
						catch(System.Exception ex){
							// Exceptions thrown inside the try block are reported as
							// RetValParseError with ErrType.Ignored, which keeps them distinct
							// from server error codes.
							string msg = "idcard_auth parse return json error: " + ex.Message;
							_onVerifyUserIDReturn(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, IdCardAuthResult.Unknown);
						}
					}else{
						string msg = "idcard_auth : " + DescribeRequestError(req, res);
						_onVerifyUserIDReturn(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, IdCardAuthResult.Unknown);
					}
				}
			).Send();
		} 

		#endregion

		//====================================================================

		#region  3 ID注册接口  / En: User Register

		//3.3 注册接口
		//business：此条调用注册接口／En: Call the registration interface
		public void Tb_RegisterUser(string celNumber, string smsCode, string passWord)
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (_RegisterUser_InP){
				return;
			}

			IRegisterUser ( celNumber,  smsCode,  passWord);
		}
		/// <summary>
		/// Posts the mobile number, SMS code and password as a JSON body to register. On success
		/// the reply's nested result carries a RegisterState code and a session id.
		/// </summary>
		private void IRegisterUser(string celNumber, string smsCode, string passWord)
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (_RegisterUser_InP){
				return;
			}
			_RegisterUser_InP = true;
	
			string iUrl = FormRequiredBaseUrl("register");
			// The content type is the only header. It tells the server that RawData is JSON.
			Dictionary<string, string> headers = new Dictionary<string, string>()
				{{"Content-Type", "application/json"}};
			JSONClass body = new JSONClass {
				{ "mobile", celNumber},
				{ "msgcode", smsCode},
				{ "password", passWord}
			};
			// The JSON text from body.ToString() is encoded as UTF-8. Encoding it through
			// ToCharArray gives the same bytes as encoding the string directly.
			byte[] bytea = System.Text.Encoding.UTF8.GetBytes(body.ToString().ToCharArray());

			HTTPRequest request = new HTTPRequest (new System.Uri (iUrl), HTTPMethods.Post,
				(req, res) => {
					if (res != null && res.IsSuccess) {
						string callBody = res.DataAsText;
						var N = JSONClass.Parse (callBody);
						try{
							string errorTag = N["error"].Value;
							TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(errorTag);
							if(errType == TbAbsoluteData.ErrType.None){
								// Here result is an object, not a number: it holds its own result
								// code plus session_id.
								var subN = N ["result"];
								RegisterState registerState = (RegisterState)subN ["result"].AsInt;
								// isRegSucceed is true only when that nested code casts to
								// RegisterState.Succeed. The raw RegisterState is passed along as
								// well, so callers can see other states.
								bool isRegSucceed = registerState == RegisterState.Succeed;
								// _sessionId is overwritten on every reply without an error tag,
								// whatever the RegisterState, so it replaces any id stored
								// earlier.
								_sessionId = subN["session_id"].Value;
								// The log only records whether an id arrived, never the id itself.
								Debug.Log("RegisterNewUser New Session Id: " + (string.IsNullOrEmpty(_sessionId) ? "none" : "received"));
								string msg = "register : Return Json Success";
								_onRegisterUserReturn(RequestState.Succeed, errType, msg, registerState, isRegSucceed);
							}else{
								string msg = "register : Server Return Error Code: " + errType;
								_onRegisterUserReturn(RequestState.Succeed, errType, msg, RegisterState.Unknow, false);
							}
						}catch (System.Exception ex) {
							string msg = "register parse return json error: " + ex.Message;
							_onRegisterUserReturn(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, RegisterState.Unknow, false);
						}
					} else {
						string msg = "register : " + DescribeRequestError(req, res);
						_onRegisterUserReturn(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, RegisterState.Unknow, false);
					}
				}
			);
			// Headers are added, then the body, then Send; all three happen before the in-progress
			// flag is cleared.
			foreach (KeyValuePair<string, string> header in headers)
				request.AddHeader(header.Key, header.Value);
			request.RawData = bytea;
			request.Send ();

			// The flag is cleared as soon as Send returns, not in the handler. It therefore only
			// blocks re-entry during the setup above, and a second registration can be sent while
			// the first reply is pending.
			_RegisterUser_InP = false;
		}

		#endregion

		//====================================================================

		#region 3.5 找回密码接口 / En: Find password 

		//3.6 找回密码 /En: find password
		//此条调用找回密码／En: call this Find password
		public void Tb_FindPassWord(string celNum)
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (_FindPassWord_InP){
				return;
			}
			IFindPassWord (celNum);
		}
		/// <summary>
		/// Asks find_password for the given mobile number via GET. The reply's top-level result
		/// means success only when it is exactly 1; 0 or any other number gives false.
		/// </summary>
		private void IFindPassWord(string celNum)
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (_FindPassWord_InP){
				return;
			}
			_FindPassWord_InP = true;

			KeyValuePair<string, string>[] ps = new KeyValuePair<string, string>[] {
				new KeyValuePair<string, string>("mobile", WWW.EscapeURL(celNum, UsingEncoding))
			};
			string getUrl = FormRequiredBaseUrl ("find_password") + MakeParamsString (ps);

			new HTTPRequest(new System.Uri(getUrl), HTTPMethods.Get, 
				(req, res) => {
					if(res != null && res.IsSuccess){
						string callBck = res.DataAsText;
						var N = JSONNode.Parse (callBck);
						try{
							string errorTag = N["error"].Value;
							TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(errorTag);
							if(errType == TbAbsoluteData.ErrType.None){
								// Unlike the login and register replies, result here is a plain
								// number, not a nested object.
								bool isSucceed = N ["result"].AsInt == 1;
								string msg = "find_password : Return Json Success";
								_onFindPassword (RequestState.Succeed, errType, msg, isSucceed);
							}else{
								string msg = "find_password : Server Return Error Code: " + errType;
								_onFindPassword(RequestState.Succeed, errType, msg, false);
							}
						}catch (System.Exception ex) {
							string msg = "find_password parse return json error: " + ex.Message;
							_onFindPassword(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, false);
						}
					}else{
						string msg = "find_password : " + DescribeRequestError(req, res);
						_onFindPassword(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, false);
					}
				}
			).Send ();
			// As with register, the flag drops right after Send, before the reply arrives.
			_FindPassWord_InP = false;
		}

		#endregion

		//====================================================================

		#region  3.6 登录接口 / En: User LogIn Interface

		//3.6.1 登录接口（使用手机和密码）
		// businiss logIn
		public void Tb_UserLogin_UsingMobile(string celNumber, string msgCode, string newPassWord)
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			// Only one user may be logged in. While P_IsUserLogIn is true this returns with no
			// callback, until that flag becomes false again.
			if (P_IsUserLogIn) //只允许登录一个用户
			{
				return;
			}

			if (_UserLogin_UsingMobile_InP){
				return;
			}
            IUserLogin_UsingMobile(celNumber, msgCode, newPassWord);
        }
		/// <summary>
		/// Posts the mobile number, SMS code and password as JSON to mobile_login. The nested
		/// result sets P_IsUserLogIn and _sessionId, which later requests depend on.
		/// </summary>
		private void IUserLogin_UsingMobile(string celNumber, string msgCode, string newPassWord)
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (P_IsUserLogIn) //只允许登录一个用户
			{
				return;
			}

			if (_UserLogin_UsingMobile_InP){
				return;
			}
			_UserLogin_UsingMobile_InP = true;

			var iUrl = FormRequiredBaseUrl("mobile_login");
			Dictionary<string, string> headers = new Dictionary<string, string>()
				{{"Content-Type", "application/json"}};
			string password = newPassWord;
			JSONClass body = new JSONClass {
				{ "mobile", celNumber},
				{ "msgcode", msgCode},
				{ "password", password}
			};
			// Same body encoding as register: the JSONClass text is turned into UTF-8 bytes for
			// RawData.
			byte[] bytea = System.Text.Encoding.UTF8.GetBytes(body.ToString().ToCharArray());
			HTTPRequest request = new HTTPRequest (new System.Uri (iUrl), HTTPMethods.Post,  (req, res) => {
				if (res != null && res.IsSuccess) {
					string callBody = res.DataAsText;

					var N = JSONClass.Parse (callBody);
					try{
						string errorTag = N["error"].Value;
						TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(errorTag);
						if(errType == TbAbsoluteData.ErrType.None){
							var subN = N ["result"];
							// Only a nested result of exactly 1 counts as logged in. Any other
							// value stores false in P_IsUserLogIn even though the request itself
							// succeeded.
							bool reallyIn = subN["result"].AsInt == 1;
							P_IsUserLogIn = reallyIn;
							// The session id is stored even when reallyIn is false.
							_sessionId = subN["session_id"].Value;

							UserType uType = UserType.Unknown;
							// SimpleJSON's lookup for an absent key compares equal to null, so a
							// reply without user_type leaves uType as Unknown. A present value is
							// cast unchecked, so 2 becomes (UserType)2.
							if(subN["user_type"] != null){
								int u = subN["user_type"].AsInt;
								uType = (UserType)u;
							}

							// -1 marks a successful reply that had no times field. The error
							// branches below pass 0 instead.
							int times = -1;
							if(subN["times"] != null){
								times = subN["times"].AsInt;
							} 

							string msg = "mobile_login : Return Json Success";
							// The callback receives the login flag as just stored, which equals
							// reallyIn here.
							_onLogInCompleted (RequestState.Succeed, errType, msg, uType, P_IsUserLogIn, times);
						}else{
							string msg = "mobile_login : Server Return Error Code: " + errType;
							// A server error leaves P_IsUserLogIn untouched, and it is still false
							// because of the guard above.
							_onLogInCompleted (RequestState.Succeed, errType, msg, UserType.Unknown, false, 0);
						}
					}catch (System.Exception ex) {
						string msg = "mobile_login parse return json error: " + ex.Message;
						_onLogInCompleted(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, UserType.Unknown, false, 0);
					}
				} else {
					string msg = "mobile_login : " + DescribeRequestError(req, res);
					_onLogInCompleted(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, UserType.Unknown, false, 0);
				}
			}
			);
			foreach (KeyValuePair<string, string> header in headers)
				request.AddHeader(header.Key, header.Value);
			request.RawData = bytea;
			request.Send ();

			// The flag drops right after Send, so only the login guard above blocks a second call
			// once P_IsUserLogIn has become true.
			_UserLogin_UsingMobile_InP = false;
		}

		#endregion

		//====================================================================

		#region  3.13 获取个人信息接口

		//3.13.1	获取个人信息接口
        public void Tb_GetUserInfo()
        {
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			// Requires a logged-in user. If the bridge is not ready, no user is logged in or a
			// request is pending, this returns with no callback.
			if (!P_IsUserLogIn)
				return;

			if (_GetUserInfo_InP){
				return;
			}

            IGetUserInfo();
        }
        /// <summary>
        /// Fetches user_info with no query parameters. On success it reads name, thumbnail URL,
        /// region name and address from result, caches them in _userInfo and hands the same object
        /// to the callback.
        /// </summary>
        private void IGetUserInfo()
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

            if (!P_IsUserLogIn) 
                return;

			if (_GetUserInfo_InP){
				return;
            }
            _GetUserInfo_InP = true;

            string iUrl = FormRequiredBaseUrl ("user_info");

			new HTTPRequest (new System.Uri (iUrl), HTTPMethods.Get, 
                (req, res) => {
					if(res != null && res.IsSuccess){
						string callBck = res.DataAsText;

						var N = JSONNode.Parse (callBck);
						try{
                            string errorTag = N["error"].Value;
                            TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(errorTag);
                            if (errType == TbAbsoluteData.ErrType.None){
                                var subN = N ["result"];
                                string fName = subN["user_name"].Value;
                                string urUrl = subN["user_thumb"].Value;
                                string rName = subN["region_name"].Value; 
                                string rAdd = subN["user_address"].Value;
								// These four fields are the only ones read; the last two
								// constructor arguments get 0 and null. _userInfo is replaced only
								// on this path, so a failed request keeps the last cached value.
								_userInfo = new TbUserInfo(fName, urUrl, rName, rAdd, 0, null);
								string msg = "user_info : Return Json Success";
								_onGetUserInfoReturn(RequestState.Succeed, errType, msg, _userInfo);
							}else{
								string msg = "user_info : Server Return Error Code: " + errType;
								// Failures pass null to the callback, not the cached _userInfo.
								_onGetUserInfoReturn(RequestState.Succeed, errType, msg,  null);
							}
						}catch (System.Exception ex) {
							string msg = "user_info parse return json error: " + ex.Message;
							_onGetUserInfoReturn(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
						}
					} else {
						string msg = "user_info : " + DescribeRequestError(req, res);
						_onGetUserInfoReturn(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, null);
					}
				}
			).Send ();
            // Cleared right after Send, not when the reply arrives.
            _GetUserInfo_InP = false;
        } 

		#endregion

		//====================================================================

		#region  3.15 获取银行列表接口

		//获取银行列表接口
        public void Tb_GetBank()
        {
			// No login is needed for the bank list, only an initialised bridge.
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (_GetBank_InP){
				return;
			}
            IGetBank();
        }
        /// <summary>
        /// Fetches the bank list from get_bank. result is read as an array of objects with id and
        /// name, each turned into a TbBankInfoLite in server order.
        /// </summary>
        private void IGetBank()
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (_GetBank_InP){
				return;
			}
            _GetBank_InP = true;

            string iUrl = FormRequiredBaseUrl("get_bank");
			new HTTPRequest (new System.Uri (iUrl), HTTPMethods.Get,
				(req, res) => {
					if(res != null && res.IsSuccess){
						string callBck = res.DataAsText;

						var N = JSONNode.Parse (callBck);
						try{
							string errorTag = N["error"].Value;
							TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(errorTag);
							if(errType == TbAbsoluteData.ErrType.None){
								var subN = N ["result"];

								// bkTable stays null when result is absent or empty, so a
								// successful call can still deliver null, just like the error
								// paths.
								TbBankInfoLite[] bkTable = null;
								// For a result of two entries such as
								// [{"id":"3","name":"A"},{"id":"7","name":"B"}], a two-slot array
								// is made and the loop fills indices 0 and 1.
								if(subN != null && subN.Count > 0){
									bkTable = new TbBankInfoLite[subN.Count];
									for(int i = 0; i < bkTable.Length; i ++){
									string bankId = subN[i]["id"].Value;
									string bName = subN[i]["name"].Value;
										bkTable[i] = new TbBankInfoLite(bankId, bName);
									}
								}

								string msg = "get_bank : Return Json Success";
								_onGetBank(RequestState.Succeed, errType, msg, bkTable);
							}else{
								string msg = "get_bank : Server Return Error Code: " + errType;
								_onGetBank(RequestState.Succeed, errType, msg, null);
							}
						}catch (System.Exception ex) {
							string msg = "get_bank parse return json error: " + ex.Message;
							_onGetBank(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
						}
					} else {
						string msg = "get_bank : " + DescribeRequestError(req, res);
						_onGetBank(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, null);
					}
				}
			).Send ();
            // Cleared right after Send, not when the reply arrives.
            _GetBank_InP = false;
        } 

		#endregion

		//====================================================================

		#region 3.16 查询可绑定账户类型接口 / En: 3.16 Bind account type interface query

		//3.16.1	查询可绑定账户类型接口
        public void Tb_GetPayType()
        {
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			// Requires a logged-in user; a refused call produces no callback.
			if (!P_IsUserLogIn)
				return;

			if (_GetPayType_InP){
				return;
			}

            IGetPayType();
        }
        /// <summary>
        /// Reads get_pay_type. Its result is a single object with type, name, bank_id and
        /// real_name, not a list, and it yields one TbPayTypeInfo.
        /// </summary>
        private void IGetPayType()
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

            if (!P_IsUserLogIn) 
                return;

			if (_GetPayType_InP){
				return;
			} 
            _GetPayType_InP = true;

            string iUrl = FormRequiredBaseUrl("get_pay_type");
			new HTTPRequest (new System.Uri (iUrl), HTTPMethods.Get,
				(req, res) => {
					if(res != null && res.IsSuccess){
						string callBck = res.DataAsText;

						var N = JSONNode.Parse (callBck);
						try{
							string errorTag = N["error"].Value;
							TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(errorTag);
							if(errType == TbAbsoluteData.ErrType.None){
								var subN = N ["result"];
								// All four fields are taken as strings, including type, so no
								// numeric conversion happens here.
								string tp = subN["type"].Value;
								string nm = subN["name"].Value;
								string bkId = subN["bank_id"].Value;
								string rName = subN["real_name"].Value;

								TbPayTypeInfo pInfo = new TbPayTypeInfo(tp, nm, bkId, rName);

								string msg = "get_pay_type : Return Json Success";
								_OnGetPayType(RequestState.Succeed, errType, msg, pInfo);
							}else{
								string msg = "get_pay_type : Server Return Error Code: " + errType;
								_OnGetPayType(RequestState.Succeed, errType, msg, null);
							}
						}catch (System.Exception ex) {
							string msg = "get_pay_type parse return json error: " + ex.Message;
							_OnGetPayType(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
						}
					} else {
						string msg = "get_pay_type : " + DescribeRequestError(req, res);
						_OnGetPayType(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, null);
					}
				}
			).Send ();
            // Cleared right after Send, not when the reply arrives.
            _GetPayType_InP = false;
        }

		#endregion

		//====================================================================

		#region 3.17 绑定支付类型接口 / En: Call payment type links to interfaces

		//3.17.1	绑定支付类型接口
		//业务调用 外部的业务中调用此个接口 即可 En:: Call in the business outside business call the interface can
        public void Tb_PayMoney(PayType pType, string accountName, string moneyAmt, string realName, string bankId = null)
        {
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			// Paying requires a logged-in user as well as an initialised bridge.
			if (!P_IsUserLogIn)
				return;

			if (_PayMoney_InP){
				return;
			}

			// A bank-card payment without a bankId is refused with only a log line. No callback
			// fires, so the caller must validate before calling.
			if(string.IsNullOrEmpty(bankId) && pType == PayType.BankCardPay){
				Debug.Log("On Tb_PayMoney : Requires Bank Id upon choosing PayType As BankCard,需要传进bankId，如果选择用银行卡");
				return;
			}

			// The server receives the enum's integer value as type: a PayType whose value is 2 is
			// sent as "2".
			int pTypeI = (int)pType;

			string bkId = bankId;
			// Alipay and WXPay never send bank_id, because a supplied id is dropped for them.
			// Other pay types keep whatever bankId was passed.
			if(!string.IsNullOrEmpty(bkId)){
				if(pType == PayType.Alipay || pType == PayType.WXPay){
					bkId = null;
				}
			}
			IPayMoney(pTypeI.ToString(), accountName, moneyAmt, realName, bkId);
		}
		//Business call / En: Internal calls
		private void IPayMoney(string type, string accountName, string moneyAmt, string realNam, string bkId)
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (!P_IsUserLogIn)
				return;

			if (_PayMoney_InP){
				return;
			}

			// From here IPayMoney sends a GET to pay_money with the pay type, account name,
			// amount, real name and optional bank id as query parameters.
			_PayMoney_InP = true;

			// Every value is escaped with UsingEncoding. The amount is passed on as the caller's
			// string, unconverted.
			Dictionary<string, string> incrs = new Dictionary<string, string>(){
                {"type", WWW.EscapeURL(type, UsingEncoding)},
                { "name",  WWW.EscapeURL(accountName, UsingEncoding)},
                { "money",  WWW.EscapeURL(moneyAmt, UsingEncoding)},
                { "real_name",  WWW.EscapeURL(realNam, UsingEncoding)}};

			// bank_id is added only when it is non-empty, so the query carries four or five
			// parameters.
			if (!string.IsNullOrEmpty(bkId))
				incrs.Add("bank_id", WWW.EscapeURL(bkId, UsingEncoding));

			// A Dictionary is passed here where the other requests pass a KeyValuePair array; the
			// result is appended to the pay_money URL.
			string paramstr = MakeParamsString(incrs);
            string getUrl = FormRequiredBaseUrl("pay_money") + paramstr;

			new HTTPRequest (new System.Uri (getUrl), HTTPMethods.Get,
				(req, res) =>
				{
					if(res != null && res.IsSuccess)
					{
						string txt = res.DataAsText;
						var N = JSONNode.Parse(txt);
						try{
							string errorTag = N["error"].Value;
							TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(errorTag);
							if(errType == TbAbsoluteData.ErrType.None){
							    // A result of exactly 1 means the server accepted the payment. Any
							    // other value reports false while RequestState stays Succeed.
							    bool pResult = N ["result"].AsInt == 1;
								string msg = "pay_money : Return Json Success";
								_OnPayMoney(RequestState.Succeed, errType, msg, pResult);
							}else{
								string msg = "pay_money : Server Return Error Code: " + errType;
								_OnPayMoney(RequestState.Succeed, errType, msg, false);
							}
						}
						catch(System.Exception ex){
							string msg = "pay_money parse return json error: " + ex.Message;
							_OnPayMoney(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, false);
						}
					}else{
						string msg = "pay_money : " + DescribeRequestError(req, res);
						_OnPayMoney(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, false);
					}
				}
			).Send ();

			// Cleared right after Send, so a second payment is not blocked while this reply is
			// pending.
			_PayMoney_InP = false;
		} 

		#endregion

		//====================================================================

		#region  3.18 获取推广码 /En: Get the promo code

		//3.18.1	获取推广码接口
        public void Tb_GetPromoCode()
        {
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			// Requires login like the user-info request; a refused call produces no callback.
			if (!P_IsUserLogIn)
				return;

			if (_GetPromoCode_InP){
				return;
			}

            IGetPromoCode();
        }
        /// <summary>
        /// Reads promo_code. The nested result holds a flag (result == 1) and the promo_code
        /// string.
        /// </summary>
        private void IGetPromoCode()
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

            if (!P_IsUserLogIn) 
                return;

			if (_GetPromoCode_InP){
				return;
			} 
            _GetPromoCode_InP = true;

            string iUrl = FormRequiredBaseUrl("promo_code");
			new HTTPRequest (new System.Uri (iUrl), HTTPMethods.Get,
				(req, res) => {
					if(res != null && res.IsSuccess){
						string callBck = res.DataAsText;

						var N = JSONNode.Parse (callBck);
						try{
							string errorTag = N["error"].Value;
							TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(errorTag);
							if(errType == TbAbsoluteData.ErrType.None){
								var subN = N ["result"];
								// isMmb is true only for 1. The promo code string is passed on
								// whatever isMmb is.
								bool isMmb = subN["result"].AsInt == 1;
								string proCode = subN["promo_code"].Value;
								string msg = "promo_code : Return Json Success";
								_onGetPromoCode(RequestState.Succeed, errType, msg, isMmb, proCode);
							}else{
								string msg = "promo_code : Server Return Error Code: " + errType;
								_onGetPromoCode(RequestState.Succeed, errType, msg, false, null);
							}
						}catch (System.Exception ex) {
							string msg = "promo_code parse return json error: " + ex.Message;
							_onGetPromoCode(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, false, null);
						}
					} else {
						string msg = "promo_code : " + DescribeRequestError(req, res);
						_onGetPromoCode(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, false, null);
					}
				}
			).Send ();
            // Cleared right after Send, not when the reply arrives.
            _GetPromoCode_InP = false;
        }

		#endregion

		//====================================================================

		#region  3.19 获得城市二级菜单接口 / En: 3.19 get the city accordion interface

		//获得城市二级菜单接口
		public void Tb_GetRegion(string regionId)
		{
			// Region lookup needs no login, only an initialised bridge.
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (_GetRegion_InP){
				return;
			}
			IGetRegion (regionId);
		}
		/// <summary>
		/// Fetches the entries under regionId from get_region as an array of region_id, region_name
		/// and son, building one TbRegionNode each in server order.
		/// </summary>
		private void IGetRegion(string regionId)
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (_GetRegion_InP){
				return;
			}
			_GetRegion_InP = true;

			KeyValuePair<string, string>[] ps = new KeyValuePair<string, string>[] {
				new KeyValuePair<string, string>("region_id", WWW.EscapeURL(regionId, UsingEncoding))
			};
			string getUrl = FormRequiredBaseUrl ("get_region") + MakeParamsString (ps);

			new HTTPRequest (new System.Uri (getUrl), HTTPMethods.Get, 
				(req, res) => {
					if(res != null && res.IsSuccess){
						string callBck = res.DataAsText;

						var N = JSONNode.Parse (callBck);
						try{
							string errorTag = N["error"].Value;
							TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(errorTag);
							if(errType == TbAbsoluteData.ErrType.None){
								var subN = N ["result"];
								// Unlike the bank list, the array is always allocated from
								// result's Count, so an empty or absent result gives a zero-length
								// array rather than null.
								TbRegionNode[] bkTable = new TbRegionNode[subN.Count];
								for(int i = 0; i < bkTable.Length; i ++){
									string regnId = subN[i]["region_id"].Value;
									string rgnName = subN[i]["region_name"].Value;
									// son becomes a bool: 1 gives true, and anything else, such as
									// 0 or an absent field, gives false.
									bool sn = subN[i]["son"].AsInt == 1;
									bkTable[i] = new TbRegionNode(regnId, rgnName, sn);
								}
								string msg = "get_region : Return Json Success";
								_onGetRegion(RequestState.Succeed, errType, msg, bkTable);
							}else{
								string msg = "get_region : Server Return Error Code: " + errType;
								_onGetRegion(RequestState.Succeed, errType, msg, null);
							}
						}catch (System.Exception ex) {
							string msg = "get_region parse return json error: " + ex.Message;
							_onGetRegion(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
						}
					} else {
						string msg = "get_region : " + DescribeRequestError(req, res);
						_onGetRegion(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, null);
					}
				}
			).Send ();
			// Cleared right after Send, not when the reply arrives.
			_GetRegion_InP = false;
		} 

		#endregion

		//====================================================================

		#region 3.20 获得小区名称接口 /En: 3.20 Get Community interface

		//获得住区名称接口
		public void Tb_GetCommunity(string regionId)
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (_GetCommunity_InP){
				return;
			}
			IGetCommunity (regionId);
		}
		/// <summary>
		/// Has the same shape as the region request but calls get_community, keyed by the same
		/// region_id parameter, and builds TbCommunityNode entries.
		/// </summary>
		private void IGetCommunity(string regionId)
		{
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (_GetCommunity_InP){
				return;
			}
			_GetCommunity_InP = true;

			KeyValuePair<string, string>[] ps = new KeyValuePair<string, string>[] {
				new KeyValuePair<string, string>("region_id", WWW.EscapeURL(regionId, UsingEncoding))
			};
			string getUrl = FormRequiredBaseUrl ("get_community") + MakeParamsString (ps);

			new HTTPRequest (new System.Uri (getUrl), HTTPMethods.Get, 
				(req, res) => {
					if(res != null && res.IsSuccess){
						string callBck = res.DataAsText;

						var N = JSONNode.Parse (callBck);
						try{
							string errorTag = N["error"].Value;
							TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(errorTag);
							if(errType == TbAbsoluteData.ErrType.None){
								var subN = N ["result"];
								// As with regions, an empty result yields a zero-length array, not
								// null.
								TbCommunityNode[] bkTable = new TbCommunityNode[subN.Count];
								for(int i = 0; i < bkTable.Length; i ++){
									string communityId = subN[i]["community_id"].Value;
									string communityName = subN[i]["community_name"].Value;
									// Here son is passed on as its raw string, whereas region and
									// block entries turn son into a bool.
									string sn = subN[i]["son"].Value;
									bkTable[i] = new TbCommunityNode(communityId, communityName, sn);
								}
								string msg = "get_community : Return Json Success";
								_onGetCommunity(RequestState.Succeed, errType, msg, bkTable);
							}else{
								string msg = "get_community : Server Return Error Code: " + errType;
								_onGetCommunity(RequestState.Succeed, errType, msg, null);
							}
						}catch (System.Exception ex) {
							string msg = "get_community parse return json error: " + ex.Message;
							_onGetCommunity(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
						}
					} else {
						string msg = "get_community : " + DescribeRequestError(req, res);
						_onGetCommunity(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, null);
					}
				}
			).Send ();
			// Cleared right after Send, not when the reply arrives.
			_GetCommunity_InP = false;
		} 

        //====================================================================

        //3.21 获取小区座幢列表接口
		public void Tb_GetBlocks(string communityId)
        {
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (_GetBlocks_InP){
				return;
			}
			IGetBlocks (communityId);
        }
		/// <summary>
		/// Fetches the blocks of a community from get_block, keyed by community_id, into
		/// TbBlockNode entries in server order.
		/// </summary>
		private void IGetBlocks(string communityId)
        {
			if (!P_IsServerBridgeInit) 
			{
				return;
			}

			if (_GetBlocks_InP){
				return;
			}
            _GetBlocks_InP = true;

			KeyValuePair<string, string>[] ps = new KeyValuePair<string, string>[] {
				new KeyValuePair<string, string>("community_id", WWW.EscapeURL(communityId, UsingEncoding))
			};
			string getUrl = FormRequiredBaseUrl ("get_block") + MakeParamsString (ps);

			new HTTPRequest(new System.Uri(getUrl), HTTPMethods.Get, 
                (req, res) => {
					if(res != null && res.IsSuccess){
						string callBck = res.DataAsText;

						var N = JSONNode.Parse (callBck);
						try{
							string errorTag = N["error"].Value;
							TbAbsoluteData.ErrType errType = TbAbsoluteData.GetTbServerError(errorTag);
							if(errType == TbAbsoluteData.ErrType.None){
								var subN = N ["result"];
								// An empty result gives a zero-length array. Each son becomes a
								// bool through == 1, as for regions.
								TbBlockNode[] bkTable = new TbBlockNode[subN.Count];
								for(int i = 0; i < bkTable.Length; i ++){
									string bId = subN[i]["block_id"].Value;
									string bName = subN[i]["block_name"].Value;
									bool sn = subN[i]["son"].AsInt == 1;
									bkTable[i] = new TbBlockNode(bId, bName, sn);
								}
								string msg = "get_block : Return Json Success";
								_onGetBlocks(RequestState.Succeed, errType, msg, bkTable);
							}else{
								string msg = "get_block : Server Return Error Code: " + errType;
								_onGetBlocks(RequestState.Succeed, errType, msg, null);
							}
						}catch (System.Exception ex) {
							string msg = "get_block parse return json error: " + ex.Message;
							_onGetBlocks(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
						}
					} else {
						string msg = "get_block : " + DescribeRequestError(req, res);
						_onGetBlocks(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, null);
					}
				}
			).Send ();
            // Cleared right after Send, so like the other lookups only the synchronous setup is
            // guarded.
            _GetBlocks_InP = false;
        }

		#endregion
    }
}
