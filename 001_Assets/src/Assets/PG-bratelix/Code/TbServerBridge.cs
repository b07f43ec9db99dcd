/*
 * Talks to a remote design-work server over HTTP GET for these jobs: marking a work public,
 * fetching a work's details in two formats, listing the goods used by a work, listing its rooms,
 * loading the 3D scene data of a work or of an empty house, searching works and listing design
 * styles. Each public Tb_ method checks P_IsServerBridgeInit, and in most cases a per-request
 * _..._InP busy flag, then calls a private I-method that repeats those checks. The I-method builds
 * the URL from FormRequiredBaseUrl plus MakeParamsString over URL-escaped key/value pairs and
 * sends a BestHTTP request. The reply handler parses the body with SimpleJSON and maps the "error"
 * field through TbAbsoluteData.GetTbServerError. It then reports one of four outcomes through a
 * delegate field: transport failure, server error code, reading failure or success. Callers get
 * results only through those delegates or, for Find_group_goods, through the callback passed in,
 * never as a return value.
 */
using UnityEngine;
using System;

using CultureInfo = System.Globalization.CultureInfo;
using UTF7 = System.Text.UTF7Encoding;
using UTF8 = System.Text.UTF8Encoding;
using UTF16BE = System.Text.UnicodeEncoding;
using UTF16LE = System.Text.UnicodeEncoding;
using ASCII = System.Text.ASCIIEncoding;
using Encoding = System.Text.Encoding;
using EncoderFallback = System.Text.EncoderFallback;
using EncoderReplacementFallback = System.Text.EncoderReplacementFallback;
using SimpleJSON;
using BestHTTP;
using DICT = System.Collections.Generic.Dictionary<string,object>;
using DICTKVPAIRS = System.Collections.Generic.KeyValuePair<string,string>;

using SFile = System.IO.File;
using Dir = System.IO.Directory;
using Path = System.IO.Path;
using File = System.IO.File;


namespace Oblavel
{
    public partial class TbServerBridge: MonoBehaviour
    {
        /// <summary>
        /// 将上传的某个设计标记为公开
        /// </summary>
        /// <param name="designWorkId"></param>
        private void IMakeDesignWorkPublic(string designWorkId)
        {
            // A call made before the bridge is initialised returns here without firing
            // _onMakeDesignWorkPublic, so a caller waiting for that callback gets no answer at
            // all.
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            // A call that arrives while _MakeDesignWorkPublic_InP is set is dropped the same way,
            // with no callback.
            if (_MakeDesignWorkPublic_InP)
            {
                return;
            }
            // The busy flag is raised before the parameters and URL are built, so a re-entrant
            // call during that setup stops at the check above.
            _MakeDesignWorkPublic_InP = true;
            
            // The work id is percent-escaped with UsingEncoding before it goes into the pair.
            // Characters such as '&', '=' or spaces in the id therefore cannot split the query
            // into extra parameters. MakeParamsString receives the value already escaped.
            DICTKVPAIRS[] m_kvpairs = new DICTKVPAIRS[]
                { 
                    new DICTKVPAIRS("work_id", WWW.EscapeURL(designWorkId, UsingEncoding)),
                };
            // The parameter string is appended straight onto the base URL for the "public_work"
            // action. The combined text must form a valid absolute URI, or the Uri constructor
            // below throws in this method before any callback can run.
            string full_url_str = FormRequiredBaseUrl("public_work") + MakeParamsString(m_kvpairs);
            // The lambda is not run here; BestHTTP calls it when the request finishes. It reports
            // every outcome through _onMakeDesignWorkPublic, with false as the last argument on
            // every path except a successful reply.
            HTTPRequest httpRequest = new HTTPRequest(new Uri(full_url_str), 
                                                        HTTPMethods.Get, (req, res) =>
            {
                // Only a response that exists and that BestHTTP marks as successful is read. A
                // null response or a failing status goes to the else branch as WebRequestError.
                if (res != null && res.IsSuccess)
                {
                    string reqt = res.DataAsText;
                    
                    JSONNode jObj = JSONNode.Parse(reqt);
                    try
                    {
                        // The server's "error" field is read as text and classified by
                        // GetTbServerError. ErrType.None is the only value treated as success
                        // below, and GetTbServerError decides how an unknown or missing code is
                        // classified.
                        string errcode = jObj["error"].Value;
                        TbAbsoluteData.ErrType errtype = TbAbsoluteData.GetTbServerError(errcode);
                        if (errtype == TbAbsoluteData.ErrType.None)
                        {
                            // The operation counts as carried out only when "result" reads as the
                            // integer 1. For example, a reply whose error maps to None but whose
                            // "result" is 0 still reports RequestState.Succeed, with false as the
                            // last argument.
                            bool operate_is_success = (jObj["result"].AsInt == 1);
        
                            string retmsg = "public_work : Return Json Success";
                            // RequestState.Succeed here means the HTTP exchange and the reading of
                            // the reply both worked. The server's own verdict travels separately
                            // in errtype and the boolean.
                            _onMakeDesignWorkPublic(RequestState.Succeed, errtype, retmsg, operate_is_success);
                        }
                        else
                        {
                            string retmsg = "public_work : Server Return Error Code: " + errtype;
                            // A server error code is still reported with RequestState.Succeed, so
                            // a receiver must test errtype and not just the state. The message
                            // ends with the enum name of errtype, and the boolean is false.
                            _onMakeDesignWorkPublic(RequestState.Succeed, errtype, retmsg, false);
                        }
                    }
                    catch(Exception e)
                    {
                        string retmsg = "public_work parse return json error: " + e.Message;
                        // Exceptions raised while reading the reply fields land here. They are
                        // reported as RetValParseError with ErrType.Ignored, since no server error
                        // type could be determined.
                        _onMakeDesignWorkPublic(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored,
                                                                retmsg, false);
                    }
                }
                else
                {
                    // The message prefers the exception BestHTTP recorded on the request and
                    // otherwise shows the status code. For example, a 404 reply gives "public_work
                    // : HTTP 404". With neither an exception nor a response, the text is
                    // "public_work : HTTP no response".
                    string retmsg = "public_work : " + (req.Exception != null ? req.Exception.Message : "HTTP " + (res != null ? res.StatusCode.ToString() : "no response"));
                    _onMakeDesignWorkPublic(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored,
                                                            retmsg, false);
                }
            });
            
            // Send hands the request to BestHTTP and returns at once; the handler above runs
            // later, after this method has finished.
            httpRequest.Send();
            _MakeDesignWorkPublic_InP = false;
        }
        
        
        /// <summary>
        /// 获取一个设计方案的详细信息
        /// </summary>
        /// <param name="designWorkId"></param>
        public void Tb_GetDesignWorkDetail(string designWorkId)
        {
            // The public entry repeats the init and busy checks that IGetDesignWorkDetail also
            // makes. A call rejected by either check gets no _onGetDesignWorksDetailReturn
            // callback.
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            if (_GetDesignWorkDetail_InP)
            {
                return;
            }
            IGetDesignWorkDetail(designWorkId);
        }

