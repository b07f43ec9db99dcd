/*
 * Wraps the book-store server's favourites, comment, category, goods-list and cart endpoints, and
 * reports each result to a per-endpoint listener. Most calls build a GET URL with
 * FormRequiredBaseUrl plus escaped query parameters and send it through BestHTTP; the cart call
 * instead posts JSON through a Unity WWW coroutine. Each endpoint has its own in-progress flag: a
 * second call is dropped while one is pending, and the callback clears the flag. Paged lists keep
 * the prev/next page links from their last successful response, and the matching _WantNext methods
 * follow those links. Listeners get a RequestState, the mapped server error type, a log message
 * and the parsed payload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;
using Effect;

namespace Oblavel
{
    public partial class TbServerBridge : MonoBehaviour
    {
        /// <summary>
        /// Fetches the collect_to_cat data with no parameters and passes the raw JSON of the result
        /// node to _onGetCollectCategories.
        /// </summary>
        void IGetCollectCategories()
        {
			if (!P_IsServerBridgeInit)  return;

            // The in-progress flag drops repeat calls until the callback below clears it, so only
            // one collect_to_cat request is pending at a time.
            if (_GetCollectCategories_InP) return;
            _GetCollectCategories_InP = true;
            
            string url = FormRequiredBaseUrl(
                "collect_to_cat");

			new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) =>
			{
				// The flag is cleared before the listener runs, so a listener can start a new
				// request from inside its callback.
				_GetCollectCategories_InP = false;
				if (res != null && res.IsSuccess)
				{
					string result = res.DataAsText;
					JSONNode jNode = JSONNode.Parse(result);
					try
					{
						// The server's "error" text is mapped by TbAbsoluteData.GetTbServerError,
						// and only ErrType.Succeed lets the result through.
						string err = jNode["error"].Value;
						TbAbsoluteData.ErrType errCode = TbAbsoluteData.GetTbServerError(err);
						if (errCode == TbAbsoluteData.ErrType.Succeed)
						{
							// ToString turns the result subtree back into JSON text, so the
							// listener parses the category structure itself.
							string ret = jNode["result"].ToString();
							string msg = "collect_to_cat : Return Json Success";
							_onGetCollectCategories(RequestState.Succeed, errCode, msg, ret);
						}
						else
						{
							string msg = "collect_to_cat : Server Return Error Code: " + errCode;
							// RequestState.Succeed here means the HTTP exchange worked; the
							// server-side failure is carried only by errCode, so listeners must
							// check both values.
							_onGetCollectCategories(RequestState.Succeed, errCode, msg, null);
						}
					}
					catch (Exception exp)
					{
						string msg = "collect_to_cat parse return json error: " + exp.Message;
						_onGetCollectCategories(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
					}
				}
				else
				{
					// The message uses the request exception if there is one, else the HTTP status
					// code if a response arrived, else the request state.
					string msg = "collect_to_cat : " + (req.Exception != null ? req.Exception.Message : (res != null ? res.StatusCode.ToString() : req.State.ToString()));
					_onGetCollectCategories(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, null);
				}
			}).Send();
        }

        /// <summary>
        /// 进行商品收藏
        /// 
        /// 由于功能失败到返回时间过长，跟服务器确认了一下不再使用Coroutine
        /// </summary>
        /// <param name="GoodsId"></param>
        /// <param name="IsAdd"></param>
        public void Tb_CollectAddAndDelete(string GoodsId, bool IsAdd)
        {
			// Public entry that applies the same two gates as the worker before delegating. A call
			// made while the bridge is not initialised or a request is pending does nothing and
			// gets no callback.
			if (!P_IsServerBridgeInit)  return;

            if (_CollectAddAndDelete_InP) return;
            ICollectAddAndDelete(GoodsId, IsAdd);
        }
        /// <summary>
        /// Adds or removes a goods item from the favourites. Both directions share one in-progress
        /// flag and the same response handling.
        /// </summary>
        void ICollectAddAndDelete(string GoodsId, bool IsAdd)
        {
			if (!P_IsServerBridgeInit)  return;

            if (_CollectAddAndDelete_InP) return;
            _CollectAddAndDelete_InP = true;



            string apiStr = string.Empty;
            // IsAdd only picks the endpoint name. apiStr is also reused in every log message, so
            // messages show which of the two actions ran.
            if (IsAdd)
            {
                apiStr = "add_collected_goods";
            }
            else
            {
                apiStr = "delete_collected_goods";
            }

			var parameters = new Dictionary<string, string>();
            // An empty GoodsId is not rejected. The request is still sent, just without a goods_id
            // parameter.
            if (!string.IsNullOrEmpty(GoodsId)) parameters.Add("goods_id", WWW.EscapeURL(GoodsId, UsingEncoding));

			// MakeParamsString turns the dictionary into the query string that follows the base
			// URL built for the endpoint.
			var url = FormRequiredBaseUrl(apiStr) + MakeParamsString(parameters);


			//把forms里的数据发送到addr上
			new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) =>
			{
				_CollectAddAndDelete_InP = false;
				if (res != null && res.IsSuccess)
				{
					string result = res.DataAsText;
					JSONNode jNode = JSONNode.Parse(result);
					try
					{
						string err = jNode["error"].Value;
						TbAbsoluteData.ErrType errCode = TbAbsoluteData.GetTbServerError(err);
						if (errCode == TbAbsoluteData.ErrType.Succeed)
						{
							// The integer result is cast straight to CollectOption. Any number the
							// server sends becomes an enum value, whether or not it has a name.
							CollectOption option = (CollectOption)jNode["result"].AsInt;

							string msg = apiStr + " : Return Json Success";
							_onCollectAddAndDelete(RequestState.Succeed, errCode, msg, option);
						}
						else
						{
							string msg = apiStr + " : Server Return Error Code: " + errCode;
							// Every failure path reports CollectOption.Failure, so the listener
							// gets a defined option even when there is no payload.
							_onCollectAddAndDelete(RequestState.Succeed, errCode, msg, CollectOption.Failure);
						}
					}
					catch (Exception exp)
					{
						string msg = apiStr + " parse return json error: " + exp.Message;
						_onCollectAddAndDelete(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, CollectOption.Failure);
					}
				}
				else
				{
					string msg = apiStr + " : " + (req.Exception != null ? req.Exception.Message : (res != null ? res.StatusCode.ToString() : req.State.ToString()));
					_onCollectAddAndDelete(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, CollectOption.Failure);
				}
			}).Send();
        }

        /// <summary>
        /// Requests the first page of favourite goods in a category. Later pages come from
        /// Tb_GetCollectListFromSupplier_WantNext.
        /// </summary>
        public void Tb_GetCollectListFromSupplier( string categoryId )
        {
			if (!P_IsServerBridgeInit)  return;

            if (_GetCollectListFromSupplier_InP) return;
            IGetCollectListFromSupplier( categoryId );
        }
        void IGetCollectListFromSupplier( string categoryId )
        {
			if (!P_IsServerBridgeInit)  return;

            // An empty category id returns before the flag is set, so no request is sent and the
            // listener is never called.
            if (string.IsNullOrEmpty(categoryId)) return;
            if (_GetCollectListFromSupplier_InP) return;
            _GetCollectListFromSupplier_InP = true;
            
			var parameters = new Dictionary<string, string>();

			if( !string.IsNullOrEmpty( categoryId ) )  parameters.Add("cat_id", WWW.EscapeURL( categoryId, UsingEncoding )); 

			var url = FormRequiredBaseUrl("collect_goods_list") + MakeParamsString(parameters);

			// This first-page request and the paging request below share one response handler, so
			// both update the same prev/next links.
			new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) =>
			{
				_GetCollectListFromSupplier_InP = false;
				Handle_GetCollectListFromSupplier_WWWreturn(res, "collect_goods_list");
			}).Send();
        }

        /// <summary>
        /// Moves one page forward (true) or back (false) through the favourites list loaded last.
        /// </summary>
        public void Tb_GetCollectListFromSupplier_WantNext(bool isWantNext)
        {
			if (!P_IsServerBridgeInit)  return;

            if (_GetCollectListFromSupplier_InP) return;
            IGetCollectListFromSupplier_WantNext(isWantNext);
        }
        void IGetCollectListFromSupplier_WantNext(bool isWantNext)
        {
			if (!P_IsServerBridgeInit)  return;

            if (_GetCollectListFromSupplier_InP) return;

            // These links are written by Handle_GetCollectListFromSupplier_WWWreturn from the last
            // successful response. Before any first page has loaded they hold whatever the fields
            // were set to elsewhere.
            var nextUrl = isWantNext ? next_GetCollectListFromSupplier : prev_GetCollectListFromSupplier;
            //没有下一页或者上一页就直接不工作
            if( string.IsNullOrEmpty( nextUrl ) ) 
            {
                // With no link to follow, the listener is told through _on_ThereIsNoMorePage, and
                // the constant says which list ran out. The flag stays unset.
                _on_ThereIsNoMorePage(isWantNext, ConstVal_GetCollectListFromSupplier);
                return; 
            }

            _GetCollectListFromSupplier_InP = true;

			// The stored link is prefixed with ServerAddress and followed by RequiredParams. It
			// does not go through FormRequiredBaseUrl or MakeParamsString.
			var url = ServerAddress + nextUrl + RequiredParams;

			new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) =>
			{
				_GetCollectListFromSupplier_InP = false;
				Handle_GetCollectListFromSupplier_WWWreturn(res, "collect_goods_list");
			}).Send();
        }

		/// <summary>
		/// Parses a favourites page for both the first-page and paging requests. It stores the
		/// paging links, builds the product array and calls _onGetCollectListFromSupplier once per
		/// response.
		/// </summary>
		void Handle_GetCollectListFromSupplier_WWWreturn(BestHTTP.HTTPResponse res, string apiStr)
		{
			if (res != null && res.IsSuccess)
			{
				string result = res.DataAsText;
				JSONNode jNode = JSONNode.Parse(result);
				try
				{
					string err = jNode["error"].Value;
					TbAbsoluteData.ErrType errCode = TbAbsoluteData.GetTbServerError(err);
					if (errCode == TbAbsoluteData.ErrType.Succeed)
					{
						var jresult = jNode["result"];

                        // The links are overwritten on every successful response, so paging always
                        // continues from the page loaded last, whichever direction reached it.
                        prev_GetCollectListFromSupplier = jresult["prev_page"].Value;
						next_GetCollectListFromSupplier = jresult["next_page"].Value;
	            
						// count is the total the server reports, not the number of items on this
						// page.
						int totalCount = jresult["count"].AsInt;

						JSONNode jItemList = jresult["goods_list"];
						TbProductInfoBase[] pInfos = null;
						// When goods_list is missing or empty, pInfos stays null rather than
						// becoming an empty array, so listeners must handle null on success too.
						if (jItemList != null && jItemList.Count > 0)
						{
							pInfos = new TbProductInfoBase[jItemList.Count];
							for( int i = 0; i < pInfos.Length; i++ )
							{
								var jItem = jItemList[i];
								var goods_id = jItem["goods_id"].Value;
								var goods_name = jItem["goods_name"].Value;
								var goods_thumb = jItem["goods_thumb"].Value;
								var shop_price = jItem["shop_price"].Value;

								// The last argument is the item's position i within this page,
								// counted from 0, not its position in the whole list.
								pInfos[i] = new TbProductInfoBase(goods_id, goods_name, goods_thumb, 
									shop_price, i );
							}
						}


						string msg = apiStr + " : Return Json Success";
						_onGetCollectListFromSupplier(RequestState.Succeed, errCode, msg, pInfos, totalCount);
					}
					else
					{
						string msg = apiStr + " : Server Return Error Code: " + errCode;
						// Failure paths report a null array and a count of 0.
						_onGetCollectListFromSupplier(RequestState.Succeed, errCode, msg, null, 0);
					}
				}
				catch (Exception exp)
				{
					string msg = apiStr + " parse return json error: " + exp.Message;
					_onGetCollectListFromSupplier(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null, 0);
				}
			}
			else
			{
				// The handler only receives the response, so a transport failure gets fixed text
				// with no exception or status detail.
				string msg = apiStr + " : 没有数据";
				_onGetCollectListFromSupplier(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, null, 0);
			}
		}


        /// <summary>
        /// Starts the add_cart coroutine unless the bridge is uninitialised or a cart post is
        /// already running.
        /// </summary>
        public void AddCartPost(JSONClass jsonData)
        {
			if (!P_IsServerBridgeInit) return;

            if(_PostAddCartPost) return;
            StartCoroutine(IAddCartPost(jsonData));
        }
        /// <summary>
        /// Posts the cart JSON as the request body. Unlike the other calls it waits on a Unity WWW
        /// object inside a coroutine.
        /// </summary>
        IEnumerator IAddCartPost(JSONClass jsonData)
        {
			if (!P_IsServerBridgeInit)  yield break;

            if (_PostAddCartPost) yield break;
            // The flag stays set for the whole coroutine and is cleared only after the response
            // has been handled and the listener has returned.
            _PostAddCartPost = true;

            string url = FormRequiredBaseUrl("add_cart");
            Dictionary<string, string> header = new Dictionary<string, string>();
            // This header tells the server the body is JSON rather than form data.
            header.Add("Content-Type", "application/json");

            // The serialised JSON is encoded as UTF-8 bytes. Giving WWW a body makes the request a
            // POST.
            byte[] pData = Encoding.UTF8.GetBytes(jsonData.ToString().ToCharArray());

            using (var hPost = new WWW(url, pData, header))
            {
                // The coroutine pauses here until the request finishes, then continues on a later
                // frame.
                yield return hPost;
                // A non-null error means the transfer failed, and the listener gets
                // AddCartOption.unknown with 0 failed goods.
                if (hPost.error != null)
                {
                    string msg = "add_cart : " + hPost.error;
                    _OnAddCartPostData(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, AddCartOption.unknown, 0);
                }
                else
                {
                    string result = WWWReturnData(hPost);
                    // Parsing happens inside this try, so a body that is not JSON is reported as
                    // RetValParseError.
                    try
                    {
                        JSONNode jNode = JSONNode.Parse(result);
                        string err = jNode["error"].Value;
                        TbAbsoluteData.ErrType errCode = TbAbsoluteData.GetTbServerError(err);
                        if (errCode == TbAbsoluteData.ErrType.Succeed)
                        {
                            var resNode = jNode["result"];
                            // The payload is nested: result.result holds the outcome code cast to
                            // AddCartOption, and result.fail_goods holds how many goods were not
                            // added.
                            AddCartOption res = (AddCartOption)resNode["result"].AsInt;
                            int fgNum =  resNode["fail_goods"].AsInt;
                            string msg = "add_cart : Return Json Success";
                            _OnAddCartPostData(RequestState.Succeed, errCode, msg, res, fgNum );
                        }
                        else
                        {
                            string msg = "add_cart : Server Return Error Code: " + errCode;
                            // On any failure the listener gets AddCartOption.unknown and 0 failed
                            // goods.
                            _OnAddCartPostData(RequestState.Succeed, errCode, msg, AddCartOption.unknown, 0);
                        }
                    }
                    catch (Exception exp)
                    {
                        string msg = "add_cart parse return json error: " + exp.Message;
                        _OnAddCartPostData(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, AddCartOption.unknown, 0);
                    }
                }
            }
            
            //结束标记
            _PostAddCartPost = false;
        }




		/// <summary>
		/// 确定是否收藏
		/// </summary>
		/// <param name="designerId"></param>
		/// <param name="workId"></param>
		/// <param name="goodsId"></param>
		public void Tb_GetCollectState( string designerId = null, string workId = null, string goodsId = null )
		{
			// Asks whether a designer, work or goods item is in the favourites. Any of the ids can
			// be left null.
			if (!P_IsServerBridgeInit)  return;

			if( _GetCollectState_InP ) return;
			IGetCollectState( designerId, workId, goodsId );
		}
		void IGetCollectState( string designerId = null, string workId = null, string goodsId = null )
		{
			if (!P_IsServerBridgeInit)  return;

			// At least one id is required. If all three are empty the method returns without a
			// request or callback, and the flag is left clear.
			if( string.IsNullOrEmpty(designerId) && string.IsNullOrEmpty(workId) && string.IsNullOrEmpty(goodsId) ) return;
			if (_GetCollectState_InP) return;
			_GetCollectState_InP = true;

			var parameters = new Dictionary<string, string>();

			// Each non-empty id becomes its own escaped parameter, so one call can send any
			// combination of the three.
			if( !string.IsNullOrEmpty( designerId ) ) parameters.Add("designer_id", WWW.EscapeURL( designerId, UsingEncoding )); 
			if( !string.IsNullOrEmpty( workId ) ) parameters.Add("work_id", WWW.EscapeURL( workId, UsingEncoding )); 
			if( !string.IsNullOrEmpty( goodsId ) ) parameters.Add("goods_id", WWW.EscapeURL( goodsId, UsingEncoding )); 

			var url = FormRequiredBaseUrl("is_collected") + MakeParamsString(parameters);

			//把forms里的数据发送到addr上
			new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) =>
			{
				_GetCollectState_InP = false;
				if (res != null && res.IsSuccess)
				{
					string result = res.DataAsText;
					JSONNode jNode = JSONNode.Parse(result);
					try
					{
						string err = jNode["error"].Value;
						TbAbsoluteData.ErrType errCode = TbAbsoluteData.GetTbServerError(err);
						if (errCode == TbAbsoluteData.ErrType.Succeed)
						{
							// The integer result is cast to CollectStateOption, just as the
							// add/delete path casts to CollectOption.
							CollectStateOption state = (CollectStateOption)jNode["result"].AsInt;

							string msg = "is_collected : Return Json Success";
							_onGetCollectState(RequestState.Succeed, errCode, msg, state);
						}
						else
						{
							string msg = "is_collected : Server Return Error Code: " + errCode;
							// All failure paths report CollectStateOption.unknown.
							_onGetCollectState(RequestState.Succeed, errCode, msg, CollectStateOption.unknown);
						}
					}
					catch (Exception exp)
					{
						string msg = "is_collected parse return json error: " + exp.Message;
						_onGetCollectState(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, CollectStateOption.unknown);
					}
				}
				else
				{
					string msg = "is_collected : " + (req.Exception != null ? req.Exception.Message : (res != null ? res.StatusCode.ToString() : req.State.ToString()));
					_onGetCollectState(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, CollectStateOption.unknown);
				}
			}).Send();
		}



		/// <summary>
		/// 通过柜台商品ID，获取订货商品列表信息
		/// </summary>
		/// <param name="goodsId"></param>
		public void Tb_GetGoodsToList( string goodsId )
		{
			// Looks up the order-goods entries linked to one counter goods id and passes them to
			// _onGetGoodsToList.
			if (!P_IsServerBridgeInit)  return;

			if( _GetGoodsToList_InP ) return;
			IGetGoodsToList( goodsId );
		}
		void IGetGoodsToList( string goodsId )
		{
			if (!P_IsServerBridgeInit)  return;

			// An empty goods id returns before the flag is set, and no callback follows.
			if( string.IsNullOrEmpty(goodsId) ) return;
			if( _GetGoodsToList_InP ) return;
			_GetGoodsToList_InP = true;

			var parameters = new Dictionary<string, string>();

			if( !string.IsNullOrEmpty( goodsId ) ) parameters.Add("goods_id", WWW.EscapeURL( goodsId, UsingEncoding )); 

			var url = FormRequiredBaseUrl("goods_to_list") + MakeParamsString(parameters);

			//把forms里的数据发送到addr上
			new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) =>
			{
				_GetGoodsToList_InP = false;
				if (res != null && res.IsSuccess)
				{
					string result = res.DataAsText;
					JSONNode jNode = JSONNode.Parse(result);
					try
					{
						string err = jNode["error"].Value;
						TbAbsoluteData.ErrType errCode = TbAbsoluteData.GetTbServerError(err);
						if (errCode == TbAbsoluteData.ErrType.Succeed)
						{
							var jresult = jNode["result"];
							// The result node is read as an array. The output has one entry per
							// element, each filled from six named fields.
							TbGoodsToList[] goodsToList = new TbGoodsToList[jresult.Count];
							for( int i = 0; i < jresult.Count; i++ )
							{
								var goods_id =  jresult[i]["goods_id"].Value;
								var goods_name = jresult[i]["goods_name"].Value;
								var goods_thumb = jresult[i]["goods_thumb"].Value;
								var shop_price = jresult[i]["shop_price"].Value;
								var cat_name = jresult[i]["cat_name"].Value;
								var suppliers_name = jresult[i]["suppliers_name"].Value;
								// Each entry gets the fields in the order the TbGoodsToList
								// constructor takes them: id, name, thumbnail, price, category
								// name, supplier name.
								goodsToList[i] = new TbGoodsToList( goods_id, goods_name, goods_thumb, shop_price, cat_name, suppliers_name );
							}



							string msg = "goods_to_list : Return Json Success";
							_onGetGoodsToList(RequestState.Succeed, errCode, msg, goodsToList);
						}
						else
						{
							string msg = "goods_to_list : Server Return Error Code: " + errCode;
							// Both server errors and parse errors give the listener a null array.
							_onGetGoodsToList(RequestState.Succeed, errCode, msg, null);
						}
					}
					catch (Exception exp)
					{
						string msg = "goods_to_list parse return json error: " + exp.Message;
						_onGetGoodsToList(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
					}
				}
				else
				{
					string msg = "goods_to_list : " + (req.Exception != null ? req.Exception.Message : (res != null ? res.StatusCode.ToString() : req.State.ToString()));
					_onGetGoodsToList(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, null);
				}
			}).Send();
		}


        /// <summary>
        /// 获取评论列表
        /// </summary>
        /// <param name="goodsId"></param>
        public void Tb_GetCommentListFromSupplier( string goodsId )
        {
			// Requests the first page of comments for one goods item. Later pages come from
			// Tb_GetCommentListFromSupplier_WantNext.
			if (!P_IsServerBridgeInit)  return;

            if( _GetCommentListFromSupplier_InP ) return;
            IGetCommentListFromSupplier( goodsId );
        }
        void IGetCommentListFromSupplier( string goodsId )
        {
			if (!P_IsServerBridgeInit)  return;

            // An empty goods id ends the call early, with no request and no callback.
            if( string.IsNullOrEmpty(goodsId) ) return;
            if( _GetCommentListFromSupplier_InP ) return;
            _GetCommentListFromSupplier_InP = true;

			var parameters = new Dictionary<string, string>();

			if( !string.IsNullOrEmpty( goodsId ) ) parameters.Add("goods_id", WWW.EscapeURL( goodsId, UsingEncoding )); 

			var url = FormRequiredBaseUrl("goods_comment_list") + MakeParamsString(parameters);

			new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) =>
			{
				_GetCommentListFromSupplier_InP = false;
				// The first-page and paging requests share this handler, so both update the same
				// comment prev/next links.
				Handle_GetCommentListFromSupplier_WWWreturn(res, "goods_comment_list");
			}).Send();
        }

        /// <summary>
        /// Moves one page forward (true) or back (false) through the comment list loaded last.
        /// </summary>
        public void Tb_GetCommentListFromSupplier_WantNext(bool isWantNext)
        {
			if (!P_IsServerBridgeInit)  return;

            if (_GetCommentListFromSupplier_InP) return;
            IGetCommentListFromSupplier_WantNext(isWantNext);

        }
        void IGetCommentListFromSupplier_WantNext(bool isWantNext)
        {
			if (!P_IsServerBridgeInit)  return;

            if (_GetCommentListFromSupplier_InP) return;

            // The true/false choice picks the next or previous link saved by
            // Handle_GetCommentListFromSupplier_WWWreturn.
            var nextUrl = isWantNext ? next_GetCommentListFromSupplier : prev_GetCommentListFromSupplier;
            //没有下一页或者上一页就直接不工作
            if( string.IsNullOrEmpty( nextUrl ) ) 
            {
                // With no link to follow, _on_ThereIsNoMorePage reports it using the comment-list
                // constant, and no request is sent.
                _on_ThereIsNoMorePage(isWantNext, ConstVal_GetCommentListFromSupplier);
                return; 
            }

            _GetCommentListFromSupplier_InP = true;

			// The URL is built as in the favourites paging: server address, then the stored
			// relative link, then the required parameters.
			var url = ServerAddress + nextUrl + RequiredParams;
			Debug.LogError(url);
			new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) =>
			{
				_GetCommentListFromSupplier_InP = false;
				Handle_GetCommentListFromSupplier_WWWreturn(res, "goods_comment_list");
			}).Send();
        }
        
		/// <summary>
		/// Parses a comment page. It stores the paging links, builds TbProductInfoComment entries
		/// from comment_list and reports the server's total count.
		/// </summary>
		void Handle_GetCommentListFromSupplier_WWWreturn(BestHTTP.HTTPResponse res, string apiStr)
		{
			if (res != null && res.IsSuccess)
			{
				string result = res.DataAsText;
				JSONNode jNode = JSONNode.Parse(result);
				try
				{
					string err = jNode["error"].Value;
					TbAbsoluteData.ErrType errCode = TbAbsoluteData.GetTbServerError(err);
					if (errCode == TbAbsoluteData.ErrType.Succeed)
					{
						var jresult = jNode["result"];

						// The links are replaced on each successful page, so the next paging call
						// moves from the page loaded last.
						prev_GetCommentListFromSupplier = jresult["prev_page"].Value;
						next_GetCommentListFromSupplier = jresult["next_page"].Value;

						int totalCount = jresult["count"].AsInt;

						JSONNode jItemList = jresult["comment_list"];
						TbProductInfoComment[] pInfos = null;
						// No comments gives a null array, not an empty one.
						if (jItemList != null && jItemList.Count > 0)
						{
							pInfos = new TbProductInfoComment[jItemList.Count];
							for( int i = 0; i < pInfos.Length; i++ )
							{
								var jItem = jItemList[i];
								var comment_id = jItem["comment_id"].Value;
								var content = jItem["content"].Value;
								var user_name = jItem["user_name"].Value;
								var userId = jItem["user_id"].Value;
								var user_thumb = jItem["user_thumb"].Value;
								var add_time = jItem["add_time"].Value;

								// Each comment is built from six string fields, including
								// add_time, which is passed on as text without being parsed.
								pInfos[i] = new TbProductInfoComment(comment_id, content, user_name,  userId,user_thumb,
									add_time);
							}
						}


						string msg = apiStr + " : Return Json Success";
						_onGetCommentListFromSupplier(RequestState.Succeed, errCode, msg, pInfos, totalCount);
					}
					else
					{
						string msg = apiStr + " : Server Return Error Code: " + errCode;
						// Failures here report a count of -1, while the favourites handler uses 0.
						// A negative count therefore marks a failed comment request.
						_onGetCommentListFromSupplier(RequestState.Succeed, errCode, msg, null, -1);
					}
				}
				catch (Exception exp)
				{
					string msg = apiStr + " parse return json error: " + exp.Message;
					_onGetCommentListFromSupplier(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null, -1);
				}
			}
			else
			{
				string msg = apiStr + " : 没有数据";
				// Transport failures get fixed text, because the handler has only the response
				// object to work from.
				_onGetCommentListFromSupplier(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, null, -1);
			}
		}
        /// <summary>
        /// 添加商品评论
        /// </summary>
        /// <param name="goodsId"></param>
        public void Tb_AddGoodsComment( string goodsId, string content )
        {
			// Posts a comment on a goods item through a GET request. The content travels escaped
			// in the query string.
			if (!P_IsServerBridgeInit)  return;

            if( _AddGoodsComment_InP ) return;
            IAddGoodsComment( goodsId, content );
        }
        void IAddGoodsComment( string goodsId, string content )
        {
			if (!P_IsServerBridgeInit)  return;

            // Returns early only when both arguments are empty. If just one is empty, the request
            // is still sent without that parameter.
            if( string.IsNullOrEmpty(goodsId) && string.IsNullOrEmpty(content) ) return;
            if( _AddGoodsComment_InP ) return;
            _AddGoodsComment_InP = true;

			var parameters = new Dictionary<string, string>();

			if( !string.IsNullOrEmpty( goodsId ) ) parameters.Add("goods_id", WWW.EscapeURL( goodsId, UsingEncoding )); 
			// The content is URL-escaped with UsingEncoding, so spaces and non-ASCII text survive
			// in the query string.
			if( !string.IsNullOrEmpty( content ) ) parameters.Add("content", WWW.EscapeURL( content, UsingEncoding )); 

			var url = FormRequiredBaseUrl("goods_comment") + MakeParamsString(parameters);


			new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) =>
			{
				_AddGoodsComment_InP = false;
				if (res != null && res.IsSuccess)
				{
					string result = res.DataAsText;
					JSONNode jNode = JSONNode.Parse(result);
					try
					{
						string err = jNode["error"].Value;
						TbAbsoluteData.ErrType errCode = TbAbsoluteData.GetTbServerError(err);
						if (errCode == TbAbsoluteData.ErrType.Succeed)
						{
							// The result is passed on as its plain string value, not as JSON text.
							var ret = jNode["result"].Value;

							string msg = "goods_comment : Return Json Success";
							_onAddGoodsComment(RequestState.Succeed, errCode, msg, ret);
						}
						else
						{
							string msg = "goods_comment : Server Return Error Code: " + errCode;
							_onAddGoodsComment(RequestState.Succeed, errCode, msg, null);
						}
					}
					catch (Exception exp)
					{
						string msg = "goods_comment parse return json error: " + exp.Message;
						_onAddGoodsComment(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
					}
				}
				else
				{
					string msg = "goods_comment : " + (req.Exception != null ? req.Exception.Message : (res != null ? res.StatusCode.ToString() : req.State.ToString()));
					_onAddGoodsComment(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, null);
				}
			}).Send();
        }


        /// <summary>
        /// 获取分类列表
        /// </summary>
        /// <param name="supplierId"></param>
        public void Tb_GetSupplierCategories( string supplierId)
        {
			// Fetches the category data for one supplier. The raw result JSON goes to
			// _onGetSupplierCategories.
			if (!P_IsServerBridgeInit)  return;

            if( _GetSupplierCategories_InP ) return;
            IGetSupplierCategories( supplierId);
        }
        void IGetSupplierCategories( string supplierId)
        {
			if (!P_IsServerBridgeInit)  return;

            // There is no required argument. With an empty supplier id the request is sent without
            // supplier_id.
            if( _GetSupplierCategories_InP ) return;
            _GetSupplierCategories_InP = true;

			var parameters = new Dictionary<string, string>();

			if( !string.IsNullOrEmpty( supplierId ) ) parameters.Add("supplier_id", WWW.EscapeURL( supplierId, UsingEncoding )); 
			// A non-empty MainLogic.Instance.vipId adds is_merchants=1. This is the same merchant
			// switch the goods-list calls below apply.
			if (!string.IsNullOrEmpty(MainLogic.Instance.vipId)) parameters.Add("is_merchants", "1");


			var url = FormRequiredBaseUrl("supplier_to_cat") + MakeParamsString(parameters);
			Debug.LogError(url);

			new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) =>
			{
				_GetSupplierCategories_InP = false;
				if (res != null && res.IsSuccess)
				{
					string result = res.DataAsText;
					JSONNode jNode = JSONNode.Parse(result);
					try
					{
						string err = jNode["error"].Value;
						TbAbsoluteData.ErrType errCode = TbAbsoluteData.GetTbServerError(err);
						if (errCode == TbAbsoluteData.ErrType.Succeed)
						{
							// As with collect_to_cat, the result subtree is handed over as JSON
							// text for the listener to parse.
							string ret = jNode["result"].ToString();
							string msg = "supplier_to_cat : Return Json Success";
							_onGetSupplierCategories(RequestState.Succeed, errCode, msg, ret);
						}
						else
						{
							string msg = "supplier_to_cat : Server Return Error Code: " + errCode;
							_onGetSupplierCategories(RequestState.Succeed, errCode, msg, null);
						}
					}
					catch (Exception exp)
					{
						string msg = "supplier_to_cat parse return json error: " + exp.Message;
						_onGetSupplierCategories(RequestState.RetValParseError, TbAbsoluteData.ErrType.Ignored, msg, null);
					}
				}
				else
				{
					string msg = "supplier_to_cat : " + (req.Exception != null ? req.Exception.Message : (res != null ? res.StatusCode.ToString() : req.State.ToString()));
					_onGetSupplierCategories(RequestState.WebRequestError, TbAbsoluteData.ErrType.Ignored, msg, null);
				}
			}).Send();
        }

        /// <summary>
        /// 获取商品列表
        /// </summary>
        /// <param name="supplierId"></param>
        /// <param name="categoryId"></param>
        public void Tb_GetBrandListFromSupplier(string supplierId, string categoryId)
        {
			// Requests the first page of a supplier's goods in one category. Later pages come from
			// Tb_GetBrandListFromSupplier_WantNext.
			if (!P_IsServerBridgeInit)  return;

            if( _GetBrandListFromSupplier_InP ) return;
            IGetBrandListFromSupplier(supplierId, categoryId);
        }
        void IGetBrandListFromSupplier(string supplierId, string categoryId)
        {
			if (!P_IsServerBridgeInit)  return;

            // Both ids are required. If either is empty the call returns with no request and no
            // callback.
            if( string.IsNullOrEmpty(supplierId) || string.IsNullOrEmpty(categoryId) ) return;
            if( _GetBrandListFromSupplier_InP ) return;
            _GetBrandListFromSupplier_InP = true;

			var parameters = new Dictionary<string, string>();

			if( !string.IsNullOrEmpty( supplierId ) ) parameters.Add("supplier_id", WWW.EscapeURL( supplierId, UsingEncoding )); 
            if( !string.IsNullOrEmpty( categoryId) ) parameters.Add("cat_id", WWW.EscapeURL( categoryId, UsingEncoding )); 
            // only_3d=1 is sent on every first-page request, whatever the arguments.
            parameters.Add("only_3d", "1");
			// The merchant switch depends on vipId at the moment of the call, so a later change to
			// vipId affects only later requests.
			if (!string.IsNullOrEmpty(MainLogic.Instance.vipId)) parameters.Add("is_merchants", "1");

			var url = FormRequiredBaseUrl("supplier_goods_list") + MakeParamsString(parameters);

			new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) =>
			{
				_GetBrandListFromSupplier_InP = false;
				// The response goes to Handle_GetBrandListFromSupplier_WWWreturn, which the paging
				// call below also uses.
				Handle_GetBrandListFromSupplier_WWWreturn(res, "supplier_goods_list");
			}).Send();
        }


		/// <summary>
		/// Moves one page forward (true) or back (false) through the supplier goods list loaded
		/// last.
		/// </summary>
		public void Tb_GetBrandListFromSupplier_WantNext(bool isWantNext)
		{
			if (!P_IsServerBridgeInit)  return;

			if (_GetBrandListFromSupplier_InP) return;
			IGetBrandListFromSupplier_WantNext(isWantNext);
		}
		void IGetBrandListFromSupplier_WantNext(bool isWantNext)
		{
			if (!P_IsServerBridgeInit)  return;

			if (_GetBrandListFromSupplier_InP) return;

			// The true/false choice picks the next or previous goods-list link held in the
			// brand-list fields.
			var nextUrl = isWantNext ? next_GetBrandListFromSupplier : prev_GetBrandListFromSupplier;
			//没有下一页或者上一页就直接不工作
			if( string.IsNullOrEmpty( nextUrl ) ) 
			{
				// With no link to follow, the listener is told through _on_ThereIsNoMorePage using
				// the brand-list constant, and the flag stays clear.
				_on_ThereIsNoMorePage(isWantNext, ConstVal_GetBrandListFromSupplier);
				return; 
			}

			_GetBrandListFromSupplier_InP = true;

			var sMer = "";
			// This path builds the URL by joining strings, not with MakeParamsString, so the
			// merchant switch is added as raw "&is_merchants=1" text after RequiredParams.
			if (!string.IsNullOrEmpty(MainLogic.Instance.vipId)) sMer = "&is_merchants=1";

			var url = ServerAddress + nextUrl + RequiredParams + sMer;
			Debug.LogError(url);

			new BestHTTP.HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, (req, res) =>
			{
				_GetBrandListFromSupplier_InP = false;
				// The flag is cleared before the shared handler runs, so its listener can request
				// another page right away.
				Handle_GetBrandListFromSupplier_WWWreturn(res, "supplier_goods_list");
			}).Send();
		}
    }
}
