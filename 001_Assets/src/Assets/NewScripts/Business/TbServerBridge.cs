/*
 * Wraps a set of server HTTP endpoints: adding goods to an order, confirming a payment, order
 * lookup, account balance, pay log, paged design-work listings and re-login. Public Tb_ methods
 * forward to private I-methods, which build the request with BestHTTP and read the SimpleJSON
 * reply. Each request except relogin runs the same steps: check that the bridge is initialised
 * (and for account-bound calls that the user is logged in), refuse if that endpoint's in-progress
 * flag is set, set the flag, send, then clear the flag first thing in the response callback.
 * Results go to per-endpoint callback fields in one of three states: WebRequestError when the HTTP
 * call failed, Succeed paired with the server's error type when JSON arrived, or RetValParseError
 * when reading the JSON threw. The listing handlers store the prev_page and next_page links from
 * each good reply so the WantNext methods can step between pages.
 */
using UnityEngine;
using System;
using BestHTTP;
using System.Text;
using SimpleJSON;
using System.Collections.Generic;
//
// 前台接口桥
//
namespace Oblavel
{
    #region "前台接口"

    public partial class TbServerBridge : MonoBehaviour
    {

        /// <summary>
        /// Public entry for confirming a paid order. Like the other Tb_ methods, it returns
        /// silently when a guard fails. Nothing is sent and no callback fires, so a caller must not
        /// wait on a reply after a refused call.
        /// </summary>
        public void Tb_ConfirmOrder(
            string orderNameOrNum,
            TbAbsoluteData.PayType payType,
            string payOrderNumberInvoice, string moneyAmt)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsServerBridgeInit)
                return;
            if (_ConfirmOrder_InP)
                return;

