/*
 * Wraps server endpoints for user addresses and articles, plus two generic request helpers, inside
 * TbServerBridge. Most operations pair a public Tb_ method with a private I-method. The public
 * method checks that the bridge is initialised (and, for articles, that a user is logged in), then
 * calls the I-method. The I-method raises a per-operation in-progress flag, builds the URL from
 * FormRequiredBaseUrl plus escaped query parameters or a JSON body, and sends a BestHTTP request.
 * The callback clears the flag, maps the envelope's "error" field through
 * TbAbsoluteData.GetTbServerError, and reports to the matching _on... delegate; calls made while a
 * flag is set are dropped rather than queued.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System;
using Random = System.Random;

namespace Oblavel
{
    public partial class TbServerBridge : MonoBehaviour
    {
        /// <summary>
        /// Fetches the user's whole address list with a GET to user_addresses_list and no query
        /// parameters. It has the same guards as the other I-methods but no login check. Results
        /// reach _onGetUserAddressList from the BestHTTP callback, never as a return value of this
        /// call.
        /// </summary>
        private void IGetUserAddressList()
        {
            // When the bridge is not initialised the call returns silently and no delegate fires,
            // so a caller waiting on _onGetUserAddressList hears nothing.
            if (!P_IsServerBridgeInit)
                return;

            // A second call while one is in flight is dropped, so each request produces exactly
            // one delegate call; the dropped caller is not told.
            if (_GetUserAddressList_InP) return;

            // The flag is set before the URL is built, so re-entry during setup is also blocked.
            // It is cleared only in the response callback.
            _GetUserAddressList_InP = true;

            // The endpoint name is the only input; FormRequiredBaseUrl turns it into the absolute
            // address used below.
            string path = FormRequiredBaseUrl("user_addresses_list");
            
            // The lambda runs once when the request finishes, whether it succeeded or not. res can
            // be null when no response arrived, so both res and IsSuccess are tested before the
            // body is read.
            BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(path), BestHTTP.HTTPMethods.Get, (req, res) =>
            {
                // The flag is cleared first, on every path, so a handler invoked below can
                // immediately start another list request.
                _GetUserAddressList_InP = false;
                if (res != null && res.IsSuccess)
                {
                    string getText = res.DataAsText;
                    // The body is a JSON envelope: "error" carries the server status and "result"
                    // carries the payload.
                    SimpleJSON.JSONNode dataNode = SimpleJSON.JSONNode.Parse(getText);

                    try
                    {
                        string error = dataNode["error"].Value;
                        // Only ErrType.Good leads to reading "result"; every other value is passed
                        // on to the delegate unchanged.
                        TbAbsoluteData.ErrType tbErr = TbAbsoluteData.GetTbServerError(error);

                        if (tbErr == TbAbsoluteData.ErrType.Good)
                        {
                            SimpleJSON.JSONNode resNode = dataNode["result"];
                            // The array length equals the number of entries in "result". An empty
                            // result array gives a zero-length array rather than null, so callers
                            // can tell "no addresses" apart from a failure, which always passes
                            // null.
                            TbUserAddressInfoLite[] data = new TbUserAddressInfoLite[resNode.Count];
                            for (int i = 0; i < resNode.Count; i++)
                            {
                                string addressId = resNode[i]["address_id"].Value;
                                string addressName = resNode[i]["address_name"].Value;
                                string userId = resNode[i]["user_id"].Value;
                                string country = resNode[i]["country"].Value;
                                string province = resNode[i]["province"].Value;
                                string city = resNode[i]["city"].Value;
                                string address = resNode[i]["address"].Value;
                                string mobile = resNode[i]["mobile"].Value;
                                // is_default is read as an integer, and only 1 counts as the
                                // default address; any other value gives false.
                                bool isDefault = resNode[i]["is_default"].AsInt == 1;

                                // The last argument is the entry's position in the server array,
                                // e.g. the third address returned gets 2.
                                data[i] = new TbUserAddressInfoLite(addressId, addressName, userId, country, province,
                                    city, address, mobile, isDefault, i);
                            }
                            string returnMsg = "user_addresses_list : Return Json Success";
                            // A full success reports RequestState.Succeed together with
                            // ErrType.Good and the filled array.
                            _onGetUserAddressList(RequestState.Succeed, tbErr, returnMsg, data);
                        }
                        else
                        {
                            string returnMsg = "user_addresses_list : Server Return Error Code: " + tbErr;
                            // A server-side error still counts as RequestState.Succeed because the
                            // transport and envelope worked. The error is carried by tbErr, and
                            // data is null.
                            _onGetUserAddressList(RequestState.Succeed, tbErr, returnMsg, null);
                        }
                    }
                    catch (Exception e)
                    {
                        string returnMsg = "user_addresses_list parse return json error: " + e.Message;
                        // Any exception while reading fields or building objects becomes
                        // RetValParseError with ErrType.Ignored and null data. e.Message is kept
                        // in the text for logging.
                        _onGetUserAddressList(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, returnMsg, null);
                    }
                }
                else
                {
                    // For transport failures the message uses the request's exception text when
                    // there is one, and otherwise the name of req.State.
                    string returnMsg = "user_addresses_list : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    // WebRequestError is paired with ErrType.Ignored because the server's error
                    // field was never read.
                    _onGetUserAddressList(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, returnMsg, null);
                }
            }, false);
            // Send only starts the request; this method returns before the callback runs.
            request.Send();
        }

        /// <summary>
        /// Public entry point for a single address. addressId is not validated here; it goes
        /// straight into the query string.
        /// </summary>
        public void Tb_GetUserAddressDetail(string addressId)
        {
            if (!P_IsServerBridgeInit)
                return;

            // Checking the flag here and again inside IGetUserAddressDetail means a duplicate call
            // does no work at all.
            if (_GetUserAddressDetail_InP) return;

            IGetUserAddressDetail(addressId);
        }

        private void IGetUserAddressDetail(string addressId)
        {
            if (!P_IsServerBridgeInit)
                return;

            // The checks repeat in the I-method so it stays guarded even when reached without the
            // wrapper. They must run before the flag is set, or a rejected call would leave the
            // flag stuck.
            if (_GetUserAddressDetail_InP) return;

            _GetUserAddressDetail_InP = true;

            // The id is URL-escaped with UsingEncoding before being appended, so characters such
            // as & or = in an id cannot split the query string.
            KeyValuePair<string, string>[] args = new[]
            {
                new KeyValuePair<string, string>("address_id", WWW.EscapeURL(addressId, UsingEncoding)),
            };

            // The escaped parameter string is appended directly after the base URL for
            // user_address_detail.
            string path = FormRequiredBaseUrl("user_address_detail") + MakeParamsString(args);
            
            BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(path), BestHTTP.HTTPMethods.Get, (req, res) =>
            {
                // As in the list request, the flag is released before any delegate runs.
                _GetUserAddressDetail_InP = false;
                if (res != null && res.IsSuccess)
                {
                    string getText = res.DataAsText;
                    SimpleJSON.JSONNode dataNode = SimpleJSON.JSONNode.Parse(getText);

                    try
                    {
                        string error = dataNode["error"].Value;
                        // The same GetTbServerError mapping decides whether "result" is read as an
                        // address object.
                        TbAbsoluteData.ErrType tbErr = TbAbsoluteData.GetTbServerError(error);

                        if (tbErr == TbAbsoluteData.ErrType.Good)
                        {
                            SimpleJSON.JSONNode resNode = dataNode["result"];

                            // The id is taken from the response rather than from the addressId
                            // argument, so the delegate sees what the server returned.
                            string resultAddressId = resNode["address_id"].Value;
                            string addressName = resNode["address_name"].Value;
                            string userId = resNode["user_id"].Value;
                            string country = resNode["country"].Value;
                            string province = resNode["province"].Value;
                            string city = resNode["city"].Value;
                            string address = resNode["address"].Value;
                            string mobile = resNode["mobile"].Value;
                            bool isDefault = resNode["is_default"].AsInt == 1;

                            // A detail object gets index 0 because there is only one entry.
                            TbUserAddressInfoDetail data = new TbUserAddressInfoDetail(resultAddressId, addressName, userId,
                                country, province, city, address, mobile, isDefault, 0);

                            string returnMsg = "user_address_detail : Return Json Success";
                            _onGetUserAddressDetail(RequestState.Succeed, tbErr, returnMsg, data);
                        }
                        else
                        {
                            string returnMsg = "user_address_detail : Server Return Error Code: " + tbErr;
                            // On a server error the delegate receives null data, matching the list
                            // request's failure shape.
                            _onGetUserAddressDetail(RequestState.Succeed, tbErr, returnMsg, null);
                        }
                    }
                    catch (Exception e)
                    {
                        string returnMsg = "user_address_detail parse return json error: " + e.Message;
                        // Parse failures are reported the same way as in the list request, with
                        // ErrType.Ignored.
                        _onGetUserAddressDetail(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, returnMsg,
                            null);
                    }
                }
                else
                {
                    string returnMsg = "user_address_detail : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    // Transport failures use the exception text or the state name, as elsewhere.
                    _onGetUserAddressDetail(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, returnMsg, null);
                }
            }, false);
            request.Send();
        }

        /// <summary>
        /// Adding an address requires a non-empty userId. The other fields may be empty, in which
        /// case they are left out of the JSON body.
        /// </summary>
        public void Tb_AddNewAddress(string addressName, string userId, string regionId, string detailAddress,
            string celNum)
        {
            if (!P_IsServerBridgeInit)
                return;

            // An empty or null userId returns silently; no _onAddNewAddressComplete call is made.
            if (String.IsNullOrEmpty(userId)) return;

            if (_AddNewAddress_InP) return;

            // The arguments pass through unchanged; the I-method decides which of them enter the
            // body.
            IAddNewAddress(addressName, userId, regionId, detailAddress, celNum);
        }

        private void IAddNewAddress(string addressName, string userId, string regionId, string detailAddress, string celNum)
        {
            if (!P_IsServerBridgeInit)
                return;

            // Returns only when all five strings are empty. Because the wrapper already requires
            // userId, this can trigger only when IAddNewAddress is called without the wrapper.
            if (String.IsNullOrEmpty(addressName) && String.IsNullOrEmpty(userId) && String.IsNullOrEmpty(regionId) &&
                String.IsNullOrEmpty(detailAddress) && String.IsNullOrEmpty(celNum)) return;

            if (_AddNewAddress_InP) return;

            // Set only after every early return, so rejected calls never leave the flag raised.
            _AddNewAddress_InP = true;

            string url = FormRequiredBaseUrl("add_user_address");

            // The body is sent as raw bytes, so this header tells the server to read it as JSON.
            var headers = new Dictionary<string, string>()
            {
                { "Content-Type", "application/json" }
            };

            // user_id is always included, so a request always has at least one key.
            SimpleJSON.JSONClass jsonData = new SimpleJSON.JSONClass
            {
                {"user_id", userId}
            };

            // Optional fields are added only when non-empty, so the server sees absent keys rather
            // than empty strings. For example, userId "42" with only celNum "555" yields a body
            // with just user_id and mobile.
            if (!String.IsNullOrEmpty(addressName))
                jsonData.Add("address_name", addressName);

            if (!String.IsNullOrEmpty(regionId))
                jsonData.Add("region_id", regionId);

            if (!String.IsNullOrEmpty(detailAddress))
                jsonData.Add("address", detailAddress);

            if (!String.IsNullOrEmpty(celNum))
                jsonData.Add("mobile", celNum);

            // The serialised JSON text is encoded as UTF-8 bytes to become the request's RawData.
            byte[] postData = Encoding.UTF8.GetBytes(jsonData.ToString().ToCharArray());

            BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Post, (req, res) =>
            {
                // The flag is cleared before the envelope is read, so even a parse failure
                // releases it.
                _AddNewAddress_InP = false;
                if (res != null && res.IsSuccess)
                {
                    string getText = res.DataAsText;
                    SimpleJSON.JSONNode dataNode = SimpleJSON.JSONNode.Parse(getText);

                    try
                    {
                        string error = dataNode["error"].Value;
                        TbAbsoluteData.ErrType tbErr = TbAbsoluteData.GetTbServerError(error);

                        if (tbErr == TbAbsoluteData.ErrType.Good)
                        {
                            SimpleJSON.JSONNode resNode = dataNode["result"];

                            // Here "result" is an object. Its own "result" field equal to 1 means
                            // the add succeeded, and address_id holds the new record's id.
                            bool result = resNode["result"].AsInt == 1;
                            string newAddressId = resNode["address_id"].Value;

                            string returnMsg = "add_user_address : Return Json Success";
                            _onAddNewAddressComplete(RequestState.Succeed, tbErr, returnMsg, result, newAddressId);
                        }
                        else
                        {
                            string returnMsg = "add_user_address : Server Return Error Code: " + tbErr;
                            // On a server error the delegate receives false and an empty id, with
                            // tbErr explaining why.
                            _onAddNewAddressComplete(RequestState.Succeed, tbErr, returnMsg, false, String.Empty);
                        }
                    }
                    catch (Exception e)
                    {
                        string returnMsg = "add_user_address parse return json error: " + e.Message;
                        // A malformed reply gives RetValParseError, false and an empty id.
                        _onAddNewAddressComplete(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, returnMsg,
                            false, String.Empty);
                    }
                }
                else
                {
                    string returnMsg = "add_user_address : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onAddNewAddressComplete(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, returnMsg,
                        false, String.Empty);
                }
            }, false);
            // Headers and RawData are attached after the request object exists but before Send,
            // which is when they are read.
            foreach (var header in headers)
                request.AddHeader(header.Key, header.Value);
            request.RawData = postData;
            request.Send();
        }

        /// <summary>
        /// Editing also requires a non-empty userId. addressId selects the record and is sent only
        /// when it is non-empty.
        /// </summary>
        public void Tb_EditUserAddress(string addressId, string addressName, string userId, string regionId,
            string detailAddress, string celNum, bool isDefaultAddress)
        {
            if (!P_IsServerBridgeInit)
                return;

            // Same silent rejection as the add wrapper when userId is missing.
            if (String.IsNullOrEmpty(userId)) return;

            if (_EditUserAddress_InP) return;

            IEditUserAddress(addressId, addressName, userId, regionId, detailAddress, celNum, isDefaultAddress);
        }

        private void IEditUserAddress(string addressId, string addressName, string userId, string regionId,
            string detailAddress, string celNum, bool isDefaultAddress)
        {
            if (!P_IsServerBridgeInit)
                return;

            // Returns only when all six strings are empty. isDefaultAddress is not part of this
            // check, so a call with only that flag set is also dropped.
            if (String.IsNullOrEmpty(addressId) && String.IsNullOrEmpty(addressName) && String.IsNullOrEmpty(userId) &&
                String.IsNullOrEmpty(regionId) && String.IsNullOrEmpty(detailAddress) && String.IsNullOrEmpty(celNum))
                return;

            if (_EditUserAddress_InP) return;

            // Raised only after the guards pass, as in the add path.
            _EditUserAddress_InP = true;

            string url = FormRequiredBaseUrl("edit_user_address");

            var headers = new Dictionary<string, string>()
            {
                { "Content-Type", "application/json" }
            };

            // The boolean is sent as the string "1" or "0", the same 1/0 convention that the read
            // paths apply to is_default.
            string defaultAddress = isDefaultAddress ? "1" : "0";

            // user_id is always present; the remaining keys follow the same
            // add-only-when-non-empty rule as the add body.
            SimpleJSON.JSONClass jsonData = new SimpleJSON.JSONClass
            {
                {"user_id", userId}
            };

            if (!String.IsNullOrEmpty(addressId))
                jsonData.Add("address_id", addressId);

            if (!String.IsNullOrEmpty(addressName))
                jsonData.Add("address_name", addressName);

            if (!String.IsNullOrEmpty(regionId))
                jsonData.Add("region_id", regionId);

            if (!String.IsNullOrEmpty(detailAddress))
                jsonData.Add("address", detailAddress);

            if (!String.IsNullOrEmpty(celNum))
                jsonData.Add("mobile", celNum);

            // Unlike the optional fields, is_default is always sent, so every edit request carries
            // an explicit default flag.
            jsonData.Add("is_default", defaultAddress);

            // The body is encoded as UTF-8, exactly as in the add request.
            byte[] postData = Encoding.UTF8.GetBytes(jsonData.ToString().ToCharArray());
            
            BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Post, (req, res) =>
            {
                // The flag is released first, so a handler may issue the next edit immediately.
                _EditUserAddress_InP = false;
                if (res != null && res.IsSuccess)
                {
                    string getText = res.DataAsText;
                    SimpleJSON.JSONNode dataNode = SimpleJSON.JSONNode.Parse(getText);

                    try
                    {
                        string error = dataNode["error"].Value;
                        TbAbsoluteData.ErrType tbErr = TbAbsoluteData.GetTbServerError(error);

                        if (tbErr == TbAbsoluteData.ErrType.Good)
                        {
                            SimpleJSON.JSONNode resNode = dataNode["result"];

                            // As with add, the nested "result" of 1 signals success, and
                            // address_id is the id the server reports for the edited record.
                            bool result = resNode["result"].AsInt == 1;
                            string editAddressId = resNode["address_id"].Value;

                            string returnMsg = "edit_user_address : Return Json Success";
                            _onEditAddressComplete(RequestState.Succeed, tbErr, returnMsg, result, editAddressId);
                        }
                        else
                        {
                            string returnMsg = "edit_user_address : Server Return Error Code: " + tbErr;
                            // Server errors give false and an empty id, with tbErr set.
                            _onEditAddressComplete(RequestState.Succeed, tbErr, returnMsg, false, string.Empty);
                        }
                    }
                    catch (Exception e)
                    {
                        string returnMsg = "edit_user_address parse return json error: " + e.Message;
                        _onEditAddressComplete(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, returnMsg,
                            false, string.Empty);
                    }
                }
                else
                {
                    string returnMsg = "edit_user_address : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onEditAddressComplete(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, returnMsg,
                        false, string.Empty);
                }
            }, false);
            // The Content-Type header and body must be in place before Send below.
            foreach (var header in headers)
                request.AddHeader(header.Key, header.Value);
            request.RawData = postData;
            request.Send();
        }

        /// <summary>
        /// Public delete entry point. It checks only initialisation and its own flag; addressId is
        /// not validated.
        /// </summary>
        public void Tb_DeleteUserAddress(string addressId)
        {
            if (!P_IsServerBridgeInit)
                return;

            if (_DeleteUserAddress_InP) return;

            IDeleteUserAddress(addressId);
        }

        private void IDeleteUserAddress(string addressId)
        {
            if (!P_IsServerBridgeInit)
                return;

            if (_DeleteUserAddress_InP) return;

            // Set after the guards, cleared in the callback on every outcome.
            _DeleteUserAddress_InP = true;

            // The id is escaped with UsingEncoding, as in the detail request.
            KeyValuePair<string, string>[] args = new[]
            {
                new KeyValuePair<string, string>("address_id", WWW.EscapeURL(addressId, UsingEncoding)),
            };

            // Deletion uses a GET with address_id in the query string rather than a body.
            string path = FormRequiredBaseUrl("delete_user_address") + MakeParamsString(args);
            
            BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(path), BestHTTP.HTTPMethods.Get, (req, res) =>
            {
                _DeleteUserAddress_InP = false;
                if (res != null && res.IsSuccess)
                {
                    string getText = res.DataAsText;
                    SimpleJSON.JSONNode dataNode = SimpleJSON.JSONNode.Parse(getText);

                    try
                    {
                        string error = dataNode["error"].Value;
                        TbAbsoluteData.ErrType tbErr = TbAbsoluteData.GetTbServerError(error);

                        if (tbErr == TbAbsoluteData.ErrType.Good)
                        {
                            // Here "result" is the 1/0 flag itself, not an object as in add and
                            // edit, so it is read straight from the envelope.
                            bool result = dataNode["result"].AsInt == 1;

                            string returnMsg = "delete_user_address : Return Json Success";
                            _onDeleteUserAddress(RequestState.Succeed, tbErr, returnMsg, result);
                        }
                        else
                        {
                            string returnMsg = "delete_user_address : Server Return Error Code: " + tbErr;
                            // A server error gives false along with tbErr.
                            _onDeleteUserAddress(RequestState.Succeed, tbErr, returnMsg, false);
                        }
                    }
                    catch (Exception e)
                    {
                        string returnMsg = "delete_user_address parse return json error: " + e.Message;
                        _onDeleteUserAddress(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, returnMsg,
                            false);
                    }
                }
                else
                {
                    string returnMsg = "delete_user_address : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    // Transport failure gives WebRequestError, ErrType.Ignored and false.
                    _onDeleteUserAddress(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, returnMsg, false);
                }
            }, false);
            request.Send();
        }

        /// <summary>
        /// The article endpoints also require a logged-in user. Without a login the call does
        /// nothing and no delegate fires.
        /// </summary>
        public void Tb_GetArticleCategoryList()
        {
            if (!P_IsServerBridgeInit)
                return;

            // P_IsUserLogIn is checked after initialisation, both here and in the I-method.
            if (!P_IsUserLogIn)
                return;

            if (_GetArticleCategoryList_InP) return;

            IGetArticleCategoryList();
        }

        private void IGetArticleCategoryList()
        {
            if (!P_IsServerBridgeInit)
                return;

            if (!P_IsUserLogIn)
                return;

            if (_GetArticleCategoryList_InP) return;

            // Set only once both the initialisation and login checks have passed.
            _GetArticleCategoryList_InP = true;

            // No parameters are sent; the category list depends only on the base URL.
            string path = FormRequiredBaseUrl("article_cats_list");
            
            BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(path), BestHTTP.HTTPMethods.Get, (req, res) =>
            {
                _GetArticleCategoryList_InP = false;
                if (res != null && res.IsSuccess)
                {
                    string getText = res.DataAsText;
                    SimpleJSON.JSONNode dataNode = SimpleJSON.JSONNode.Parse(getText);

                    try
                    {
                        string error = dataNode["error"].Value;
                        TbAbsoluteData.ErrType tbErr = TbAbsoluteData.GetTbServerError(error);

                        if (tbErr == TbAbsoluteData.ErrType.Good)
                        {
                            SimpleJSON.JSONNode resNode = dataNode["result"];
                            // As with addresses, an empty "result" yields a zero-length array
                            // rather than null.
                            TbArticleInfoLite[] data = new TbArticleInfoLite[resNode.Count];
                            for (int i = 0; i < resNode.Count; i++)
                            {
                                string catId = resNode[i]["cat_id"].Value;
                                string catName = resNode[i]["cat_name"].Value;

                                // Each category keeps its position in the server list as its
                                // index.
                                data[i] = new TbArticleInfoLite(catId, catName, i);
                            }
                            string returnMsg = "article_cats_list : Return Json Success";
                            _onGetArticleCategoryList(RequestState.Succeed, tbErr, returnMsg, data);
                        }
                        else
                        {
                            string returnMsg = "article_cats_list : Server Return Error Code: " + tbErr;
                            // Server errors pass null data with the mapped tbErr.
                            _onGetArticleCategoryList(RequestState.Succeed, tbErr, returnMsg, null);
                        }
                    }
                    catch (Exception e)
                    {
                        string returnMsg = "article_cats_list parse return json error: " + e.Message;
                        _onGetArticleCategoryList(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, returnMsg, null);
                    }
                }
                else
                {
                    string returnMsg = "article_cats_list : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onGetArticleCategoryList(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, returnMsg, null);
                }
            }, false);
            request.Send();
        }

        /// <summary>
        /// categoryId becomes the cat_id query parameter and is not validated here.
        /// </summary>
        public void Tb_GetArticle(string categoryId)
        {
            if (!P_IsServerBridgeInit)
                return;

            if (!P_IsUserLogIn)
                return;

            if (_GetArticle_InP) return;

            IGetArticle(categoryId);
        }

        private void IGetArticle(string categoryId)
        {
            if (!P_IsServerBridgeInit)
                return;

            if (!P_IsUserLogIn)
                return;

            if (_GetArticle_InP) return;

            _GetArticle_InP = true;

            // The category id is escaped before it is appended to the query string.
            KeyValuePair<string, string>[] args = new[]
            {
                new KeyValuePair<string, string>("cat_id", WWW.EscapeURL(categoryId, UsingEncoding)),
            };

            string path = FormRequiredBaseUrl("articles_list") + MakeParamsString(args);
            
            BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(path), BestHTTP.HTTPMethods.Get, (req, res) =>
            {
                // The flag is cleared on every outcome before the delegate is invoked.
                _GetArticle_InP = false;
                if (res != null && res.IsSuccess)
                {
                    string getText = res.DataAsText;
                    SimpleJSON.JSONNode dataNode = SimpleJSON.JSONNode.Parse(getText);

                    try
                    {
                        string error = dataNode["error"].Value;
                        TbAbsoluteData.ErrType tbErr = TbAbsoluteData.GetTbServerError(error);

                        if (tbErr == TbAbsoluteData.ErrType.Good)
                        {
                            SimpleJSON.JSONNode resNode = dataNode["result"];
                            // One TbArticleInfo is built per entry, in server order.
                            TbArticleInfo[] data = new TbArticleInfo[resNode.Count];
                            for (int i = 0; i < resNode.Count; i++)
                            {
                                string articleId = resNode[i]["article_id"].Value;
                                string catId = resNode[i]["cat_id"].Value;
                                string title = resNode[i]["title"].Value;
                                string content = resNode[i]["content"].Value;
                                string author = resNode[i]["author"].Value;
                                string keyword = resNode[i]["keywords"].Value;
                                string addTimeString = resNode[i]["add_time"].Value;
                                // add_time arrives as a string and TbUtils.GetTime converts it. An
                                // exception from that conversion lands in the catch below, so the
                                // whole list is then reported as RetValParseError.
                                DateTime addTime = TbUtils.GetTime(addTimeString);
                                string description = resNode[i]["description"].Value;

                                // i records the article's position in the returned list.
                                data[i] = new TbArticleInfo(articleId, catId, title, content, author, keyword, addTime,
                                    description, i);
                            }
                            string returnMsg = "articles_list : Return Json Success";
                            _onGetArticle(RequestState.Succeed, tbErr, returnMsg, data);
                        }
                        else
                        {
                            string returnMsg = "articles_list : Server Return Error Code: " + tbErr;
                            // On a server error, data is null.
                            _onGetArticle(RequestState.Succeed, tbErr, returnMsg, null);
                        }
                    }
                    catch (Exception e)
                    {
                        string returnMsg = "articles_list parse return json error: " + e.Message;
                        _onGetArticle(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, returnMsg, null);
                    }
                }
                else
                {
                    string returnMsg = "articles_list : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    _onGetArticle(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, returnMsg, null);
                }
            }, false);
            request.Send();
        }

        /// <summary>
        /// Fetches one article. It requires initialisation and login, and articleId is not
        /// validated.
        /// </summary>
        public void Tb_GetArticleDetail(string articleId)
        {
            if (!P_IsServerBridgeInit)
                return;

            if (!P_IsUserLogIn)
                return;

            if (_GetArticleDetail_InP) return;

            IGetArticleDetail(articleId);
        }

        private void IGetArticleDetail(string articleId)
        {
            if (!P_IsServerBridgeInit)
                return;

            if (!P_IsUserLogIn)
                return;

            if (_GetArticleDetail_InP) return;

            _GetArticleDetail_InP = true;

            // article_id is escaped with UsingEncoding like the other query ids.
            KeyValuePair<string, string>[] args = new[]
            {
                new KeyValuePair<string, string>("article_id", WWW.EscapeURL(articleId, UsingEncoding)),
            };

            string path = FormRequiredBaseUrl("article_detail") + MakeParamsString(args);
            
            BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(path), BestHTTP.HTTPMethods.Get, (req, res) =>
            {
                // Flag released before parsing, as in the list requests.
                _GetArticleDetail_InP = false;
                if (res != null && res.IsSuccess)
                {
                    string getText = res.DataAsText;
                    SimpleJSON.JSONNode dataNode = SimpleJSON.JSONNode.Parse(getText);

                    try
                    {
                        string error = dataNode["error"].Value;
                        TbAbsoluteData.ErrType tbErr = TbAbsoluteData.GetTbServerError(error);

                        if (tbErr == TbAbsoluteData.ErrType.Good)
                        {
                            SimpleJSON.JSONNode resNode = dataNode["result"];

                            // The id comes from the response, not from the articleId argument.
                            string newArticleId = resNode["article_id"].Value;
                            string catId = resNode["cat_id"].Value;
                            string title = resNode["title"].Value;
                            string content = resNode["content"].Value;
                            string author = resNode["author"].Value;
                            string keyword = resNode["keywords"].Value;
                            string addTimeString = resNode["add_time"].Value;
                            // The same string-to-DateTime conversion as the list request; it runs
                            // inside the try, so a failure there becomes a parse error.
                            DateTime addTime = TbUtils.GetTime(addTimeString);
                            string description = resNode["description"].Value;

                            // Index 0 is used because a detail reply holds one article.
                            TbArticleInfoDetail data = new TbArticleInfoDetail(newArticleId, catId, title, content,
                                author, keyword, addTime, description, 0);
                            
                            string returnMsg = "article_detail : Return Json Success";
                            _onGetArticleDetail(RequestState.Succeed, tbErr, returnMsg, data);
                        }
                        else
                        {
                            string returnMsg = "article_detail : Server Return Error Code: " + tbErr;
                            _onGetArticleDetail(RequestState.Succeed, tbErr, returnMsg, null);
                        }
                    }
                    catch (Exception e)
                    {
                        string returnMsg = "article_detail parse return json error: " + e.Message;
                        _onGetArticleDetail(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, returnMsg,
                            null);
                    }
                }
                else
                {
                    string returnMsg = "article_detail : " + (req.Exception != null ? req.Exception.Message : req.State.ToString());
                    // Transport failure gives WebRequestError and null data.
                    _onGetArticleDetail(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, returnMsg, null);
                }
            }, false);
            request.Send();
        }

        /// <summary>
        /// Sends a GET to one of several endpoints picked by the code in str and logs the raw
        /// reply; no result delegate is called. This wrapper does not check P_IsServerBridgeInit
        /// itself, but IGetCeShi does.
        /// </summary>
        public void CeShiGet(string CeShiID, string Num = null, string str = null)
        {
            if (_GetCeShi) return;

            IGetCeShi(CeShiID, Num, str);
        }

        private void IGetCeShi(string CeShiID, string Num = null, string str = null)
        {
            if (!P_IsServerBridgeInit)
                return;

            if (_GetCeShi) return;

            // This flag is cleared right after Send below rather than in the callback.
            _GetCeShi = true;

            // path stays empty when str matches no case, such as null or "9.9", and args stays
            // empty too, so FormRequiredBaseUrl receives an empty endpoint name.
            string path = string.Empty;

            // A Dictionary holds each parameter name once; every case adds at most the parameters
            // listed in it.
            Dictionary<string, string> args = new Dictionary<string, string>();

            // Each case sets the endpoint and, when CeShiID is non-empty, sends it under the
            // parameter name that endpoint expects. For example, str "5.4" with CeShiID "77"
            // requests order_goods_list with order_id set to 77; an empty CeShiID sends no
            // parameter.
            switch (str)
            {
                case "3.1":
                    path = "get_work_community";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("city_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                case "3.2":
                    path = "house_to_work";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("house_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                case "4.26":
                    path = "get_user_bonus";
                    break;
                case "5.2":
                    path = "change_number";
                    // change_number is the only case that also uses Num, sent as goods_number.
                    // CeShiID "12" with Num "3" gives goods_id 12 and goods_number 3.
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("goods_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    if (!String.IsNullOrEmpty(Num))
                        args.Add("goods_number", WWW.EscapeURL(Num, UsingEncoding));
                    break;
                case "5.3":
                    path = "add_order";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("goods_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                case "5.4":
                    path = "order_goods_list";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("order_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                case "5.5":
                    path = "cancel_order";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("order_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                case "5.6":
                    path = "order_list";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("order_status", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                case "5.7":
                    path = "confirm_order";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("order_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                case "5.8":
                    path = "check_sign";
                    // check_sign sends CeShiID under the name content, escaped like the ids.
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("content", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                case "7.1":
                    path = "add_collected_work";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("work_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                case "7.2":
                    path = "collected_works";
                    break;
                case "7.3":
                    path = "delete_collected_work";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("work_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                case "7.4":
                    path = "add_collected_goods";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("goods_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                case "7.5":
                    path = "collected_goods";
                    break;
                case "7.6":
                    path = "delete_collected_goods";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("goods_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                case "7.7":
                    path = "add_collected_designer";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("designer_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                case "7.8":
                    path = "collected_designers";
                    break;
                case "7.9":
                    path = "delete_collected_designer";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("designer_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                // The codes beginning with 10 reach the same address endpoints as the Tb_ methods
                // above, but without their flags or delegates.
                case "10.1":
                    path = "user_addresses_list";
                    break;
                case "10.2":
                    path = "user_address_detail";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("address_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                case "10.5":
                    path = "delete_user_address";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("address_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                // The braces only scope the case body and change nothing about its behaviour.
                case "12.4":
                {
                    path = "getBonus";
                    break;
                }
                case "12.5":
                {
                    path = "getBonusQRcode";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("spread_user_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                }
                case "6.13":
                {
                    path = "new_work_detail";
                    if (!String.IsNullOrEmpty(CeShiID))
                        args.Add("work_id", WWW.EscapeURL(CeShiID, UsingEncoding));
                    break;
                }
            }

            // The same MakeParamsString is used here with a Dictionary rather than an array of
            // pairs.
            string finalUrl = FormRequiredBaseUrl(path) + MakeParamsString(args);
            // The final URL is written to the Unity console at error level on every call.
            Debug.LogError(finalUrl);
            
            BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(finalUrl), BestHTTP.HTTPMethods.Get, (req, res) =>
            {
                // Only successful responses are logged; failures produce no output.
                if (res != null && res.IsSuccess)
                {
                    string getText = res.DataAsText;

                    TbUtils.TurboLog("CeShi WWW return: " + getText);
                }
            }, false);
            request.Send();

            // Because the flag is cleared as soon as Send returns, it blocks only re-entry during
            // setup, and several CeShiGet requests can be pending at once.
            _GetCeShi = false;
        }

        /// <summary>
        /// Posts the given JSON to an endpoint chosen by str, using Unity's WWW inside a coroutine,
        /// so this component must be active for StartCoroutine to run it.
        /// </summary>
        public void CeShiPost(SimpleJSON.JSONClass jsonData, string str)
        {
            if (!P_IsServerBridgeInit)
                return;

            if (_PostCeShiPost) return;

            StartCoroutine(IPostCeShiPost(jsonData, str));
        }

        /// <summary>
        /// Yields until the WWW transfer finishes, reads the body through WWWReturnData on success,
        /// and then frees the flag.
        /// </summary>
        private IEnumerator IPostCeShiPost(SimpleJSON.JSONClass jsonData, string str)
        {
            if (!P_IsServerBridgeInit)
                yield break;

            if (_PostCeShiPost) yield break;

            // Set before the yield, so a second CeShiPost during the wait is dropped. Unlike
            // _GetCeShi, it stays set until the response arrives.
            _PostCeShiPost = true;

            string path = string.Empty;

            // Three codes map to endpoints: "5.1" to add_cart, "10.3" to add_user_address and
            // "10.4" to edit_user_address. Any other code leaves path empty.
            switch (str)
            {
                case "5.1":
                    path = "add_cart";
                    break;
                case "10.3":
                    path = "add_user_address";
                    break;
                case "10.4":
                    path = "edit_user_address";
                    break;
            }

            string url = FormRequiredBaseUrl(path);

            var header = new Dictionary<string, string>()
            {
                { "Content-Type", "application/json" }
            };

            // The caller's JSON is serialised and encoded as UTF-8 unchanged; no user_id or other
            // key is added here.
            byte[] pData = Encoding.UTF8.GetBytes(jsonData.ToString().ToCharArray());

            // Supplying post data makes WWW send a POST, and the using block disposes the request
            // once it has been read.
            using (WWW hPost = new WWW(url, pData, header))
            {
                // Yielding the WWW object suspends the coroutine until the transfer completes.
                yield return hPost;

                // error is null on success; on failure nothing is read, and the flag is still
                // cleared below.
                if (hPost.error == null)
                {
                    string result = WWWReturnData(hPost);
                }
            }

            // Reached on both success and failure, after the using block has disposed the request.
            _PostCeShiPost = false;
        }

        /// <summary>
        /// Public entry point for collect categories. It checks only initialisation and its own
        /// in-progress flag before handing off to IGetCollectCategories.
        /// </summary>
        public void Tb_GetCollectCategories()
        {
            if (!P_IsServerBridgeInit)
                return;

            if (_GetCollectCategories_InP) return;

            IGetCollectCategories();
        }
    }
}