        /// <summary>
        /// Requests the "work_detail" action for one work id. On success it copies the "result"
        /// object field by field into a TbDesignWorkInfoDetail and passes it to
        /// _onGetDesignWorksDetailReturn. On every failure path the detail argument is null.
        /// </summary>
        private void IGetDesignWorkDetail(string designWorkId)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            if (_GetDesignWorkDetail_InP)
            {
                return;
            }
            // The flag is raised before the request is built, so a nested call during setup
            // returns at the check above.
            _GetDesignWorkDetail_InP = true;
            // The id is escaped with UsingEncoding so that reserved URL characters in it stay
            // inside the single work_id value.
            DICTKVPAIRS[] m_kvpairs = new DICTKVPAIRS[]
                { 
                    new DICTKVPAIRS("work_id", WWW.EscapeURL(designWorkId, UsingEncoding))
                };
            
            string full_url_str = FormRequiredBaseUrl("work_detail")
                                                                    + MakeParamsString(m_kvpairs);
            HTTPRequest httpRequest = new HTTPRequest(new Uri(full_url_str), 
                                                        HTTPMethods.Get, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    string reqt = res.DataAsText;
                    
                    JSONNode jObj = JSONNode.Parse(reqt);
                    try
                    {
                        string errcode = jObj["error"].Value;
                        TbAbsoluteData.ErrType errtype = TbAbsoluteData.GetTbServerError(errcode);
                        if (errtype == TbAbsoluteData.ErrType.None)
                        {
                            
                            // Most fields, including room ids, money and the counters, are kept as
                            // the raw strings the server sent; no numeric parsing happens here.
                            JSONNode result_obj = jObj["result"];
                            string id = result_obj["id"].Value;
                            string designer_id = result_obj["designer_id"].Value;
                            string name = result_obj["name"].Value;
                            // room_size_id and room_type_id are passed on as id strings, not
                            // resolved to names or sizes.
                            string room_size_id =  ( result_obj["room_size_id"].Value );
                            string room_type_id =  result_obj["room_type_id"].Value;
                            string room_space = result_obj["room_space"].Value;
                            string design_type_id = result_obj["design_type_id"].Value;
                            // is_edite, is_work and is_delete become true only when their field
                            // reads as the integer 1; any other integer, such as 0 or 2, gives
                            // false.
                            bool is_edite = (result_obj["is_edite"].AsInt == 1);
                            string work_img = result_obj["work_img"].Value;
                            string description = result_obj["description"].Value;
                            string money = result_obj["money"].Value;
                            string community_id = result_obj["community_id"].Value;
                            bool is_work = (result_obj["is_work"].AsInt == 1);
                            bool is_delete = (result_obj["is_delete"].AsInt == 1);
                            string add_time = result_obj["add_time"].Value;
                            // The three timestamp strings are turned into DateTime values by the
                            // GetTime string extension. How an empty value such as an unset
                            // delete_time converts is decided by that method. An exception it
                            // throws is caught below and reported as RetValParseError.
                            DateTime add_time_dtime = add_time.GetTime();
                            string delete_time = result_obj["delete_time"].Value;
                            DateTime delete_time_dtime = delete_time.GetTime();
                            string click_count = result_obj["click_count"].Value;
                            // colet_count is read from the key spelled "colet_count"; the newer
                            // detail reply below uses "collect_count" instead, so the two readers
                            // are not interchangeable.
                            string colet_count = result_obj["colet_count"].Value;
                            string order_count = result_obj["order_count"].Value;
                            string sv_time = result_obj["sv_time"].Value;
                            DateTime sv_time_dtime = sv_time.GetTime();

                            // The third and fourth constructor arguments are null and the last is
                            // 0. Most parameters are strings, so a swapped pair of arguments would
                            // still compile; the order must follow the TbDesignWorkInfoDetail
                            // constructor exactly.
                            TbDesignWorkInfoDetail retVal = new TbDesignWorkInfoDetail(id, designer_id, null, null, name, 
                                    room_size_id, room_type_id, room_space, design_type_id, is_edite, 
                                    work_img, description, money, community_id, is_work, is_delete,
                                    add_time_dtime, delete_time_dtime, click_count, colet_count, order_count,
                                    sv_time_dtime, 0);
                            string retmsg = "work_detail : Return Json Success";
                            // The callback receives the detail object together with
                            // RequestState.Succeed and ErrType.None.
                            _onGetDesignWorksDetailReturn(RequestState.Succeed, errtype, retmsg, retVal);
                        }
                        else
                        {
                            string retmsg = "work_detail : Server Return Error Code: " + errtype;
                            // A server error code yields RequestState.Succeed with a null detail,
                            // so receivers must check errtype before using the object.
                            _onGetDesignWorksDetailReturn(RequestState.Succeed, errtype, retmsg, null);
                        }
                    }
                    catch(Exception e)
                    {
                        string retmsg = "work_detail parse return json error: " + e.Message;
                        // Missing nested nodes or a failing timestamp conversion end here, with
                        // state RetValParseError, error type Ignored and a null detail.
                        _onGetDesignWorksDetailReturn(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored,
                                                                retmsg, null);
                    }
                }
                else
                {
                    // The message uses the request exception if BestHTTP recorded one, otherwise
                    // "HTTP" plus the status code, or "no response" when there is no response
                    // object.
                    string retmsg = "work_detail : " + (req.Exception != null ? req.Exception.Message : "HTTP " + (res != null ? res.StatusCode.ToString() : "no response"));
                    _onGetDesignWorksDetailReturn(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored,
                                                            retmsg, null);
                }
            });
            
            httpRequest.Send();
            _GetDesignWorkDetail_InP = false;
        }
        
        /// <summary>
        /// 获取一个家居场景用到的所有物品的清单(Goods)
        /// </summary>
        /// <param name="localId"></param>
        public void Tb_GetWorkGoodTo(string localId, string productId, object callFromWhich = null)
        {
            // Calls made before initialisation or while a goods request is marked busy are dropped
            // without invoking _onGetWorkGoodsTo.
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            if (_GetWorkGoodTo_InP)
            {
                return;
            }
            // callFromWhich is not used to build the request. It is carried through to the
            // callback so the receiver can tell which requester a reply belongs to.
            IGetWorkGoodTo(localId, productId, callFromWhich);
        }

        /// <summary>
        /// Requests the "work_goods_to" action with a local id and a goods id, and turns the
        /// "result" array into TbProductInfoBase entries. Each of the four callback paths passes
        /// callFromWhich back unchanged.
        /// </summary>
        private void IGetWorkGoodTo(string localId, string productId, object callFromWhich = null)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            if (_GetWorkGoodTo_InP)
            {
                return;
            }
            _GetWorkGoodTo_InP = true;
            // Both values are escaped separately with UsingEncoding. Their order in this array
            // decides their order in the query built by MakeParamsString.
            DICTKVPAIRS[] m_kvpairs = new DICTKVPAIRS[]
                { 
                    new DICTKVPAIRS("local_id", WWW.EscapeURL(localId, UsingEncoding)),
                    new DICTKVPAIRS("goods_id", WWW.EscapeURL(productId, UsingEncoding))
                };
            
            string full_url_str = FormRequiredBaseUrl("work_goods_to")
                                                                            + MakeParamsString(m_kvpairs);
            HTTPRequest httpRequest = new HTTPRequest(new Uri(full_url_str), 
                                                        HTTPMethods.Get, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    string reqt = res.DataAsText;
                    
                    JSONNode jObj = JSONNode.Parse(reqt);
                    try
                    {
                        string errcode = jObj["error"].Value;
                        TbAbsoluteData.ErrType errtype = TbAbsoluteData.GetTbServerError(errcode);
                        if (errtype == TbAbsoluteData.ErrType.None)
                        {
                            
                            // "result" is read as an array; its Count decides both whether entries
                            // are built and how many.
                            JSONNode hs_db_arr = jObj["result"];
                            // retVal stays null when the result array is empty. So a successful
                            // reply listing no goods reaches _onGetWorkGoodsTo as null, the same
                            // value the error paths pass, and only errtype tells the two apart.
                            TbProductInfoBase[] retVal = null;
                            if(hs_db_arr.Count > 0)
                            {
                                // The array length matches the JSON array length, so index i in
                                // retVal is the same position as in the server's list.
                                retVal = new TbProductInfoBase[hs_db_arr.Count];
                                for(int i = 0; i < retVal.Length; ++i)
                                {
                                    JSONNode job = hs_db_arr[i];
                                    string goods_id = job["goods_id"].Value;
                                    // The ?? string.Empty fallbacks take effect only when Value
                                    // yields null; an empty or missing field otherwise passes
                                    // through as whatever Value returns.
                                    string goods_name = job["goods_name"].Value??string.Empty;
                                    // The price is taken from the server key "shop_price" and
                                    // stored in goods_price.
                                    string goods_price = job["shop_price"].Value??string.Empty;
                                    string goods_thmb = job["goods_thumb"].Value??string.Empty;

                                    // The argument order is id, name, thumbnail, price, then the
                                    // list position i. Here the price comes after the thumbnail
                                    // even though it was read before it.
                                    retVal[i] = new TbProductInfoBase(goods_id,
                                                                        goods_name,
                                                                        goods_thmb,
                                                                        goods_price,
                                                                        i);
                                }
                            }
                            string retmsg = "work_goods_to : Return Json Success";
                            // A successful reply passes retVal, which may be null for an empty
                            // list, together with the caller's token.
                            _onGetWorkGoodsTo(RequestState.Succeed, errtype, retmsg, retVal, callFromWhich);
                        }
                        else
                        {
                            string retmsg = "work_goods_to : Server Return Error Code: " + errtype;
                            // A server error code still reports RequestState.Succeed, with a null
                            // list.
                            _onGetWorkGoodsTo(RequestState.Succeed, errtype, retmsg, null, callFromWhich);
                        }
                    }
                    catch(Exception e)
                    {
                        string retmsg = "work_goods_to parse return json error: " + e.Message;
                        // Reading failures report RetValParseError and ErrType.Ignored, with a
                        // null list.
                        _onGetWorkGoodsTo(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored,
                                                                retmsg, null, callFromWhich);
                    }
                }
                else
                {
                    // The message text is built the same way as in the other handlers, with the
                    // prefix "work_goods_to".
                    string retmsg = "work_goods_to : " + (req.Exception != null ? req.Exception.Message : "HTTP " + (res != null ? res.StatusCode.ToString() : "no response"));
                    _onGetWorkGoodsTo(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored,
                                                            retmsg, null, callFromWhich);
                }
            });
            
            httpRequest.Send();
            _GetWorkGoodTo_InP = false;
        }
        
        /// <summary>
        /// 获取一个新设计方案的详细信息
        /// </summary>
        /// <param name="designWorkId"></param>
        public void Tb_GetNewDesignWorkDetail(string designWorkId)
        {
            // Dropped calls, either before initialisation or while a new-detail request is marked
            // busy, never reach _onGetNewDesignWorksDetailReturn.
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            if (_GetNewDesignWorkDetail_InP)
            {
                return;
            }
            IGetNewDesignWorkDetail(designWorkId);
        }

        /// <summary>
        /// Requests the "new_work_detail" action and builds a nested TbDesignWorkInfo_NewDetail:
        /// the work's own fields, then a room array, each room holding its own goods array. The
        /// result or null goes to _onGetNewDesignWorksDetailReturn.
        /// </summary>
        private void IGetNewDesignWorkDetail(string designWorkId)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            if (_GetNewDesignWorkDetail_InP)
            {
                return;
            }
            _GetNewDesignWorkDetail_InP = true;
            // The single work_id parameter is escaped with UsingEncoding before the URL is built.
            DICTKVPAIRS[] m_kvpairs = new DICTKVPAIRS[]
                { 
                    new DICTKVPAIRS("work_id", WWW.EscapeURL(designWorkId, UsingEncoding))
                };
            
            string full_url_str = FormRequiredBaseUrl("new_work_detail")
                                                                    + MakeParamsString(m_kvpairs);
            HTTPRequest httpRequest = new HTTPRequest(new Uri(full_url_str), 
                                                        HTTPMethods.Get, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    string reqt = res.DataAsText;
                    
                    JSONNode jObj = JSONNode.Parse(reqt);
                    try
                    {
                        string errcode = jObj["error"].Value;
                        TbAbsoluteData.ErrType errtype = TbAbsoluteData.GetTbServerError(errcode);
                        if (errtype == TbAbsoluteData.ErrType.None)
                        {
                            
                            JSONNode result_obj = jObj["result"];
                            // id and designer_id are read without a fallback, while the text
                            // fields below use ?? string.Empty when Value yields null.
                            string id = result_obj["id"].Value;
                            string designer_id = result_obj["designer_id"].Value;
                            string designer_thumb = (result_obj["designer_thumb"].Value??string.Empty); 
                            string name = (result_obj["name"].Value??string.Empty);
                            // The server key "house_type" is stored as room_type; the key name and
                            // the variable name differ.
                            string room_type =  (result_obj["house_type"].Value??string.Empty);
                            string space = (result_obj["space"].Value??string.Empty);
                            string design_type = (result_obj["design_type"].Value??string.Empty);
                            // In this reply the price, click count, collect count and order count
                            // all stay strings, as in the older detail reply.
                            string price = (result_obj["price"].Value??string.Empty);

                            string work_img = (result_obj["work_img"].Value??string.Empty);
                            string description = (result_obj["description"].Value??string.Empty);
                            string click_count = (result_obj["click_count"].Value??string.Empty);
                            string collect_count = (result_obj["collect_count"].Value??string.Empty);
                            string order_count = (result_obj["order_count"].Value??string.Empty);

                            // work_room starts as a zero-length array. A work with no rooms, or a
                            // missing "work_room" node, therefore reaches the callback as an empty
                            // array, not null. IGetWorkGoodTo behaves differently and passes null
                            // for an empty list.
                            TbRoomSpaceBasic[] work_room = new TbRoomSpaceBasic[0];
                            JSONNode work_room_list = result_obj["work_room"];
                            // The null test covers a missing node. A present but empty list also
                            // keeps the zero-length array.
                            if(work_room_list != null && work_room_list.Count > 0)
                            {
                                // The room array is resized to the server's count, so room wki
                                // here is the same room at position wki in the JSON list.
                                work_room = new TbRoomSpaceBasic[work_room_list.Count];
                                for(int wki=0; wki < work_room_list.Count; ++wki)
                                {
                                    string room_name = (work_room_list[wki]["name"].Value??string.Empty);
                                    string room_thumb = (work_room_list[wki]["room_thumb"].Value??string.Empty);
                                    // space_id has no ?? fallback, unlike the room name, thumbnail
                                    // and description read around it.
                                    string space_id = work_room_list[wki]["space_id"].Value;
                                    string room_description = (work_room_list[wki]["description"].Value??string.Empty);

                                    
                                    // Each room's goods list also defaults to a zero-length array,
                                    // so a room without goods never carries a null list.
                                    TbProductBase[] goods_list = new TbProductBase[0];
                                    JSONNode work_goods_list = work_room_list[wki]["work_goods_list"];
                                    if(work_goods_list != null && work_goods_list.Count > 0)
                                    {
                                        // The goods array length equals the JSON goods count for
                                        // this room only; wgi restarts at 0 for each room.
                                        goods_list = new TbProductBase[work_goods_list.Count];
                                        for(int wgi=0; wgi < work_goods_list.Count; ++wgi)
                                        {
                                            string goods_id = work_goods_list[wgi]["goods_id"].Value;
                                            string goods_name = (work_goods_list[wgi]["goods_name"].Value??string.Empty);
                                            string goods_thmb = (work_goods_list[wgi]["goods_thumb"].Value??string.Empty);

                                            // The last argument is the goods item's position
                                            // within its own room, not a position across the whole
                                            // work.
                                            goods_list[wgi] = new TbProductBase(goods_id, goods_name, goods_thmb, wgi);
                                        }
                                    }

                                    // The room keeps its list position wki as its last argument,
                                    // and its goods array is attached here.
                                    work_room[wki] = new TbRoomSpaceBasic(room_name, room_thumb, space_id, room_description, goods_list, wki);

                                }
                            }

                            // The last constructor argument is 0, and work_room is passed as
                            // built, possibly with zero length.
                            TbDesignWorkInfo_NewDetail retVal = new TbDesignWorkInfo_NewDetail(id, designer_id, designer_thumb, 
                                    name, room_type, space, design_type, price,
                                    work_img, description, click_count, collect_count, order_count, work_room,
                                    0);
                            string retmsg = "new_work_detail : Return Json Success";
                            // Success reports RequestState.Succeed, ErrType.None and the filled
                            // detail object.
                            _onGetNewDesignWorksDetailReturn(RequestState.Succeed, errtype, retmsg, retVal);
                        }
                        else
                        {
                            string retmsg = "new_work_detail : Server Return Error Code: " + errtype;
                            // A server error code passes a null detail with RequestState.Succeed,
                            // so errtype decides whether the object is usable.
                            _onGetNewDesignWorksDetailReturn(RequestState.Succeed, errtype, retmsg, null);
                        }
                    }
                    catch(Exception e)
                    {
                        string retmsg = "new_work_detail parse return json error: " + e.Message;
                        // A failure while walking the nested rooms or goods discards everything
                        // built so far, and the callback gets null.
                        _onGetNewDesignWorksDetailReturn(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored,
                                                                retmsg, null);
                    }
                }
                else
                {
                    // The message text is built the same way as in the other handlers, with the
                    // prefix "new_work_detail".
                    string retmsg = "new_work_detail : " + (req.Exception != null ? req.Exception.Message : "HTTP " + (res != null ? res.StatusCode.ToString() : "no response"));
                    _onGetNewDesignWorksDetailReturn(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored,
                                                            retmsg, null);
                }
            });
            
            httpRequest.Send();
            _GetNewDesignWorkDetail_InP = false;
        }


        /// <summary>
        /// 根据输入内容搜索相应的设计方案
        /// </summary>
        [Obsolete("又被改成被废弃的了，不要在用这个api了")]
        public void Tb_SearchWork()
        {
            // Unlike the other requests in this file, search also requires P_IsUserLogIn. A
            // logged-out call returns without firing _onSearchWorkReturn.
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            if (!P_IsUserLogIn)
            {
                return;
            }
            if (_SearchWork_InP)
            {
                return;
            }
            ISearchWork();
        }

        /// <summary>
        /// Requests the "search_work" action with no query parameters at all. Each result entry is
        /// mapped to a TbSearchInfo holding catalog, id, name, image and its list position.
        /// </summary>
        private void ISearchWork()
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            if (!P_IsUserLogIn)
            {
                return;
            }
            if (_SearchWork_InP)
            {
                return;
            }
            // The busy flag is raised before the request is built, so a nested call during setup
            // stops at the check above.
            _SearchWork_InP = true;
            // No parameter string is appended, so the request URL is the plain base URL for
            // "search_work".
            string full_url_str = FormRequiredBaseUrl("search_work");
            HTTPRequest httpRequest = new HTTPRequest(new Uri(full_url_str), 
                                                        HTTPMethods.Get, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    string reqt = res.DataAsText;
                    
                    JSONNode jObj = JSONNode.Parse(reqt);
                    try
                    {
                        string errcode = jObj["error"].Value;
                        TbAbsoluteData.ErrType errtype = TbAbsoluteData.GetTbServerError(errcode);
                        if (errtype == TbAbsoluteData.ErrType.None)
                        {
                            
                            JSONNode hs_db_arr = jObj["result"];
                            // The result array is always allocated at the JSON count, so an empty
                            // search result arrives as a zero-length array, not null.
                            TbSearchInfo[] retVal = new TbSearchInfo[hs_db_arr.Count];
                            for(int i = 0; i < hs_db_arr.Count; ++i)
                            {
                                string catalog = hs_db_arr[i]["catalog"].Value;
                                string id = hs_db_arr[i]["id"].Value;
                                string name = hs_db_arr[i]["name"].Value;
                                string img = hs_db_arr[i]["img"].Value;

                                // The last argument i keeps the server's ordering of results.
                                retVal[i] = new TbSearchInfo(catalog, id, name, img, i);
                            }
                            string retmsg = "search_work : Return Json Success";
                            _onSearchWorkReturn(RequestState.Succeed, errtype, retmsg, retVal);
                        }
                        else
                        {
                            string retmsg = "search_work : Server Return Error Code: " + errtype;
                            // A server error code reports RequestState.Succeed with a null array.
                            _onSearchWorkReturn(RequestState.Succeed, errtype, retmsg, null);
                        }
                    }
                    catch(Exception e)
                    {
                        string retmsg = "search_work parse return json error: " + e.Message;
                        // Reading failures report RetValParseError, ErrType.Ignored and a null
                        // array.
                        _onSearchWorkReturn(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored,
                                                                retmsg, null);
                    }
                }
                else
                {
                    // The message text is built the same way as in the other handlers, with the
                    // prefix "search_work".
                    string retmsg = "search_work : " + (req.Exception != null ? req.Exception.Message : "HTTP " + (res != null ? res.StatusCode.ToString() : "no response"));
                    _onSearchWorkReturn(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored,
                                                            retmsg, null);
                }
            });
            
            httpRequest.Send();
            _SearchWork_InP = false;
        }


        /// <summary>
        /// 根据设计标识读取场景数据
        /// </summary>
        /// <param name="designWorkId"></param>
        public void Tb_Get_DesignWork_3DScene_Data(string designWorkId, object  callFromWhich = null)
        {
            // This request has no busy flag, so overlapping calls each send their own request;
            // callFromWhich is the way to match a reply to its caller.
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            IGet_DesignWork_3DScene_Data(designWorkId, callFromWhich);
        }

        /// <summary>
        /// 根据设计标识读取场景数据
        /// </summary>
        /// <param name="designWorkId"></param>
        private void IGet_DesignWork_3DScene_Data(string designWorkId, object callFromWhich = null)
        {
            // Only the init check applies here; repeated calls are not filtered.
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            // The design work id travels as the escaped "work_id" parameter.
            DICTKVPAIRS kvp_designWorkId = new DICTKVPAIRS("work_id", WWW.EscapeURL(designWorkId, UsingEncoding));
            

            // The single pair is wrapped in a one-element array because MakeParamsString takes an
            // array of pairs.
            string full_url_str = FormRequiredBaseUrl("get_work_ab")
                                                                    + MakeParamsString(new DICTKVPAIRS[]{kvp_designWorkId});
            Debug.LogError("FUCK   Tb_Get_DesignWork_3DScene_Data url   :  " + full_url_str);
            HTTPRequest httpRequest = new HTTPRequest(new Uri(full_url_str), 
                                                        HTTPMethods.Get, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    string reqt = res.DataAsText;
                    Debug.LogError("FUCK   Tb_Get_DesignWork_3DScene_Data JSON   :  " + reqt);
                    JSONNode jsonnode = JSONNode.Parse(reqt);
                    
                    // Before the server error code is checked, the "result" node is converted by
                    // JsonHolder.GetStruct into a SaveOneKeyLayout.ThemeStruct. That struct is
                    // stored in the shared TSingleton<UtilParam>.Me.data, so each reply that gets
                    // this far overwrites that shared value.
                    JsonHolder jsonHolder = new JsonHolder(jsonnode);
                    TSingleton<UtilParam>.Me.data = (SaveOneKeyLayout.ThemeStruct)jsonHolder.GetStruct("result", typeof(SaveOneKeyLayout.ThemeStruct));
                    Debug.LogError("jsonHolder JSON   :  " + jsonHolder.GetStruct("result", typeof(SaveOneKeyLayout.ThemeStruct)).ToString());
                    try
                    {
                        string errcode = jsonnode["error"].Value;
                        TbAbsoluteData.ErrType errtype = TbAbsoluteData.GetTbServerError(errcode);
                        if (errtype == TbAbsoluteData.ErrType.None)
                        {
                            // job_data is the whole "result" object; its "camera_effect" child is
                            // passed to the callbacks as its own node.
                            JSONNode job_data = jsonnode["result"];
                            JSONNode cameraEffect = job_data["camera_effect"];
                            string retmsg = "get_work_ab : Success";
                            // Two delegates can listen to this request, and each is invoked only
                            // when it is non-null. The _Json variant receives the raw "result"
                            // text produced by ToString, while the other receives null in the data
                            // slot. Both receive the camera_effect node and callFromWhich.
                            if (_onGet_DesignWork_3DScene_Data_Json != null)
                            {
                                _onGet_DesignWork_3DScene_Data_Json(RequestState.Succeed
                                                            , errtype, retmsg
                                                            , job_data.ToString()
                                                            , callFromWhich
                                                            , cameraEffect);
                            }
                            if (_onGet_DesignWork_3DScene_Data != null)
                            {
                                _onGet_DesignWork_3DScene_Data(RequestState.Succeed
                                                            , errtype, retmsg
                                                            , null
                                                            , callFromWhich
                                                            , cameraEffect);
                            }
                        }
                        else
                        {
                            // On a server error code both delegates get RequestState.Succeed, a
                            // null data slot and string.Empty in place of the camera node. Unlike
                            // some other handlers, the message carries no enum name.
                            string retmsg = "get_work_ab : Server Return Error Code";
                            if (_onGet_DesignWork_3DScene_Data_Json != null)
                            {
                                _onGet_DesignWork_3DScene_Data_Json(RequestState.Succeed
                                                            , errtype, retmsg
                                                            , null
                                                            , callFromWhich
                                                            , string.Empty);
                            }
                            if (_onGet_DesignWork_3DScene_Data != null)
                            {
                                _onGet_DesignWork_3DScene_Data(RequestState.Succeed
                                                            , errtype, retmsg
                                                            , null
                                                            , callFromWhich
                                                            , string.Empty);
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        // Reading failures inside the try go to both delegates as RetValParseError
                        // with ErrType.Ignored, null data and string.Empty for the camera.
                        string retmsg = "get_work_ab parse return json error: " + e.Message;
                        if (_onGet_DesignWork_3DScene_Data_Json != null)
                        {
                            _onGet_DesignWork_3DScene_Data_Json(RequestState.RetValParseError
                                                        , TbAbsoluteData.ErrType.Ignored, retmsg
                                                        , null
                                                        , callFromWhich
                                                        , string.Empty);
                        }
                        if (_onGet_DesignWork_3DScene_Data != null)
                        {
                            _onGet_DesignWork_3DScene_Data(RequestState.RetValParseError
                                                        , TbAbsoluteData.ErrType.Ignored, retmsg
                                                        , null
                                                        , callFromWhich
                                                        , string.Empty);
                        }
                    }
                }
                else
                {
                    // Transport failures notify both delegates in the same order, the _Json
                    // variant first, with WebRequestError.
                    string retmsg = "get_work_ab : " + (req.Exception != null ? req.Exception.Message : "HTTP " + (res != null ? res.StatusCode.ToString() : "no response"));
                    if (_onGet_DesignWork_3DScene_Data_Json != null)
                    {
                        _onGet_DesignWork_3DScene_Data_Json(RequestState.WebRequestError
                                                    , TbAbsoluteData.ErrType.Ignored, retmsg
                                                    , null
                                                    , callFromWhich
                                                    , string.Empty);
                    }
                    if (_onGet_DesignWork_3DScene_Data != null)
                    {
                        _onGet_DesignWork_3DScene_Data(RequestState.WebRequestError
                                                    , TbAbsoluteData.ErrType.Ignored, retmsg
                                                    , null
                                                    , callFromWhich
                                                    , string.Empty);
                    }
                }
            });
            
            // There is no busy flag to clear after Send for this request.
            httpRequest.Send();
        }


        /// <summary>
        /// Sends the "find_group_goods" action with the id under the key "goods_id" and hands the
        /// raw response body to callBack without reading any JSON. If the bridge is not
        /// initialised, the method returns without invoking callBack.
        /// </summary>
        public void Find_group_goods(string id, Action<string> callBack)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }
           

            // Despite the variable name, this pair carries the "goods_id" parameter, with the id
            // escaped by UsingEncoding.
            DICTKVPAIRS kvp_designWorkId = new DICTKVPAIRS("goods_id", WWW.EscapeURL(id, UsingEncoding));


            string full_url_str = FormRequiredBaseUrl("find_group_goods")
                                                                    + MakeParamsString(new DICTKVPAIRS[] { kvp_designWorkId });
            Debug.LogError("url=" + full_url_str);
            HTTPRequest httpRequest = new HTTPRequest(new Uri(full_url_str),
                                                        HTTPMethods.Get, (req, res) =>
                                                        {
                                                            if (res != null && res.IsSuccess)
                                                            {
                                                                // The body text is passed on exactly as received, so
                                                                // the caller is responsible for parsing it and for
                                                                // spotting any error field inside it.
                                                                string reqt = res.DataAsText;

                                                                
                                                                callBack(reqt);
                                                                
                                                            }
                                                            else
                                                            {
                                                                // On failure the request exception, or the text
                                                                // "request failed", is logged, and callBack gets
                                                                // null when it was given. Receivers must therefore
                                                                // treat a null string as failure.
                                                                Debug.LogError("find_group_goods : " + (req.Exception != null ? req.Exception.Message : "request failed"));
                                                                if (callBack != null)
                                                                    callBack(null);
                                                            }
                                                        });

            httpRequest.Send();
        }



        /// <summary>
        /// 获取一个设计方案有多少房间的基本信息
        /// </summary>
        /// <param name="designWorkId"></param>
        public void Tb_GetWorkSpace(string designWorkId)
        {
            // Calls made before initialisation or while a room-list request is marked busy return
            // without invoking _onGetWorkSpace.
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            if (_getWorkSpace_InP)
            {
                return;
            }
            IgetWorkSpace(designWorkId);
        }

        /// <summary>
        /// Requests the "get_work_space" action for one work id. Each "result" entry becomes a
        /// TbRoomSpaceLite built from space_id and space_name, and the array goes to
        /// _onGetWorkSpace.
        /// </summary>
        private void IgetWorkSpace(string designWorkId)
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            if (_getWorkSpace_InP)
            {
                return;
            }
            // The busy flag is raised before the parameters and URL are prepared, so a nested call
            // during setup returns early.
            _getWorkSpace_InP = true;
            DICTKVPAIRS[] m_kvpairs = new DICTKVPAIRS[]
                { 
                    new DICTKVPAIRS("work_id", WWW.EscapeURL(designWorkId, UsingEncoding))
                };
            
            string full_url_str = FormRequiredBaseUrl("get_work_space")
                                                                    + MakeParamsString(m_kvpairs);
            HTTPRequest httpRequest = new HTTPRequest(new Uri(full_url_str), 
                                                        HTTPMethods.Get, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    string reqt = res.DataAsText;
                    
                    JSONNode jObj = JSONNode.Parse(reqt);
                    try
                    {
                        string errcode = jObj["error"].Value;
                        TbAbsoluteData.ErrType errtype = TbAbsoluteData.GetTbServerError(errcode);
                        if (errtype == TbAbsoluteData.ErrType.None)
                        {
                            
                            JSONNode result_obj = jObj["result"];
                            // The array length follows the JSON count, so a work without rooms
                            // reaches the callback as a zero-length array, not null.
                            TbRoomSpaceLite[] roomArray = new TbRoomSpaceLite[result_obj.Count];
                            for(int i=0; i < result_obj.Count; ++i)
                            {
                                string space_id = result_obj[i]
                                                            ["space_id"]
                                                                        .Value;
                                string space_name = result_obj[i]
                                                            ["space_name"]
                                                                        .Value;
                                // Only the id and display name of each room are kept; the entry's
                                // position is not passed, unlike the other list readers here.
                                roomArray[i] = new TbRoomSpaceLite(space_id, space_name);
                            }
                            string retmsg = "get_work_space : Success";
                            _onGetWorkSpace(RequestState.Succeed, errtype, retmsg, roomArray);
                        }
                        else
                        {
                            // A server error code sends RequestState.Succeed and a null array, and
                            // the message omits the error type name.
                            string retmsg = "get_work_space : Server Return Error Code";
                            _onGetWorkSpace(RequestState.Succeed, errtype, retmsg, null);
                        }
                    }
                    catch(Exception e)
                    {
                        string retmsg = "get_work_space parse return json error: " + e.Message;
                        // Reading failures are reported as RetValParseError with ErrType.Ignored
                        // and a null array.
                        _onGetWorkSpace(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, retmsg, null);
                    }
                }
                else
                {
                    // The message text is built the same way as in the other handlers, with the
                    // prefix "get_work_space".
                    string retmsg = "get_work_space : " + (req.Exception != null ? req.Exception.Message : "HTTP " + (res != null ? res.StatusCode.ToString() : "no response"));
                    _onGetWorkSpace(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, retmsg, null);
                }
            });
            
            httpRequest.Send();
            _getWorkSpace_InP = false;
        }


        /// <summary>
        /// 根据户型标识读取空场景数据
        /// </summary>
        /// <param name="houseId"></param>
        public void Tb_Get_AB_Detail_HouseEmptyScene(string houseId, object callFromWhich = null)
        {
            // No busy flag guards this request, so overlapping calls are each sent; callFromWhich
            // travels back with every outcome.
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            IGet_AB_Detail_HouseEmptyScene(houseId, callFromWhich);
        }

        /// <summary>
        /// 根据户型标识读取空场景数据
        /// </summary>
        /// <param name="houseId"></param>
        private void IGet_AB_Detail_HouseEmptyScene(string houseId, object callFromWhich = null)
        {
            // Only initialisation is checked before the "house_id" request is built.
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            // The house id is escaped with UsingEncoding so that reserved characters stay inside
            // the single parameter value.
            DICTKVPAIRS kvp_houseId = new DICTKVPAIRS("house_id", WWW.EscapeURL(houseId, UsingEncoding));
            
            string full_url_str = FormRequiredBaseUrl("get_house_ab")
                                                                    + MakeParamsString(new DICTKVPAIRS[]{kvp_houseId});
            HTTPRequest httpRequest = new HTTPRequest(new Uri(full_url_str), 
                                                        HTTPMethods.Get, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    string reqt = res.DataAsText;
                    
                    JSONNode jObj = JSONNode.Parse(reqt);
                    try
                    {
                        string errcode = jObj["error"].Value;
                        TbAbsoluteData.ErrType errtype = TbAbsoluteData.GetTbServerError(errcode);
                        if (errtype == TbAbsoluteData.ErrType.None)
                        {
                            JSONNode job_data = jObj["result"];
                            
                            string retmsg = "get_house_ab : Success";
                            
                            // The player_trans and camera_effect nodes are handed to the
                            // object-style delegate as JSON nodes, not converted here.
                            JSONNode PlayerTran = job_data["player_trans"];
                            JSONNode cameraEffect = job_data["camera_effect"];
                            // The _Json delegate takes fewer arguments: the raw "result" text and
                            // callFromWhich, with no player or camera node.
                            if (_onGet_AB_Detail_HouseEmptyScene_Json != null)
                            {
                                _onGet_AB_Detail_HouseEmptyScene_Json(RequestState.Succeed
                                                                , errtype, retmsg
                                                                , job_data.ToString()
                                                                , callFromWhich);
                            }
                            // The object-style delegate receives the value TbUtils.Get_AB_DataObj
                            // builds from job_data and _forceAssetPlatform, plus the player and
                            // camera nodes. An exception from that helper is caught below as
                            // RetValParseError.
                            if (_onGet_AB_Detail_HouseEmptyScene != null)
                            {
                                _onGet_AB_Detail_HouseEmptyScene(RequestState.Succeed
                                                                , errtype, retmsg
                                                                , TbUtils.Get_AB_DataObj(job_data, _forceAssetPlatform)
                                                                , PlayerTran
                                                                , callFromWhich
                                                                , cameraEffect);
                            }
                        }
                        else
                        {
                            // On a server error code both delegates get RequestState.Succeed. The
                            // object-style one gets null data, a null player node and string.Empty
                            // for the camera slot.
                            string retmsg = "get_house_ab : Server Return Error Code";
                            if (_onGet_AB_Detail_HouseEmptyScene_Json != null)
                            {
                                _onGet_AB_Detail_HouseEmptyScene_Json(RequestState.Succeed
                                                                , errtype, retmsg
                                                                , null
                                                                , callFromWhich);
                            }
                            if (_onGet_AB_Detail_HouseEmptyScene != null)
                            {
                                _onGet_AB_Detail_HouseEmptyScene(RequestState.Succeed
                                                                , errtype, retmsg
                                                                , null
                                                                , null
                                                                , callFromWhich
                                                                , string.Empty);
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        // Reading failures notify both delegates, the _Json variant first, with
                        // RetValParseError and ErrType.Ignored.
                        string retmsg = "get_house_ab parse return json error: " + e.Message;
                        if (_onGet_AB_Detail_HouseEmptyScene_Json != null)
                        {
                            _onGet_AB_Detail_HouseEmptyScene_Json(RequestState.RetValParseError
                                                            , TbAbsoluteData.ErrType.Ignored, retmsg
                                                            , null
                                                            , callFromWhich);
                        }
                        if (_onGet_AB_Detail_HouseEmptyScene != null)
                        {
                            _onGet_AB_Detail_HouseEmptyScene(RequestState.RetValParseError
                                                            , TbAbsoluteData.ErrType.Ignored, retmsg
                                                            , null
                                                            , null
                                                            , callFromWhich
                                                            , string.Empty);
                        }
                    }
                }
                else
                {
                    // The message text is built the same way as in the other handlers, with the
                    // prefix "get_house_ab", and both delegates receive WebRequestError.
                    string retmsg = "get_house_ab : " + (req.Exception != null ? req.Exception.Message : "HTTP " + (res != null ? res.StatusCode.ToString() : "no response"));
                    if (_onGet_AB_Detail_HouseEmptyScene_Json != null)
                    {
                        _onGet_AB_Detail_HouseEmptyScene_Json(RequestState.WebRequestError
                                                        , TbAbsoluteData.ErrType.Ignored, retmsg
                                                        , null
                                                        , callFromWhich);
                    }
                    if (_onGet_AB_Detail_HouseEmptyScene != null)
                    {
                        _onGet_AB_Detail_HouseEmptyScene(RequestState.WebRequestError
                                                        , TbAbsoluteData.ErrType.Ignored, retmsg
                                                        , null
                                                        , null
                                                        , callFromWhich
                                                        , string.Empty);
                    }
                }
            });
            
            httpRequest.Send();
        }

        /// <summary>
        /// 获取所有的设计风格
        /// </summary>
        public void Tb_GetDesignTypeList()
        {
            // Calls before initialisation or while a style-list request is busy are dropped
            // without a callback.
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            if (_GetDesignTypes_InP)
            {
                return;
            }
            IGetDesignTypes();
        }
        /// <summary>
        /// Requests the "design_types_list" action, which takes no parameters, and maps each result
        /// entry to a TbDesignStyleInfoLite with id, name, image and list position.
        /// </summary>
        private void IGetDesignTypes()
        {
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            if (_GetDesignTypes_InP)
            {
                return;
            }
            // The busy flag covers the building and sending of the request.
            _GetDesignTypes_InP = true;
            string full_url_str = FormRequiredBaseUrl("design_types_list");
            HTTPRequest httpRequest = new HTTPRequest(new Uri(full_url_str), 
                                                        HTTPMethods.Get, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    string reqt = res.DataAsText;
                    
                    JSONNode jObj = JSONNode.Parse(reqt);
                    try
                    {
                        string errcode = jObj["error"].Value;
                        TbAbsoluteData.ErrType errtype = TbAbsoluteData.GetTbServerError(errcode);
                        if (errtype == TbAbsoluteData.ErrType.None)
                        {
                            
                            JSONNode hs_db_arr = jObj["result"];
                            // The array is sized from the JSON count, so an empty style list
                            // arrives as a zero-length array on success.
                            TbDesignStyleInfoLite[] retVal = new TbDesignStyleInfoLite[hs_db_arr.Count];
                            for(int i = 0; i < hs_db_arr.Count; ++i)
                            {
                                string id = hs_db_arr[i]["id"].Value;
                                string name = hs_db_arr[i]["name"].Value;
                                string img = hs_db_arr[i]["img"].Value;

                                // The last argument i preserves the server's ordering of styles.
                                retVal[i] = new TbDesignStyleInfoLite(id, name, img, i);
                            }
                            string retmsg = "design_types_list : Success";
                            _onGetDesignStyleListReturn(RequestState.Succeed, errtype, retmsg, retVal);
                        }
                        else
                        {
                            string retmsg = "design_types_list : Server Return Error Code";
                            // A server error code sends RequestState.Succeed with a null array,
                            // and the message does not include the error type name.
                            _onGetDesignStyleListReturn(RequestState.Succeed, errtype, retmsg, null);
                        }
                    }
                    catch(Exception e)
                    {
                        string retmsg = "design_types_list parse return json error: " + e.Message;
                        // Reading failures are reported as RetValParseError with ErrType.Ignored
                        // and a null array.
                        _onGetDesignStyleListReturn(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored,
                                                                retmsg, null);
                    }
                }
                else
                {
                    // The message text is built the same way as in the other handlers, with the
                    // prefix "design_types_list".
                    string retmsg = "design_types_list : " + (req.Exception != null ? req.Exception.Message : "HTTP " + (res != null ? res.StatusCode.ToString() : "no response"));
                    _onGetDesignStyleListReturn(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored,
                                                            retmsg, null);
                }
            });
            
            httpRequest.Send();
            
            _GetDesignTypes_InP = false;
        }
        /// <summary>
        /// 获取所有的房间风格
        /// </summary>
        public void Tb_GetRoomTypeList()
        {
            // Room-type requests are dropped before initialisation and while _GetRoomType_InP is
            // set, following the same pattern as the other list requests.
            if (!P_IsServerBridgeInit)
            {
                return;
            }
            if (_GetRoomType_InP)
            {
                return;
            }
            // The actual request is made by IGetRoomTypes.
            IGetRoomTypes();
        }
    }
}
