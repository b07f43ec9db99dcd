/*
 * Sends commands to the server over HTTP and routes each reply to MessageReceive. SendCommand
 * builds the URL from TbServerBridge, then either appends the parameters as a query string or
 * serializes them into a UTF-8 JSON body, and starts a coroutine on BackgroundWorker that performs
 * the request. Replies go through DispatchRetText, which reads the "error" field and either
 * forwards "result" to the parsers registered for the matching NetWorkMessageEvent or reports an
 * error code to the caller's handler. GetField and SetField convert public fields to and from text
 * by reflection, and both the query and JSON builders depend on GetField.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System;

using UnityEngine;
using SimpleJSON;
using Oblavel;
using BestHTTP;




namespace Network {
    public class Message : TSingleton<Message> {
        private TbAbsoluteData.ErrType server_ret_error_msg = TbAbsoluteData.ErrType.NoError;

        /// <summary>
        /// Returns at once, and the handler runs later when the coroutine finishes. app_id must be
        /// the name of a NetWorkMessageEvent member, because the reply is routed by parsing it back
        /// into that enum. A name that does not parse ends in RetJsonParseException.
        /// </summary>
        public void SendCommand(string app_id, HttpSendType http_send_type, object cmd_param, RetUnserializeMessageHandler handler)
        {
            string target_url = TbServerBridge.Singleton.FormRequiredBaseUrl(app_id);

            if (http_send_type == HttpSendType.Get)
            {
                // Each parameter is prefixed with "&" and appended directly to the base URL, so
                // parameters a=1 and b=2 add "&a=1&b=2".
                target_url += GetHttpRequireParamsString(cmd_param);
                // A null body selects the BestHTTP branch of HttpRequireData.
                BackgroundWorker.Me.StartCoroutine(HttpRequireData(app_id, target_url, null, null, handler));
            }
            else
            {
                Dictionary<string, string> l_dicSetHearFmt = new Dictionary<string, string>{
				    {"Content-Type","application/json"},
			    };
                string json_str = SerializeJsonString(cmd_param);
                // The body is the UTF-8 bytes of the JSON text. A non-null body selects the WWW
                // branch of HttpRequireData, which sends it with the Content-Type header above.
                var buf = System.Text.Encoding.UTF8.GetBytes(json_str.ToCharArray());
                BackgroundWorker.Me.StartCoroutine(HttpRequireData(app_id, target_url, buf, l_dicSetHearFmt, handler));
            }
        }

        public void SendCommand(NetWorkMessageEvent msg, HttpSendType http_send_type, object cmd_param, RetUnserializeMessageHandler handler)
        {
            // The enum member's name becomes the app_id, so the reply always parses back to the
            // same event.
            SendCommand(msg.ToString(), http_send_type, cmd_param, handler);
        }

        /// <summary>
        /// Runs as a coroutine, and the transport depends only on whether form_binary is null. Both
        /// branches report transport failures to the handler as RetJsonNullOrEmpty and hand
        /// successful text to DispatchRetText.
        /// </summary>
        IEnumerator HttpRequireData(string app_id, string url, byte[] form_binary, Dictionary<string, string> header, RetUnserializeMessageHandler handler)
        {
            if (form_binary == null)
            {
                // This request is issued with HTTPMethods.Post and no body. BestHTTP calls the
                // lambda when the request finishes, while the coroutine moves straight on to its
                // final yield without waiting.
                HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, (req, res) =>
                {
                    // A null response and a non-success status both count as an empty reply.
                    if (res != null && res.IsSuccess)
                    {
                        DispatchRetText(app_id, res.DataAsText, handler);
                    }
                    else if (handler != null)
                    {
                        handler(TbAbsoluteData.ErrType.RetJsonNullOrEmpty);
                    }
                });
                request.Send();
            }
            else
            {
                // WWW given post data and headers issues a POST, and the using block disposes it
                // after the reply has been handled.
                using (WWW hPost = new WWW(url, form_binary, header))
                {
                    // Suspends the coroutine until the request completes.
                    yield return hPost;

                    if (string.IsNullOrEmpty(hPost.error))
                    {
                        // Logs the raw reply and URL at error level before dispatching.
                        Debug.LogErrorFormat("hpost:{0}     {1}", hPost.text, url);
                        DispatchRetText(app_id, hPost.text, handler);
                    }
                    else
                    {
                        Debug.LogErrorFormat("require error");
                        if (handler != null)
                        {
                            handler(TbAbsoluteData.ErrType.RetJsonNullOrEmpty);
                        }
                    }
                }
            }
            yield return null;
        }

        /// <summary>
        /// Request coroutine that parses the reply inline instead of through DispatchRetText.
        /// Without a body it issues a WWW GET and, on success, routes "result" by app_id the same
        /// way DispatchRetText does. With a body it only logs the outcome, and the handler is not
        /// called in that branch.
        /// </summary>
        IEnumerator HttpRequireData2(string app_id, string url, byte[] form_binary, Dictionary<string, string> header, RetUnserializeMessageHandler handler)
        {
            if (form_binary == null)
            {
                using (WWW hPost = new WWW(url))
                {
                    yield return hPost;

                    if (string.IsNullOrEmpty(hPost.error))
                    {
                        JSONNode jNode = JSONNode.Parse(hPost.text);
                        try
                        {
                            string err = jNode["error"].Value;

                            TbAbsoluteData.ErrType errCode = TbAbsoluteData.GetTbServerError(err);

                            if (errCode == TbAbsoluteData.ErrType.NoError)
                            {
                                JSONNode inNode = jNode["result"];
                                // Enum.Parse throws for an app_id that is not an event name, and
                                // the catch below turns that into RetJsonParseException.
                                NetWorkMessageEvent msgEvent = (NetWorkMessageEvent)Enum.Parse(typeof(NetWorkMessageEvent), app_id);
                                MessageReceive.Me.select_receive_message(msgEvent, inNode, handler);
                            }
                            else
                            {
                                if (handler != null)
                                {
                                    handler(errCode);
                                }
                            }
                            hPost.Dispose();
                        }
                        catch (Exception e)
                        {
                            Exception exp = e;

                            if (handler != null)
                            {
                                handler(TbAbsoluteData.ErrType.RetJsonParseException);
                            }

                            string msg = app_id + " parse return json error: " + exp.Message;
                            hPost.Dispose();
                        }
                    }
                    else
                    {
                        if (handler != null)
                        {
                            handler(TbAbsoluteData.ErrType.RetJsonNullOrEmpty);
                        }
                        hPost.Dispose();
                    }
                }
            }
            else
            {
                using (WWW hPost = new WWW(url, form_binary, header))
                {
                    yield return hPost;

                    if (string.IsNullOrEmpty(hPost.error))
                    {
                        Debug.LogErrorFormat("hpost:{0}     {1}", hPost.text, url);
                    }
                    else
                    {
                        Debug.LogErrorFormat("require error");
                    }
                }
            }
        }

        /// <summary>
        /// Parses the reply and maps its "error" string with GetTbServerError. On NoError it sends
        /// "result" to the parsers registered for the event named by app_id, so the caller's
        /// handler is reached only through those parsers. Any other code goes straight to the
        /// handler. An exception raised here, such as from malformed JSON or an app_id that is not
        /// an enum name, is reported as RetJsonParseException.
        /// </summary>
        private void DispatchRetText(string app_id, string text, RetUnserializeMessageHandler handler)
        {
            try
            {
                JSONNode jNode = JSONNode.Parse(text);
                string err = jNode["error"].Value;
                TbAbsoluteData.ErrType errCode = TbAbsoluteData.GetTbServerError(err);
                if (errCode == TbAbsoluteData.ErrType.NoError)
                {
                    NetWorkMessageEvent msgEvent = (NetWorkMessageEvent)Enum.Parse(typeof(NetWorkMessageEvent), app_id);
                    // If nothing is registered for this event, MessageReceive only logs it and the
                    // handler is never called.
                    MessageReceive.Me.select_receive_message(msgEvent, jNode["result"], handler);
                }
                else if (handler != null)
                {
                    handler(errCode);
                }
            }
            catch (Exception)
            {
                if (handler != null)
                {
                    handler(TbAbsoluteData.ErrType.RetJsonParseException);
                }
            }
        }

        // 获取GET需要参数组合
        private string GetHttpRequireParamsString(object cmd_param)
        {
            // Builds "&key=value" pairs with each value URL-escaped as UTF-8. A null parameter
            // gives an empty string, which leaves the URL unchanged.
            StringBuilder build = new StringBuilder();

            if (cmd_param != null)
            {
                // Only an exact Dictionary<string, string> takes this path. A subclass or any
                // other dictionary type falls through to the field reflection below.
                if (cmd_param.GetType() == typeof(Dictionary<string, string>))
                {
                    Dictionary<string, string> param_list = (Dictionary<string, string>)cmd_param;

                    foreach (var param in param_list)
                    {
                        build.Append(string.Format("&{0}={1}", param.Key, WWW.EscapeURL(param.Value, Encoding.UTF8)));
                    }
                }
                else
                {
                    // Both branches walk the public fields of the object's type and skip static
                    // ones.
                    if (cmd_param.GetType().IsClass)
                    {
                        FieldInfo[] fields = cmd_param.GetType().GetFields();

                        foreach (var member_info in fields)
                        {
                            if (member_info.IsStatic) continue;

                            // Fields whose text is empty are left out. This covers empty strings
                            // and every field type GetField does not handle, since GetField
                            // returns string.Empty for those.
                            if (string.Empty == GetField(cmd_param, member_info)) continue;

                            build.Append(string.Format("&{0}={1}", member_info.Name, WWW.EscapeURL(GetField(cmd_param, member_info), Encoding.UTF8)));
                        }
                    }
                    else
                    {
                        FieldInfo[] fields = cmd_param.GetType().GetFields();

                        foreach (var member_info in fields)
                        {
                            if (member_info.IsStatic) continue;

                            if (string.Empty == GetField(cmd_param, member_info)) continue;

                            build.Append(string.Format("&{0}={1}", member_info.Name, WWW.EscapeURL(GetField(cmd_param, member_info), Encoding.UTF8)));
                        }
                    }
                }
            }
            return build.ToString();
        }

        /// <summary>
        /// Turns the parameters into a flat JSON object whose values are all strings. For example,
        /// an object with int a = 3, bool b = true and string c = "" yields keys a and b with
        /// values "3" and "1", and c is omitted because its text is empty. A null parameter yields
        /// an empty JSON object.
        /// </summary>
        public static string SerializeJsonString(object cmd_param)
        {
            JSONClass js = new JSONClass();
            if (cmd_param != null)
            {
                if (cmd_param.GetType() == typeof(Dictionary<string, string>))
                {
                    Dictionary<string, string> param_list = (Dictionary<string, string>)cmd_param;

                    foreach (var param in param_list)
                    {
                        js.Add(param.Key, new JSONData(param.Value));
                    }
                }
                else
                {
                    if (cmd_param.GetType().IsClass)
                    {
                        FieldInfo[] fields = cmd_param.GetType().GetFields();

                        foreach (var member_info in fields)
                        {
                            if (member_info.IsStatic) continue;

                            // Skipped under the same empty-text rule as the query builder, so
                            // unsupported field types never reach the JSON.
                            if (string.Empty == GetField(cmd_param, member_info)) continue;

                            string node_key = member_info.Name;
                            string node_value = GetField(cmd_param, member_info);

                            js.Add(node_key, node_value);
                        }
                    }
                    else
                    {
                        FieldInfo[] fields = cmd_param.GetType().GetFields();

                        foreach (var member_info in fields)
                        {
                            if (member_info.IsStatic) continue;

                            if (string.Empty == GetField(cmd_param, member_info)) continue;

                            string node_key = member_info.Name;

                            js.Add(node_key, new JSONData(GetField(cmd_param, member_info)));
                        }
                    }
                }
            }
            return js.ToString();
        }

        /// <summary>
        /// Writes text into a field, converting it to the field's type, and returns whether the
        /// conversion succeeded. A null field or null text returns false without writing. Empty
        /// text returns true and leaves the field untouched. For numeric types a failed TryParse
        /// still writes the default 0, so "abc" into an int field sets it to 0 and returns false.
        /// Fields of any other type are not written and return false.
        /// </summary>
        public static bool SetField(object obj, FieldInfo fi, string data)
        {
            if (fi == null || data == null) return false;

            if (string.Empty == data) return true;

            bool isOk = false;
            if (fi.FieldType == typeof(int))
            {
                int val;
                isOk = int.TryParse(data, out val);
                fi.SetValue(obj, val);
            }
            else if (fi.FieldType.Equals(typeof(UInt32)))
            {
                UInt32 val;
                isOk = UInt32.TryParse(data, out val);
                fi.SetValue(obj, val);
            }
            else if (fi.FieldType == typeof(string))
            {
                fi.SetValue(obj, data);
                isOk = true;
            }
            else if (fi.FieldType == typeof(float))
            {
                float val;
                isOk = float.TryParse(data, out val);
                fi.SetValue(obj, val);
            }
            else if (fi.FieldType == typeof(bool))
            {
                // Tries "true" or "false" first, then falls back to an integer where zero means
                // false and any other value means true, so "1" gives true. Text that is neither
                // writes false and returns false.
                bool val;
                if (!bool.TryParse(data, out val))
                {
                    int ret = 0;
                    isOk = int.TryParse(data, out ret);
                    val = (0 == ret) ? false : true;
                    fi.SetValue(obj, val);
                }
                else
                {
                    isOk = true;
                    fi.SetValue(obj, val);
                }
            }
            else if (fi.FieldType == typeof(short))
            {
                short val;
                isOk = short.TryParse(data, out val);
                fi.SetValue(obj, val);
            }
            else if (fi.FieldType == typeof(UInt16))
            {
                UInt16 val;
                isOk = UInt16.TryParse(data, out val);
                fi.SetValue(obj, val);
            }
            else if (fi.FieldType == typeof(double))
            {
                double val;
                isOk = double.TryParse(data, out val);
                fi.SetValue(obj, val);
            }
            else if (fi.FieldType == typeof(byte))
            {
                byte val;
                isOk = byte.TryParse(data, out val);
                fi.SetValue(obj, val);
            }
            else if (fi.FieldType == typeof(sbyte))
            {
                sbyte val;
                isOk = sbyte.TryParse(data, out val);
                fi.SetValue(obj, val);
            }

            return isOk;
        }

        /// <summary>
        /// Reads a field as text, handling the same set of types as SetField. A bool becomes "1" or
        /// "0", so it reads back through SetField's integer fallback. A null field or an
        /// unsupported type gives string.Empty, which the query and JSON builders treat as a field
        /// to skip. A string field holding null is returned as null.
        /// </summary>
        public static string GetField(object obj, FieldInfo fi)
        {
            if (fi == null) return string.Empty;

            if (fi.FieldType == typeof(int))
            {
                int val = (int)fi.GetValue(obj);
                return val.ToString();
            }
            else if (fi.FieldType == typeof(UInt32))
            {
                UInt32 val = (UInt32)fi.GetValue(obj);
                return val.ToString();
            }
            else if (fi.FieldType == typeof(string))
            {
                string val = (string)fi.GetValue(obj);
                return val;
            }
            else if (fi.FieldType == typeof(float))
            {
                float val = (float)fi.GetValue(obj);
                return val.ToString();
            }
            else if (fi.FieldType == typeof(bool))
            {
                bool val = (bool)fi.GetValue(obj);
                return val ? "1" : "0";
            }
            else if (fi.FieldType == typeof(short))
            {
                short val = (short)fi.GetValue(obj);
                return val.ToString();
            }
            else if (fi.FieldType == typeof(UInt16))
            {
                UInt16 val = (UInt16)fi.GetValue(obj);
                return val.ToString();
            }
            else if (fi.FieldType == typeof(double))
            {
                double val = (double)fi.GetValue(obj);
                return val.ToString();
            }
            else if (fi.FieldType == typeof(byte))
            {
                byte val = (byte)fi.GetValue(obj);
                return val.ToString();
            }
            else if (fi.FieldType == typeof(sbyte))
            {
                sbyte val = (sbyte)fi.GetValue(obj);
                return val.ToString();
            }

            return string.Empty;
        }
    }
}