            // The PayType enum is turned into its wire string here, so IConfirmOrder only deals
            // with the string form.
            IConfirmOrder(orderNameOrNum, TbAbsoluteData.GetPayTypeString(payType), payOrderNumberInvoice, moneyAmt);
        }

        /// <summary>
        /// Looks up orders by serial number. Neither this wrapper nor IGetUserOrderInfo checks for
        /// a logged-in user, unlike the account and pay-log calls.
        /// </summary>
        public void Tb_GetUserOrderInfo(string orderSerialNumber)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (_GetUserOrderInfo_InP)
                return;

            IGetUserOrderInfo(orderSerialNumber);
        }


        /// <summary>
        /// Both this wrapper and IAccountInfo require a logged-in user. When the user is not logged
        /// in, nothing is sent and _onAccountInfoReturn is never raised.
        /// </summary>
        public void Tb_AccountInfo()
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_AccountInfo_InP)
                return;

            IAccountInfo();
        }

        /// <summary>
        /// Same guards as the account call: initialised bridge, logged-in user and no pay-log
        /// request already pending.
        /// </summary>
        public void Tb_PayLog()
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_PayLog_InP)
                return;

            IPayLog();
        }

        /// <summary>
        /// Every filter defaults to null so callers pass only the ones they use. IGetDesignWorks
        /// drops any null or empty filter from the query. It sends nothing at all when all eight
        /// string filters are empty, even if option, hallOption or orderOpt are set.
        /// </summary>
        public void Tb_GetDesignWorks(
            string designerId = null,
            string wkName = null,
            string roomTypeId = null,
            string roomSpace = null,
            string designTypeId = null,
            string money = null,
            string communityId = null,
            string keywordSearch = null,
            ShowMyWorkOption option = ShowMyWorkOption.PublishedOnly,
            DesignWorkIsHallOption hallOption = DesignWorkIsHallOption.Ignored,
            DesignWorkIsOrderOption orderOpt = DesignWorkIsOrderOption.Ignored)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (_GetDesignWorks_InP)
                return;

            IGetDesignWorks(designerId, wkName, roomTypeId, roomSpace,
                designTypeId, money, communityId, keywordSearch, option, hallOption, orderOpt);
        }

        /// <summary>
        /// 支持前进后退
        /// </summary>
        public void Tb_GetDesignWorks_WantNext(bool isWantNext)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (_GetDesignWorks_InP)
                return;

            // Paging reuses the prev and next links stored from the last good works_list reply, so
            // it only moves after a filtered search or an earlier page step has succeeded.
            IGetDesignWorks_WantNext(isWantNext);
        }

        /// <summary>
        /// The option is sent as the status filter. Both option and identifier are echoed back to
        /// _onGetMyDesignWorks. The identifier never reaches the server and lets the caller tell
        /// replies apart.
        /// </summary>
        public void Tb_GetMyDesignWorks(ShowMyWorkOption option, string identifier = null)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (_MyDesignWorks_InP)
                return;

            IGetMyDesignWorks(option, identifier);
        }


        /// <summary>
        /// 前进后退
        /// </summary>
        public void Tb_GetMyDesignWorks_WantNext(bool isWantNext, ShowMyWorkOption option, string identifier = null)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (_MyDesignWorks_InP)
                return;

            // Shares the _MyDesignWorks_InP flag with the first-page request, so a page step is
            // refused while any my-works request is pending. Option and identifier are not added
            // to the URL; they are only handed on to the callback.
            IGetMyDesignWorks_WantNext(isWantNext, option, identifier);
        }

        /// <summary>
        /// This wrapper checks only _GetMyWorkNames_InP, not the my-works listing flag.
        /// </summary>
        public void Tb_GetMyWorkNames(ShowMyWorkOption option, string identifier = null)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (_GetMyWorkNames_InP)
                return;

            IGetMyWorkNames(option, identifier);
        }
        #endregion
        #region "接口实现"

        /// <summary>
        /// Sends the goods IDs to add_order as one comma-joined, URL-escaped goods_id parameter.
        /// </summary>
        private void IAddToOrder(string[] goodIds, bool isForce)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_AddToOrder_InP)
                return;
            // An empty array returns before the in-progress flag is set, so no request is made and
            // no callback fires.
            if (goodIds.Length < 1)
                return;
            _AddToOrder_InP = true;

            // force is a two-valued flag: isForce true sends "1" and false sends "2", not "0".
            string forceValue = isForce ? "1" : "2";
            var pairs = new KeyValuePair<string, string>[]
            {
                    new KeyValuePair<string, string> ("goods_id",
                        WWW.EscapeURL(TbUtils.ConcatStringArrayNoEncodingWith(goodIds, ","), UsingEncoding)),
                    new KeyValuePair<string, string> ("force",
                        WWW.EscapeURL(forceValue, UsingEncoding))
            };
            string url = FormRequiredBaseUrl("add_order") + MakeParamsString(pairs);

            new HTTPRequest(new Uri(url), HTTPMethods.Get,
                    (HTTPRequest req, HTTPResponse res) =>
                    {
                        // The flag is cleared before any parsing, so a failure below still leaves
                        // add_order callable again.
                        _AddToOrder_InP = false;
                        if (res != null && res.IsSuccess)
                        {
                            string result = res.DataAsText;
                            JSONNode root = JSONNode.Parse(result);

                            try
                            {
                                string errCode = root["error"].Value;
                                var errType = TbAbsoluteData.GetTbServerError(errCode);
                                if (errType == TbAbsoluteData.ErrType.None)
                                {
                                    var resultNode = root["result"];
                                    // The outer result node holds a nested result flag. Only the
                                    // integer 1 counts as success; any other value gives false.
                                    bool appendOrderSuccess = resultNode["result"].AsInt == 1;
                                    var failGoodsNode = resultNode["fail_goods"];
                                    string[] failGoodIds = null;
                                    // failGoodIds stays null when fail_goods has no elements, so
                                    // callbacks must accept null rather than an empty array. For
                                    // example, fail_goods ["12","15"] yields a two-element array
                                    // in the same order.
                                    if (failGoodsNode.Count > 0)
                                    {
                                        failGoodIds = new string[failGoodsNode.Count];

                                        for (int i = 0; i < failGoodIds.Length; i++)
                                        {
                                            // Relies on SimpleJSON's implicit conversion of a node
                                            // to its string value.
                                            failGoodIds[i] = failGoodsNode[i];
                                        }
                                    }

                                    string sucStr = "add_order : Return Json Success";
                                    _onAddToOrder(
                                        RequestState.Succeed, errType,
                                        sucStr,
                                        appendOrderSuccess, failGoodIds);
                                }
                                else
                                {
                                    // A non-None server error still reports RequestState.Succeed,
                                    // because the HTTP exchange and the JSON read both worked.
                                    // Callers tell a server refusal apart by errType, and get
                                    // false and null for the payload.
                                    string sucStr = "add_order : Server Return Error Code: " + errType;
                                    _onAddToOrder(
                                        RequestState.Succeed, errType,
                                        sucStr,
                                        false, null);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception while reading fields is reported as
                                // RetValParseError, with errType Ignored and no payload.
                                string retValParseErrStr = "add_order parse return json error: " + ex.Message;
                                _onAddToOrder(
                                    RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored,
                                    retValParseErrStr,
                                    false, null);
                            }
                        }
                        else
                        {
                            // The failure text prefers the exception message, then the HTTP status
                            // code when a response exists, then the request state. For instance, a
                            // 500 reply with no exception gives "add_order : 500".
                            string failStr = "add_order : " + (req.Exception != null ? req.Exception.Message : (res != null ? res.StatusCode.ToString() : req.State.ToString()));
                            _onAddToOrder(
                                RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored,
                                failStr,
                                false, null);
                        }

                    })
                .Send();
        }

        /// <param name="orderNameOrNum">订单号或单子名</param>
        /// <param name="payType">支付宝"1" 微信"2"</param>
        /// <param name="payOrderNumberInvoice">支付返回的订单号</param>
        /// <param name="moneyAmt">支付金额</param>
        private void IConfirmOrder(string orderNameOrNum,
            string payType,
            string payOrderNumberInvoice, string moneyAmt)
        {
            // The guards are repeated so this method holds its own preconditions. It does not
            // require a logged-in user.
            if (!P_IsServerBridgeInit)
                return;
            if (_ConfirmOrder_InP)
                return;

            _ConfirmOrder_InP = true;

            // Unlike the GET endpoints, the order details travel in a JSON POST body rather than
            // query parameters, so nothing here is URL-escaped.
            string url = FormRequiredBaseUrl("Confirm_order");
            var headers =
                new Dictionary<string, string>() { { "Content-Type", "application/json" } };
            JSONClass post_body = new JSONClass ();
            post_body.Add ("order_name", new JSONData (orderNameOrNum));
            post_body.Add ("pay_type",   new JSONData (payType));
  	    post_body.Add ("pay_number", new JSONData (payOrderNumberInvoice));
  	    post_body.Add ("money",      new JSONData (moneyAmt));			// 支付金额
            // The body is serialised with SimpleJSON's ToString and encoded as UTF-8, matching the
            // application/json header added below.
            byte[] bytes = Encoding.UTF8.GetBytes(post_body.ToString().ToCharArray());
            var request = new HTTPRequest(new Uri(url), HTTPMethods.Post, (req, res) =>
                {
                    _ConfirmOrder_InP = false;
                    if (res != null && res.IsSuccess)
                    {
                        string json = res.DataAsText;
                        var root = JSONNode.Parse(json);

                        try
                        {
                            string errCode = root["error"].Value;

                            var errType = TbAbsoluteData.GetTbServerError(errCode);
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                // result is read as an integer and cast straight to
                                // ConfirmOrderResult. C# allows a value with no matching enum
                                // member, so the callback may get an undefined value rather than
                                // an exception.
                                int payConfirmInt = root["result"].AsInt;

                                ConfirmOrderResult confirmRet = (ConfirmOrderResult)payConfirmInt;

                                string jsonStr = "Confirm_order : Return Json Success";
                                _onConfirmOrderCompleted(
                                    RequestState.Succeed, errType
                                    , jsonStr
                                    , confirmRet);
                            }
                            else
                            {
                                string jsonStr = "Confirm_order : Server Return Error Code: " + errType;
                                _onConfirmOrderCompleted(
                                    RequestState.Succeed, errType
                                    , jsonStr
                                    , ConfirmOrderResult.Ignored);
                            }
                        }
                        catch (Exception ex)
                        {
                            string jsonStr = "Confirm_order parse return json error: " + ex.Message;
                            _onConfirmOrderCompleted(
                                    RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored
                                    , jsonStr
                                    , ConfirmOrderResult.Ignored);
                        }
                    }
                    else
                    {
                        string jsonStr = "Confirm_order : " + (req.Exception != null ? req.Exception.Message : (res != null ? res.StatusCode.ToString() : req.State.ToString()));
                        _onConfirmOrderCompleted(
                            RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored
                            , jsonStr
                            , ConfirmOrderResult.Ignored);
                    }
                });
            // Headers and RawData are applied after the request object is built but before Send,
            // which is the point where BestHTTP transmits them.
            foreach (var header in headers)
                request.SetHeader(header.Key, header.Value);
            request.RawData = bytes;
            request.Send();
        }

        private void IGetUserOrderInfo(string orderSerialNumber)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (_GetUserOrderInfo_InP)
                return;

            _GetUserOrderInfo_InP = true;

            // Only order_name is sent. The serial number is escaped with UsingEncoding like the
            // other query values.
            var param = new KeyValuePair<string, string>(
                    "order_name", WWW.EscapeURL(orderSerialNumber, UsingEncoding));
            string url = FormRequiredBaseUrl("order_info")
                + MakeParamsString(new KeyValuePair<string, string>[] { param });

            new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) =>
                    {
                        // Cleared before parsing, as in every handler here, so one bad reply does
                        // not block later lookups.
                        _GetUserOrderInfo_InP = false;
                        if (res != null && res.IsSuccess)
                        {
                            string result = res.DataAsText;
                            JSONNode root = JSONNode.Parse(result);

                            try
                            {
                                string errCode = root["error"].Value;

                                var errType = TbAbsoluteData.GetTbServerError(errCode);
                                if (errType == TbAbsoluteData.ErrType.None)
                                {
                                    JSONNode resultArray = root["result"];

                                    // One TbOrderInfo is built per element of result. An empty
                                    // result gives a zero-length array, whereas the error paths
                                    // pass null.
                                    TbOrderInfo[] infos = new TbOrderInfo[resultArray.Count];

                                    for (int i = 0; i < resultArray.Count; i++)
                                    {
                                        JSONNode order = resultArray[i];

                                        string orderName = order["order_name"].Value;

                                        string orderTimeStr = order["shipping_time"].Value;
                                        // shipping_time is parsed once per order and reused as
                                        // both the order's time and each product's time, so
                                        // products carry no time of their own.
                                        DateTime orderTime = TbUtils.GetTime(orderTimeStr);

                                        string status = order["order_status"].Value;
                                        string totalAmtStr = order["order_money"].Value;
                                        string orderMemo = order["order_memo"].Value;
                                        string addresseeName = order["user_name"].Value;
                                        string addresseeContact = order["mobile"].Value;
                                        string province = order["province"].Value;
                                        string city = order["city"].Value;
                                        string receivingAddr = order["address"].Value;
                                        string expressNum = order["invoice_no"].Value;
                                        // The invoice record is built from the express number
                                        // alone.
                                        var invoice = new TbInvoiceInfo(expressNum);

                                        // Each goods entry becomes a TbProductInfo. The quantity
                                        // comes from send_number and the colour from a hex string
                                        // via TbUtils.HexToColor.
                                        JSONArray goodsListNode = order["order_goodslist"].AsArray;

                                        var productInfo = new TbProductInfo[goodsListNode.Count];
                                        for (int j = 0; j < productInfo.Length; j++)
                                        {
                                            JSONNode jsonNode = goodsListNode[j];

                                            string goodId = jsonNode["goods_id"].Value;
                                            string goodName = jsonNode["goods_name"].Value;
                                            string thumbUrl = jsonNode["goods_thumb"].Value;
                                            string priceStr = jsonNode["goods_price"].Value;
                                            string goodsNumber = jsonNode["send_number"].Value;

                                            string colorHexStr = jsonNode["goods_color"].Value;
                                            Color matColor = TbUtils.HexToColor(colorHexStr);

                                            // j and i record each item's position in the server's
                                            // list, so products and orders keep the reply's order.
                                            productInfo[j] = new TbProductInfo(goodId,
                                                goodName,
                                                thumbUrl,
                                                priceStr, matColor,
                                                goodsNumber,
                                                null,
                                                orderTime,
                                                j);
                                        }

                                        infos[i] = new TbOrderInfo(orderName,
                                            orderTime,
                                            status, totalAmtStr, orderMemo,
                                            addresseeName, addresseeContact,
                                            province, city, receivingAddr,
                                            invoice,
                                            productInfo,
                                            i);
                                    }

                                    string sucStr = "order_info : Return Json Success";

                                    _onGetUserOrderInfo(
                                        RequestState.Succeed, errType,
                                        sucStr,
                                        infos
                                        );
                                }
                                else
                                {
                                    string sucStr = "order_info : Server Return Error Code: " + errType;

                                    _onGetUserOrderInfo(
                                        RequestState.Succeed, errType,
                                        sucStr,
                                        null);
                                }
                            }
                            catch (Exception ex)
                            {
                                string retValParseErrStr = "order_info parse return json error: " + ex.Message;

                                _onGetUserOrderInfo(
                                        RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored,
                                        retValParseErrStr,
                                        null);
                            }
                        }
                        else
                        {
                            string failStr = "order_info : " + (req.Exception != null ? req.Exception.Message : (res != null ? res.StatusCode.ToString() : req.State.ToString()));
                            _onGetUserOrderInfo(
                                    RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored,
                                    failStr,
                                    null);
                        }
                    })
                    .Send();
        }

        private void IAccountInfo()
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_AccountInfo_InP)
                return;

            _AccountInfo_InP = true;

            // No query parameters are added; only what FormRequiredBaseUrl builds for "account" is
            // sent.
            string url = FormRequiredBaseUrl("account");

            new HTTPRequest(new Uri(url), HTTPMethods.Get,
                (req, res) =>
                {
                    // The flag is released before the reply is examined, so a failed or bad reply
                    // still allows the next account request.
                    _AccountInfo_InP = false;
                    if (res != null && res.IsSuccess)
                    {
                        string json = res.DataAsText;
                        var root = JSONNode.Parse(json);
                        try
                        {
                            string errCode = root["error"].Value;

                            var errType = TbAbsoluteData.GetTbServerError(errCode);
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                JSONNode resultNode = root["result"];

                                string accountAmtStr = resultNode["user_money"].Value;
                                string countAmtStr = resultNode["count_money"].Value;
                                // is_verify counts as verified only when it is 1; 0 or any other
                                // value gives false.
                                bool isRealName = resultNode["is_verify"].AsInt == 1;

                                // Both balances are passed on as the strings the server sent,
                                // without numeric parsing.
                                TbBasicAccountInfo accountInfo = new TbBasicAccountInfo(accountAmtStr, countAmtStr, isRealName);

                                string jsonStr = "account : Return Json Success";
                                _onAccountInfoReturn(
                                     RequestState.Succeed, errType
                                    , jsonStr
                                    , accountInfo);
                            }
                            else
                            {
                                string jsonStr = "account : Server Return Error Code: " + errType;
                                _onAccountInfoReturn(
                                    RequestState.Succeed, errType
                                    , jsonStr
                                    , null);
                            }
                        }
                        catch (Exception ex)
                        {
                            string jsonStr = "account parse return json error: " + ex.Message;
                            _onAccountInfoReturn(
                                    RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored
                                    , jsonStr
                                    , null);
                        }
                    }
                    else
                    {
                        string jsonStr = "account : " + (req.Exception != null ? req.Exception.Message : (res != null ? res.StatusCode.ToString() : req.State.ToString()));
                        _onAccountInfoReturn(
                            RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored
                            , jsonStr
                            , null);
                    }
                })
                .Send();
        }

        private void IPayLog()
        {
            if (!P_IsServerBridgeInit)
                return;
            if (!P_IsUserLogIn)
                return;
            if (_PayLog_InP)
                return;
            _PayLog_InP = true;

            string url = FormRequiredBaseUrl("pay_log");

            new HTTPRequest(new Uri(url), HTTPMethods.Get,
                (req, res) =>
                {
                    // Released first, as in the other handlers, so a parse failure does not block
                    // the next pay-log request.
                    _PayLog_InP = false;
                    if (res != null && res.IsSuccess)
                    {
                        string json = res.DataAsText;
                        var root = JSONNode.Parse(json);
                        try
                        {
                            string errCode = root["error"].Value;

                            var errType = TbAbsoluteData.GetTbServerError(errCode);
                            if (errType == TbAbsoluteData.ErrType.None)
                            {
                                JSONNode resultNode = root["result"];

                                string jsonStr = "pay_log : Return Json Success";
                                // The callback carries only the state, error type and message; no
                                // pay-log entries are passed on.
                                _onPayLogReturn(
                                     RequestState.Succeed, errType
                                    , jsonStr
                                    );
                            }
                            else
                            {
                                string jsonStr = "pay_log : Server Return Error Code: " + errType;
                                _onPayLogReturn(
                                    RequestState.Succeed, errType
                                    , jsonStr
                                    );
                            }
                        }
                        catch (Exception ex)
                        {
                            string jsonStr = "pay_log parse return json error: " + ex.Message;
                            _onPayLogReturn(
                                    RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored
                                    , jsonStr
                                    );
                        }
                    }
                    else
                    {
                        string jsonStr = "pay_log : " + (req.Exception != null ? req.Exception.Message : (res != null ? res.StatusCode.ToString() : req.State.ToString()));
                        _onPayLogReturn(
                            RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored
                            , jsonStr
                            );
                    }
                })
                .Send();
        }

        private void IGetDesignWorks(
            string designerId,
            string wkName,
            string roomTypeId,
            string roomSpace,
            string designTypeId,
            string money,
            string communityId,
            string keywordSearch,
            ShowMyWorkOption option,
            DesignWorkIsHallOption hallOption,
            DesignWorkIsOrderOption orderOpt
            )
        {
            if (!P_IsServerBridgeInit)
                return;

            // With every string filter empty, the method returns before setting
            // _GetDesignWorks_InP, so no request is sent and no callback fires.
            if (string.IsNullOrEmpty(designerId) &&
                string.IsNullOrEmpty(wkName) &&
                string.IsNullOrEmpty(roomTypeId) &&
                string.IsNullOrEmpty(roomSpace) &&
                string.IsNullOrEmpty(designTypeId) &&
                string.IsNullOrEmpty(money) &&
                string.IsNullOrEmpty(communityId) &&
                string.IsNullOrEmpty(keywordSearch))
                return;

            if (_GetDesignWorks_InP)
                return;
            // Set only after the filter check passes, so a rejected call never leaves the endpoint
            // locked.
            _GetDesignWorks_InP = true;

            // Only non-empty filters become parameters, each one URL-escaped. For example,
            // designerId "7" plus keywordSearch "a b" produces just designer_id and keywords
            // entries.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(designerId))
                dict.Add("designer_id", WWW.EscapeURL(designerId, UsingEncoding));
            if (!string.IsNullOrEmpty(wkName))
                dict.Add("name", WWW.EscapeURL(wkName, UsingEncoding));
            if (!string.IsNullOrEmpty(roomTypeId))
                dict.Add("room_type_id", WWW.EscapeURL(roomTypeId, UsingEncoding));
            if (!string.IsNullOrEmpty(roomSpace))
                dict.Add("room_space", WWW.EscapeURL(roomSpace, UsingEncoding));
            if (!string.IsNullOrEmpty(designTypeId))
                dict.Add("design_type_id", WWW.EscapeURL(designTypeId, UsingEncoding));
            if (!string.IsNullOrEmpty(money))
                dict.Add("money", WWW.EscapeURL(money, UsingEncoding));
            if (!string.IsNullOrEmpty(communityId))
                dict.Add("community_id", WWW.EscapeURL(communityId, UsingEncoding));
            if (!string.IsNullOrEmpty(keywordSearch))
                dict.Add("keywords", WWW.EscapeURL(keywordSearch, UsingEncoding));

            int optValue = (int)option;
            // status is always sent, as the integer value of option.
            dict.Add("status", WWW.EscapeURL(optValue.ToString(), UsingEncoding));

            int hallOptValue = (int)hallOption;

            // hall is added only when the enum's integer value is positive; zero or negative
            // values omit the parameter.
            if (hallOptValue > 0)
                dict.Add("hall", new JSONData(hallOptValue.ToString()));

            string orderOptValue = null;

            // Maps the ordering option to the server keyword. For example, Best adds order_by with
            // value "best", while Ignored and any unlisted value leave order_by out.
            switch (orderOpt)
            {
                case DesignWorkIsOrderOption.Hot:
                    orderOptValue = "hot";
                    break;
                case DesignWorkIsOrderOption.Best:
                    orderOptValue = "best";
                    break;
                case DesignWorkIsOrderOption.Time:
                    orderOptValue = "time";
                    break;
                case DesignWorkIsOrderOption.Ignored:
                default:
                    orderOptValue = null;
                    break;
            }

            if (orderOptValue != null)
                dict.Add("order_by", new JSONData(orderOptValue));

            string url = FormRequiredBaseUrl("works_list") + MakeParamsString(dict);
            // Logs the full request URL on every filtered search.
            Debug.Log(url);
            new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) =>
            {
                _GetDesignWorks_InP = false;
                // The filtered request and the page steps share Handle_GetDesignWorks_WWWreturn,
                // which also replaces the stored page links.
                Handle_GetDesignWorks_WWWreturn(res, "works_list");

            })
            .Send();
        }

        private void IGetDesignWorks_WantNext(bool isWantNext)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (_GetDesignWorks_InP)
                return;

            // isWantNext true reads the stored next link and false reads the previous one.
            var nextUrl = isWantNext ? getDesignWksNext : getDesignWksPrev;
            // An empty stored link, such as an empty next_page in the last reply, is reported
            // through _on_ThereIsNoMorePage with the works-list tag. In that case no request is
            // made and the flag stays clear.
            if (string.IsNullOrEmpty(nextUrl))
            {
                _on_ThereIsNoMorePage(isWantNext, ConstVal_GetDesignWorksStr);
                return;
            }
            _GetDesignWorks_InP = true;

            // The stored link sits between ServerAddress and RequiredParams instead of going
            // through FormRequiredBaseUrl.
            string url = ServerAddress + nextUrl + RequiredParams;

            new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) =>
                {
                    _GetDesignWorks_InP = false;
                    Handle_GetDesignWorks_WWWreturn(res, "works_list");
                })
                .Send();
        }
        /// <summary>
        /// Requests a fresh session from the stored user ID and login code. Unlike the other
        /// requests, it has no in-progress flag or init check. It calls callback only when error is
        /// "0"; every other outcome is just logged.
        /// </summary>
        public void relogin(Action callback)
        {
            string url = FormRequiredBaseUrl("relogin");

            Debug.LogError("重试登录！");
            // Called before _UserId and _LoginCode are read below.
            this.Get_LoginCode();
            this.Get_UserId();
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // Empty credentials are left out of the query rather than sent blank.
            if (!string.IsNullOrEmpty(_UserId))
                dict.Add("user_id", WWW.EscapeURL(_UserId, UsingEncoding));
            if (!string.IsNullOrEmpty(_LoginCode))
                dict.Add("login_code", WWW.EscapeURL(_LoginCode, UsingEncoding));

            // The URL is formed from the relogin base plus whichever credentials were present.
            new HTTPRequest(new Uri(url + MakeParamsString(dict)), HTTPMethods.Get, (req, res) =>
             {
                 if (res != null && res.IsSuccess)
                 {
                     string result = res.DataAsText;
                     Debug.LogError("relogin result received");
                     JSONNode root = JSONNode.Parse(result);
                     JSONNode resultNode = root["result"];

                     if (root["error"].Value == "0")
                     {
                         Debug.LogError(resultNode["session_id"].Value + "*****" + resultNode["session_id"].Value == string.Empty);
                         // All four values are stored before callback runs, so code in callback
                         // sees the new session, user ID, login code and auth key.
                         this.Set_SessionId(resultNode["session_id"].Value);
                         this.Set_UserId(resultNode["user_id"].Value);
                         this.Set_LoginCode(resultNode["login_code"].Value);
                         this.Set_AuthKey(resultNode["authKey"].Value);
                         if (callback != null)
                         {
                             callback();
                         }

                     }
                     else
                     {
                         Debug.LogError("relogin  还是错误！" + resultNode["error"].Value);
                     }

                 }
                 else
                 {
                     Debug.LogError("relogin error!");
                 }
             }).Send();

        }

        /// <summary>
        /// Keeps the auth key in the field and in PlayerPrefs, so it survives an application
        /// restart.
        /// </summary>
        private void Set_AuthKey(string value)
        {
            this._authenKey = value;
            PlayerPrefs.SetString("ehouseshow1.0_authenKey", _authenKey);
        }
        /// <summary>
        /// Shared reply parser for the filtered works_list request and its page steps; apiStr only
        /// prefixes the messages.
        /// </summary>
        private void Handle_GetDesignWorks_WWWreturn(HTTPResponse res, string apiStr)
        {
            if (res != null && res.IsSuccess)
            {
                string result = res.DataAsText;
                JSONNode root = JSONNode.Parse(result);

                try
                {
                    string errCode = root["error"].Value;

                    var errType = TbAbsoluteData.GetTbServerError(errCode);
                    if (errType == TbAbsoluteData.ErrType.None)
                    {
                        JSONNode resultNodeArray = root["result"];

                        // Page links are overwritten only on a reply with no server error. HTTP or
                        // parse failures leave the earlier links, so paging continues from the
                        // last good page.
                        getDesignWksPrev = resultNodeArray["prev_page"].Value;
                        getDesignWksNext = resultNodeArray["next_page"].Value;

                        JSONNode worksList = resultNodeArray["works_list"];

                        TbDesignWorkInfo[] infos = null;

                        // infos stays null when works_list is missing or empty, so a successful
                        // search with no matches reaches the callback as null, just like a
                        // failure. Check the state and errType, not the array.
                        if (worksList != null && worksList.Count > 0)
                        {
                            infos = new TbDesignWorkInfo[worksList.Count];

                            for (int i = 0; i < infos.Length; i++)
                            {
                                JSONNode worksListArrayJSONNode = worksList[i];

                                string wkID = worksListArrayJSONNode["id"].Value;
                                string designerId = worksListArrayJSONNode["designer_id"].Value;

                                string designerName = worksListArrayJSONNode["designer_name"].Value;
                                string designerThumb = worksListArrayJSONNode["designer_thumb"].Value;
                                string wkName = worksListArrayJSONNode["name"].Value;

                                string grabStyleName = worksListArrayJSONNode["room_type"].Value;
                                string acreageStyleName = worksListArrayJSONNode["room_space"].Value;
                                string styleName = worksListArrayJSONNode["design_type"].Value;

                                string wkThumbImgUrl = worksListArrayJSONNode["work_img"].Value;
                                string feeStr = worksListArrayJSONNode["money"].Value;
                                string viewCount = worksListArrayJSONNode["click_count"].Value;
                                string dlCount = worksListArrayJSONNode["collect_count"].Value;
                                string timeStr = worksListArrayJSONNode["sv_time"].Value;
                                // sv_time is turned into the work's creation time by
                                // TbUtils.GetTime.
                                DateTime createTime = TbUtils.GetTime(timeStr);

                                infos[i] = new TbDesignWorkInfo(
                                    wkID,
                                    designerId,
                                    designerName,
                                    designerThumb,
                                    wkName,
                                    grabStyleName, acreageStyleName, styleName,
                                    wkThumbImgUrl,
                                    feeStr, viewCount, dlCount,
                                    createTime, i);
                            }
                        }

                        // The success message and the callback use the same apiStr for first pages
                        // and page steps alike.
                        string sucStr = apiStr + " : Return Json Success";
                        _onGetDesignWorksReturn(
                            RequestState.Succeed, errType,
                            sucStr,
                            infos
                        );
                    }
                    else
                    {
                        string sucStr = apiStr + " : Server Return Error Code: " + errType;
                        _onGetDesignWorksReturn(
                            RequestState.Succeed, errType,
                            sucStr,
                            null
                        );
                    }
                }
                catch (Exception ex)
                {
                    string retValParseErrStr = apiStr + " parse return json error: " + ex.Message;
                    _onGetDesignWorksReturn(
                        RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored,
                        retValParseErrStr,
                        null
                    );
                }
            }
            else
            {
                // On HTTP failure the message holds only the API name and a fixed note, without
                // the exception or status code that the order and account calls include.
                string failStr = apiStr + " : 没有消息";
                _onGetDesignWorksReturn(
                    RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored,
                    failStr,
                    null
                );
            }
        }

        private void IGetMyDesignWorks(ShowMyWorkOption option, string identifier = null)
        {
            if (!P_IsServerBridgeInit)
                return;


            if (_MyDesignWorks_InP)
                return;
            // The flag is set only after the init and pending checks pass and is cleared in the
            // callback.
            _MyDesignWorks_InP = true;

            int optValue = (int)option;
            KeyValuePair<string, string>[] pairs = new KeyValuePair<string, string>[]
                    {
                        new KeyValuePair<string, string> (
                            "status", WWW.EscapeURL(optValue.ToString(), UsingEncoding))
                    };

            // Only status is sent. identifier travels in the closure to the handler so the
            // callback can say which request it answers.
            string url = FormRequiredBaseUrl("my_works_list") + MakeParamsString(pairs);
            Debug.LogError("FUCK   Tb_GetMyDesignWorks url   :  " + url);
            new HTTPRequest(new Uri(url), HTTPMethods.Get,
                (req, res) =>
                {
                    _MyDesignWorks_InP = false;
                    Handle_GetMyDesignWorks_WWWreturn(res, "my_works_list", option, identifier);
                })
                    .Send();
        }

        private void IGetMyDesignWorks_WantNext(bool isWantNext, ShowMyWorkOption option, string identifier = null)
        {
            if (!P_IsServerBridgeInit)
                return;
            if (_MyDesignWorks_InP)
                return;

            // Uses the my-works page links, which are kept apart from the works_list links, so the
            // two listings page independently.
            var wkPage = isWantNext ? next_GetMyDesignWorks : prev_GetMyDesignWorks;
            if (string.IsNullOrEmpty(wkPage))
            {
                // An empty link is reported with the my-works tag and sends nothing.
                _on_ThereIsNoMorePage(isWantNext, ConstVal_GetMyDesignWorks);
                return;
            }
            _MyDesignWorks_InP = true;

            // Built the same way as the works_list page step: server address, stored link, then
            // RequiredParams.
            string url = ServerAddress + wkPage + RequiredParams;

            new HTTPRequest(new Uri(url), HTTPMethods.Get,
                (req, res) =>
                {
                    _MyDesignWorks_InP = false;
                    Handle_GetMyDesignWorks_WWWreturn(res, "my_works_list", option, identifier);
                })
                .Send();
        }

        /// <summary>
        /// Parses my_works_list replies. Here each work sits under a numbered key of result rather
        /// than inside a works_list array.
        /// </summary>
        private void Handle_GetMyDesignWorks_WWWreturn(HTTPResponse res, string apiStr, ShowMyWorkOption option, string identifier = null)
        {
            if (res != null && res.IsSuccess)
            {
                string result = res.DataAsText;
                Debug.LogError("FUCK   Tb_GetMyDesignWorks JSOn   :  " + result);

                JSONNode root = JSONNode.Parse(result);

                try
                {
                    string errCode = root["error"].Value;

                    var errType = TbAbsoluteData.GetTbServerError(errCode);
                    if (errType == TbAbsoluteData.ErrType.None)
                    {
                        JSONNode resultNode = root["result"];
                        // Like the works_list handler, these links change only on a reply without
                        // a server error.
                        this.prev_GetMyDesignWorks = resultNode["prev_page"].Value;
                        this.next_GetMyDesignWorks = resultNode["next_page"].Value;
                        List<TbDesignWorkInfo> infos = new List<TbDesignWorkInfo>();

                        // Probes keys "0" up to DefaultMaxNumberOfElementsReturnInAPage minus one,
                        // so keys beyond that count are never read. A node that compares equal to
                        // null is skipped. For example, keys "0" and "2" give two works with
                        // indices 0 and 2.
                        for (int i = 0; i < TbAbsoluteData.DefaultMaxNumberOfElementsReturnInAPage; i++)
                        {
                            JSONNode worksListArrayJSONNode = resultNode[i.ToString()];
                            if (worksListArrayJSONNode == null)
                                continue;

                            string wkID = worksListArrayJSONNode["id"].Value;
                            string designerId = worksListArrayJSONNode["designer_id"].Value;

                            string designerName = worksListArrayJSONNode["designer_name"].Value;
                            string designerThumb = worksListArrayJSONNode["designer_thumb"].Value;
                            string wkName = worksListArrayJSONNode["name"].Value;

                            string grabStyleName = worksListArrayJSONNode["room_type"].Value;
                            string acreageStyleName = worksListArrayJSONNode["room_space"].Value;
                            string styleName = worksListArrayJSONNode["design_type"].Value;

                            string wkThumbImgUrl = worksListArrayJSONNode["work_img"].Value;
                            string feeStr = worksListArrayJSONNode["money"].Value;
                            string viewCount = worksListArrayJSONNode["click_count"].Value;
                            string dlCount = worksListArrayJSONNode["collect_count"].Value;
                            string timeStr = worksListArrayJSONNode["sv_time"].Value;
                            DateTime createTime = TbUtils.GetTime(timeStr);

                            infos.Add(new TbDesignWorkInfo(
                                wkID,
                                designerId,
                                designerName,
                                designerThumb,
                                wkName,
                                grabStyleName, acreageStyleName, styleName,
                                wkThumbImgUrl,
                                feeStr, viewCount, dlCount,
                                createTime, i));
                        }


                        string sucStr = apiStr + " : Return Json Success";
                        // Unlike the works_list handler, a good reply always yields an array here,
                        // empty when no key matched. option and identifier are echoed back to the
                        // caller.
                        _onGetMyDesignWorks(
                            RequestState.Succeed, errType,
                            sucStr,
                            option,
                            identifier,
                            infos.ToArray()
                        );
                    }
                    else
                    {
                        string sucStr = apiStr + " : Server Return Error Code: " + errType;
                        _onGetMyDesignWorks(
                            RequestState.Succeed, errType,
                            sucStr,
                            option,
                            identifier,
                            null
                        );
                    }
                }
                catch (Exception ex)
                {
                    string retValParseErrStr = apiStr + " parse return json error: " + ex.Message;
                    // Parse failures still echo option and identifier, so the caller can match the
                    // failure to its request.
                    _onGetMyDesignWorks(
                        RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored,
                        retValParseErrStr,
                        option,
                        identifier,
                        null
                    );
                }
            }
            else
            {
                // As in the works_list handler, the failure text omits the exception and status
                // code.
                string failStr = apiStr + " : 没有消息";
                _onGetMyDesignWorks(
                    RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored,
                    failStr,
                    option,
                    identifier,
                    null
                );
            }
        }

        #endregion


    }
}
