/*
 * Static helpers for the server bridge. They join strings with URL escaping, turn Unix-second
 * strings into dates, convert colors to and from hex, build MD5 hex digests, and parse SimpleJSON
 * server responses into asset-bundle data, dependency lists, transform arrays and category trees.
 * The JSON builders recurse: Get_AB_DataObj calls itself for each nested dependency bundle, and
 * the relation and category builders call themselves for each "s_list" child. The only shared
 * state is the list of in-flight bundle downloads and the log event that TurboLog raises.
 */
using Oblavel;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Oblavel.HomeBarNative;
using UnityEngine;

namespace Oblavel
{
    public static class TbUtils
    {
        /// <summary>
        /// Indentation unit for the debug tree printers; a node at depth n is prefixed n+1 times.
        /// </summary>
        private const string TbDebugPrefix = " |----> ";

        /// <summary>
        /// Raised by TurboLog with the prefixed message, so subscribers see the same text as the
        /// Unity console.
        /// </summary>
        public static event System.Action<string> _TbDebugOutput;

        /// <summary>
        /// Created lazily by DownLoadAssetBundle; holds each started download until its done
        /// callback removes it.
        /// </summary>
        private static List<WWW2> listWWW;
        private static Dictionary<string, int> abz;


        /// <summary>
        /// Joins the elements with withWhat between them and none after the last, URL-escaping each
        /// element but not the separator. For example, ["a","b","c"] with "," gives "a,b,c". An
        /// empty array gives an empty string.
        /// </summary>
        public static string ConcatStringArrayWith(this string[] src, string withWhat, Encoding encod = null)
        {
            // Falls back to UTF-8 when no encoding is passed.
            Encoding _finalEncod = Encoding.UTF8;
            if (encod != null)
                _finalEncod = encod;

            var sb = new StringBuilder();
            for (int j = 0; j < src.Length; j++)
            {
                if (j == src.Length - 1)
                    sb.Append(WWW.EscapeURL(src[j], _finalEncod));   // 最后一个不用加","
                else
                    sb.Append(WWW.EscapeURL(src[j], _finalEncod) + withWhat);
            }
            return sb.ToString();
        }


        /// <summary>
        /// Same joining rule as ConcatStringArrayWith, but the elements go in unescaped. An empty
        /// array gives an empty string.
        /// </summary>
        public static string ConcatStringArrayNoEncodingWith(this string[] src, string withWhat)
        {
            // A single element is returned as is, with no copy through the builder.
            if (src.Length == 1) return src[0];

            var sb = new StringBuilder();
            for (int j = 0; j < src.Length; j++)
            {
                if (j == src.Length - 1)
                    sb.Append(src[j]);   // 最后一个不用加","
                else
                    sb.Append(src[j] + withWhat);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Unix epoch, returned as the fallback value by GetTime.
        /// </summary>
        public static DateTime DefaultMachine_OriginTime
        {
            get
            {
                return new System.DateTime(1970, 1, 1);
            }
        }


        /// <summary>
        /// Parses a whole-second Unix timestamp string into a local DateTime. An empty string or
        /// any parse failure gives the epoch instead.
        /// </summary>
        public static DateTime GetTime(this string timeStr)
        {
            if (string.IsNullOrEmpty(timeStr)) return DefaultMachine_OriginTime;

            try
            {
                // Epoch converted to local time, so the result is in local time as well.
                DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
                // Appending seven zeros multiplies the seconds by 10^7, which turns them into
                // 100-ns ticks. For example, "60" becomes 600000000 ticks, one minute. Non-digit
                // text or a value too large for long throws here and ends in the catch.
                long ticks = long.Parse(timeStr + "0000000");
                TimeSpan toNow = new TimeSpan(ticks);
                DateTime targetDt = startTime.Add(toNow);
                return targetDt;
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("时间字符串错误：" + e.Message);
                return DefaultMachine_OriginTime;
            }
        }

        /// <summary>
        /// 用来输出在控制台中的Log
        /// </summary>
        public static void TurboLog(string logStr)
        {
            string _finalStr = "OblavelServerBridge::" + logStr;
            Debug.Log(_finalStr);
            if (_TbDebugOutput != null)
                _TbDebugOutput(_finalStr);

            // Every log call also shows a short toast through the native singleton.
            TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short(logStr);
        }


        /// <summary>
        /// Maps 0..15 to one uppercase hex digit by indexing into the digit string. Values outside
        /// that range throw IndexOutOfRangeException.
        /// </summary>
        public static string GetHex(int deci)
        {
            string result = "0123456789ABCDEF"[deci].ToString();
            return result;
        }


        /// <summary>
        /// Reverses GetHex for uppercase digits only. Any other character, lowercase letters
        /// included, gives 0, so the input cannot be told apart from a real '0'.
        /// </summary>
        public static int HexToInt(char hexChar)
        {
            string result = hexChar.ToString();
            switch (result)
            {
                case "0":
                    return 0;
                case "1":
                    return 1;
                case "2":
                    return 2;
                case "3":
                    return 3;
                case "4":
                    return 4;
                case "5":
                    return 5;
                case "6":
                    return 6;
                case "7":
                    return 7;
                case "8":
                    return 8;
                case "9":
                    return 9;
                case "A":
                    return 10;
                case "B":
                    return 11;
                case "C":
                    return 12;
                case "D":
                    return 13;
                case "E":
                    return 14;
                case "F":
                    return 15;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 将颜色转为十六进制表示形式
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static string ColorToHex(Color color)
        {
            // A channel above 1 would give a high nibble over 15, and GetHex would then throw.
            float red = Mathf.Round(color.r * 255);
            float green = Mathf.Round(color.g * 255);
            float blue = Mathf.Round(color.b * 255);
            string _1 = GetHex((int)Mathf.Floor(red / 16));
            string _2 = GetHex((int)Mathf.Round(red % 16));
            string _3 = GetHex((int)Mathf.Floor(green / 16));
            string _4 = GetHex((int)Mathf.Round(green % 16));
            string _5 = GetHex((int)Mathf.Floor(blue / 16));
            string _6 = GetHex((int)Mathf.Round(blue % 16));
            return _1 + _2 + _3 + _4 + _5 + _6;

        }

        /// <summary>
        /// 将十六进制的颜色转为Color类型
        /// </summary>
        /// <param name="hex">808080</param>
        /// <returns></returns>
        public static Color HexToColor(string hex)
        {
            // A null or empty string gives white rather than an error.
            if (string.IsNullOrEmpty(hex)) return Color.white;
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            return new Color32(r, g, b, 255);
        }

        /// <summary>
        /// Returns the MD5 of the UTF-8 bytes in BitConverter form: uppercase byte pairs joined by
        /// hyphens, 47 characters in all.
        /// </summary>
        public static string MakeMd5(string str)
        {
            MD5 md5CSP = new MD5CryptoServiceProvider();
            byte[] md5Hash = md5CSP.ComputeHash(Encoding.UTF8.GetBytes(str));
            var codingMd5 = BitConverter.ToString(md5Hash);
            return codingMd5;
        }

        /// <summary>
        /// Same digest as MakeMd5, but lowercased and without hyphens, giving the common
        /// 32-character hex form.
        /// </summary>
        public static string MakeMd5_Mod(string str)
        {
            string returnStr = null;

            MD5 md5CSP = new MD5CryptoServiceProvider();
            byte[] md5Hash = md5CSP.ComputeHash(Encoding.UTF8.GetBytes(str));

            var codingMd5 = BitConverter.ToString(md5Hash);
            returnStr = codingMd5;

            returnStr = returnStr.ToLower();
            returnStr = returnStr.Replace("-", string.Empty);

            return returnStr;
        }

        /// <summary>
        /// Exact, case-sensitive match on the Unity type name. Anything else, and null or empty
        /// input, gives AssetType.Unknow.
        /// </summary>
        public static AssetType GetTypeFromString(string typeStr)
        {
            if (string.IsNullOrEmpty(typeStr)) return AssetType.Unknow;
            AssetType returnType = AssetType.Unknow;
            if (string.Equals(typeStr, "GameObject"))
            {
                returnType = AssetType.GameObj;
            }
            else if (string.Equals(typeStr, "UnityEditor.SceneAsset"))
            {
                returnType = AssetType.SceneObj;
            }
            else if (string.Equals(typeStr, "Texture2D"))
            {
                returnType = AssetType.Texture2DObj;
            }
            else if (string.Equals(typeStr, "Material"))
            {
                returnType = AssetType.MaterialObj;
            }
            else
            {
                returnType = AssetType.Unknow;
            }

            return returnType;
        }


        /// <summary>
        /// Builds one bundle data object from a server JSON node. platformOption is passed on to
        /// the constructor and to every nested call, so a whole dependency tree shares one platform
        /// choice.
        /// </summary>
        public static TbAssetBundle_Data_Obj Get_AB_DataObj(JSONNode resultJson,
            TestOnly_ForceAssetPlatform platformOption = TestOnly_ForceAssetPlatform.AUTO_SELECTED)
        {
            string retAb_id = resultJson["ab_id"].Value;
            bool retNotsale = resultJson["not_sale"].AsInt == 1;
            string retLogo = resultJson["logo"].Value;
            string retSupId = resultJson["suppliers_id"].Value;
            string retObjName = resultJson["Obj_Name"].Value;
            string retObjThumb = resultJson["thumb"].Value;
            string retPromotePrice = resultJson["promote_price"].Value;
            string retCatName = resultJson["cat_name"].Value;
            string retSupName = resultJson["suppliers_name"].Value;
            string retAbName = resultJson["AB_Name"].Value;
            string retAbHash = resultJson["AB_Hash"].Value;
            string retSpace = resultJson["goods_space"].Value;
            string retObjTypeStr = resultJson["Obj_Type"].Value;

            string matId = resultJson["materialID"].Value;//视频平台主材id
            string ColorId = resultJson["colorID"].Value;//视频平台主材颜色id
            string part1 = resultJson["part_1"].Value;//spu,UP规则替换模型的上
            string part2 = resultJson["part_2"].Value;//spu,UP规则替换模型的下
            // A literal "null" type is only logged. Parsing goes on and GetTypeFromString then
            // resolves it to Unknow.
            if (retObjTypeStr == "null")
            {
                Debug.LogError("有ab为null");
            }
            // The same "thumb" field fills both the object thumbnail and the bundle thumbnail.
            string retAbThumb = resultJson["thumb"].Value;
            AssetType retObjType = TbUtils.GetTypeFromString(retObjTypeStr);
            string retFileUrl = resultJson["file"].Value;

            //Deps
            JSONNode depArr = resultJson["AB_Dep"];

            // Read but not used below.
            JSONNode series = resultJson["camera_effect"];
            TbAssetBundle_Depend_Obj[] retDepObjs = null;
            // Each AB_Dep entry pairs a Dep_Target list with a Dep_Bundle list. With no entries,
            // retDepObjs stays null.
            if (depArr != null && depArr.Count > 0)
            {
                retDepObjs = new TbAssetBundle_Depend_Obj[depArr.Count];
                for (int j = 0; j < retDepObjs.Length; j++)
                {
                    JSONNode depTArr = depArr[j]["Dep_Target"];
                    TbAssetBundle_Depend_Target[] retDepObjTargetArr = null;
                    // A missing or empty Dep_Target list leaves this entry's target array null.
                    if (depTArr != null && depTArr.Count > 0)
                    {
                        retDepObjTargetArr = new TbAssetBundle_Depend_Target[depTArr.Count];
                        for (int k = 0; k < retDepObjTargetArr.Length; k++)
                        {
                            string target_name = depTArr[k]["Target_Name"].Value;
                            string struct_path = depTArr[k]["Struct_Path"].Value;
                            string in_bundle = depTArr[k]["In_Bundle"].Value;
                            retDepObjTargetArr[k] = new TbAssetBundle_Depend_Target(target_name, struct_path, in_bundle);
                        }
                    }

                    JSONNode AbDepBundleNode = depArr[j]["Dep_Bundle"];
                    TbAssetBundle_Data_Obj[] retAbDepBundleObj = null;
                    if (AbDepBundleNode != null && AbDepBundleNode.Count > 0)
                    {
                        retAbDepBundleObj = new TbAssetBundle_Data_Obj[AbDepBundleNode.Count];
                        for (int k = 0; k < retAbDepBundleObj.Length; k++)
                        {
                            // Each dependency bundle is parsed by this same method, so nested
                            // bundles and their own dependencies are built depth-first.
                            retAbDepBundleObj[k] = TbUtils.Get_AB_DataObj(AbDepBundleNode[k], platformOption);
                        }
                    }

                    retDepObjs[j] = new TbAssetBundle_Depend_Obj(retDepObjTargetArr, retAbDepBundleObj);
                }
            }

            // Runs even when retDepObjs is null, and its return value replaces the array.
            retDepObjs = UtilToolFunction.CheckDepObject(retDepObjs); //必须加

            TbAssetBundle_Data_Obj _resultObj = new TbAssetBundle_Data_Obj(
                retSupId,
                retAb_id,
                retObjName,
                retNotsale,
                retLogo,
                retObjThumb,
                retPromotePrice,
                retCatName,
                retSupName,
                retAbName,
                retAbHash,
                retSpace,
                retAbThumb,
                retObjType,
                retFileUrl,
                retDepObjs,
                platformOption);

            // These four values are not constructor arguments, so they are set on the finished
            // object here.
            _resultObj.P_MaterialID = matId;
            _resultObj.P_ColorID = ColorId;
            _resultObj.part_1 = part1;
            _resultObj.part_2 = part2;
            return _resultObj;
        }

        /// <summary>
        /// Parses an empty scene's used-bundle list into per-bundle target arrays that carry UV
        /// tiling and offset. Null or empty input gives null. Any exception while parsing discards
        /// the whole result and gives null.
        /// </summary>
        public static TbEmptyScene_UseBund_Depend_Obj[] Get_UseBund_DepObj(JSONNode usedBundArrNode)
        {
            if (usedBundArrNode == null || usedBundArrNode.Count < 1) return null;

            try
            {
                TbEmptyScene_UseBund_Depend_Obj[] returnObj = new TbEmptyScene_UseBund_Depend_Obj[usedBundArrNode.Count];

                for (int j = 0; j < returnObj.Length; j++)
                {
                    string tempAbId = usedBundArrNode[j]["Dep_Bundle_Id"].Value;
                    JSONNode tempTargetArrNode = usedBundArrNode[j]["Dep_Target"];
                    // A missing Dep_Target gives a zero-length array here, or an exception that
                    // the catch turns into null.
                    TbAssetBundle_Depend_Target[] tempTargetArr = new TbAssetBundle_Depend_Target[tempTargetArrNode.Count];
                    for (int k = 0; k < tempTargetArr.Length; k++)
                    {
                        tempTargetArr[k] = new TbAssetBundle_Depend_Target(tempTargetArrNode[k]);
                        // One fresh UV record per target. Fields whose text is absent or fails to
                        // parse keep the record's own initial values.
                        TbMattUvPosSizeInfo tempMattUv = new TbMattUvPosSizeInfo();

                        JSONNode UvInfoNode = tempTargetArrNode[k]["to_info"];
                        // "to_info" holds tx/ty (tiling) and ox/oy (offset) as strings. Each value
                        // is applied only when float.TryParse succeeds.
                        if (UvInfoNode != null && UvInfoNode.Count > 0)
                        {
                            float toParseVal;
                            if (float.TryParse(UvInfoNode["tx"].Value, out toParseVal))
                                tempMattUv.TileX = toParseVal;

                            toParseVal = 1f;
                            if (float.TryParse(UvInfoNode["ty"].Value, out toParseVal))
                                tempMattUv.TileY = toParseVal;

                            toParseVal = 0f;
                            if (float.TryParse(UvInfoNode["ox"].Value, out toParseVal))
                                tempMattUv.OffsetX = toParseVal;

                            toParseVal = 0f;
                            if (float.TryParse(UvInfoNode["oy"].Value, out toParseVal))
                                tempMattUv.OffsetY = toParseVal;
                        }
                        // The UV info is attached even when "to_info" was absent, in which case it
                        // holds the record's initial values.
                        tempTargetArr[k].Set_MattUvInfo(tempMattUv);
                    }
                    returnObj[j] = new TbEmptyScene_UseBund_Depend_Obj(tempTargetArr, tempAbId);
                }
                return returnObj;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Get_UseBund_DepObj Parsing Error:" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns position, rotation and scale as nine strings, in the order GetTransInfo writes
        /// them.
        /// </summary>
        public static string[] Get_TransformInfo_StringArray(JSONNode transInfoNode)
        {
            try
            {
                string[] retStrArr = null;
                JSONNode tempTransInfo = transInfoNode;
                // The array is sized by the node's child count. A node with fewer than nine
                // children throws on the writes below, and the catch then returns null.
                retStrArr = new string[tempTransInfo.Count];
                retStrArr[0] = tempTransInfo["posX"].Value;
                retStrArr[1] = tempTransInfo["posY"].Value;
                retStrArr[2] = tempTransInfo["posZ"].Value;
                retStrArr[3] = tempTransInfo["rotX"].Value;
                retStrArr[4] = tempTransInfo["rotY"].Value;
                retStrArr[5] = tempTransInfo["rotZ"].Value;
                retStrArr[6] = tempTransInfo["scaX"].Value;
                retStrArr[7] = tempTransInfo["scaY"].Value;
                retStrArr[8] = tempTransInfo["scaZ"].Value;
                return retStrArr;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Get_UseBund_DepObj Parsing Error:" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// 去掉第一个父目录和从它开始的斜杠
        /// 
        /// 例如：输入"Assets/Hello/World"，则输出會是"Hello/World"
        /// </summary>
        public static string CorrectPathName(string inputStr)
        {
            string[] _strArrs = inputStr.Split('/');
            if (_strArrs.Length <= 1) return string.Empty;
            var sb = new StringBuilder();
            for (int j = 1; j < _strArrs.Length; j++)
            {
                if (j == _strArrs.Length - 1)
                    sb.Append(_strArrs[j]);  // 最后一个不用加"/"
                else
                    sb.Append(_strArrs[j] + "/");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Starts a bundle download from the data object's URL, hash and type. The request stays
        /// referenced in listWWW until it reports done.
        /// </summary>
        public static WWW2 DownLoadAssetBundle(TbAssetBundle_Data_Obj dataObj)
        {
            if (TbUtils.listWWW == null)
                TbUtils.listWWW = new List<WWW2>();

            WWW2 abWWW = new WWW2(dataObj.P_File_URL, dataObj.P_AB_Hash, dataObj.P_Obj_Type, null, null);

            TbUtils.listWWW.Add(abWWW);
            // The done callback removes the request from the list, so finished downloads are not
            // kept.
            abWWW._OnDone += (www) => TbUtils.listWWW.Remove(www);
            return abWWW;
        }


        /// <summary>
        /// Two targets match when name, struct path and in-bundle value are all equal under ordinal
        /// comparison. Two nulls in the same field count as equal.
        /// </summary>
        public static bool AreDepTargetsTheSame(TbAssetBundle_Depend_Target a, TbAssetBundle_Depend_Target b)
        {
            return string.Equals(a.P_Target_Name, b.P_Target_Name)
            && string.Equals(a.P_Struct_Path, b.P_Struct_Path)
            && string.Equals(a.P_In_Bundle, b.P_In_Bundle);
        }


        /// <summary>
        /// Takes the last path segment and removes ".unity". For example,
        /// "Assets/Scenes/Main.unity" gives "Main". Replace strips every occurrence in the segment,
        /// not only a trailing one.
        /// </summary>
        public static string ExtractSceneName(string scenePath)
        {
            string[] strArr = scenePath.Split('/');
            string withExtension = strArr[strArr.Length - 1];
            return withExtension.Replace(".unity", string.Empty);
        }


        /// <summary>
        /// Writes world position, rotation and scale as nine strings in the layout
        /// Get_TransformInfo_StringArray reads. Each value uses the current culture's default float
        /// format.
        /// </summary>
        public static string[] GetTransInfo(Vector3 wPos, Vector3 wRot, Vector3 scal)
        {
            string[] ret = new string[9];
            ret[0] = string.Format("{0}", wPos.x);
            ret[1] = string.Format("{0}", wPos.y);
            ret[2] = string.Format("{0}", wPos.z);
            ret[3] = string.Format("{0}", wRot.x);
            ret[4] = string.Format("{0}", wRot.y);
            ret[5] = string.Format("{0}", wRot.z);
            ret[6] = string.Format("{0}", scal.x);
            ret[7] = string.Format("{0}", scal.y);
            ret[8] = string.Format("{0}", scal.z);
            return ret;
        }

        /// <summary>
        /// Takes the server's save response and adds "method" and "work_id" to it, leaving every
        /// other field of the response in place.
        /// </summary>
        public static JSONClass Make_UpdateWorkJson_Conv(TbSaveOption saveOpt, string returnJsonStr, string designWorkId)
        {
            string toUploadMethod = null;
            string toUploadNewSceneId = null;
            string toUploadNewWorkId = designWorkId;

            JSONNode tempNode = JSONNode.Parse(returnJsonStr);
            // The id of the newly created empty scene, read from empty_scene.AB_id.
            string returedNewSceneId = tempNode["empty_scene"]["AB_id"].Value;
            switch (saveOpt)
            {
                case TbSaveOption.SaveNew:
                    toUploadMethod = "add";
                    toUploadNewSceneId = returedNewSceneId;
                    break;
                // Overwriting sends "edit" with the existing design work id rather than the new
                // scene id.
                case TbSaveOption.OverrideCurrent:
                    toUploadMethod = "edit";
                    toUploadNewSceneId = toUploadNewWorkId;
                    break;
                // Any other option is treated like SaveNew.
                default:
                    toUploadMethod = "add";
                    toUploadNewSceneId = returedNewSceneId;
                    break;
            }

            // The cast needs the response root to be a JSON object; otherwise it throws
            // InvalidCastException.
            JSONClass returnJson = (JSONClass)tempNode;
            returnJson.Add("method", new JSONData(toUploadMethod));
            returnJson.Add("work_id", new JSONData(toUploadNewSceneId));//默认只传最新Id
            return returnJson;
        }

        /// <summary>
        /// 这是递归方法
        /// </summary>
        /// <param name="jsonNode">根节点,json格式如下：
        /// { id: 1, name: 'xxx' , s_list:['子节点']}
        /// </param>
        /// <returns></returns>
        public static TbAbRelationNode GetAbRelationNode(SimpleJSON.JSONNode relationNodeJson, TbAbRelationNode parentNode)
        {
            string selfId = relationNodeJson["id"].Value;
            string selfName = relationNodeJson["name"].Value;
            TbAbRelationNode resultNode = new TbAbRelationNode(selfId, selfName, parentNode);

            TbAbRelationNode[] subNodes = null;
            // Without a non-empty "s_list", subNodes stays null and null is what gets set.
            if (relationNodeJson["s_list"] != null && relationNodeJson["s_list"].Count > 0) //存在字区
            {
                subNodes = new TbAbRelationNode[relationNodeJson["s_list"].Count];
                for (int j = 0; j < subNodes.Length; j++)
                {
                    subNodes[j] = GetAbRelationNode(relationNodeJson["s_list"][j], resultNode);
                }
            }
            resultNode.DoSetSubNodesIfHaveNotSet(subNodes);

            return resultNode;
        }

        /// <summary>
        /// Builds one tree per array element, each with a null parent. Null or empty input gives
        /// null, not an empty array.
        /// </summary>
        public static TbAbRelationNode[] GetAbRelationNodeArray(JSONNode jsonArray)
        {
            TbAbRelationNode[] resultObjArr = null;
            if (jsonArray != null && jsonArray.Count > 0)
            {
                resultObjArr = new TbAbRelationNode[jsonArray.Count];
                for (int j = 0; j < resultObjArr.Length; j++)
                {
                    resultObjArr[j] = GetAbRelationNode(jsonArray[j], null);
                }
            }
            return resultObjArr;
        }

        /// <summary>
        /// Recursive builder for the lite category tree. A node that is not a JSON array gives
        /// null.
        /// </summary>
        public static TbAbCategoryInfoLite[] GetAbCategoryInfoLite(JSONNode nodeArray)
        {
            TbAbCategoryInfoLite[] allSubCats = null;
            JSONArray jsonArray = nodeArray.AsArray;
            if (jsonArray == null) return allSubCats;
            allSubCats = new TbAbCategoryInfoLite[jsonArray.Count];
            for (int j = 0; j < allSubCats.Length; j++)
            {
                string selfId = jsonArray[j]["id"].Value;
                string selfName = jsonArray[j]["name"].Value;

                TbAbCategoryInfoLite[] nextSubCats = null;
                var nextSubJsonArr = jsonArray[j]["s_list"];
                // Children are parsed only when "s_list" is present. A child value that is not an
                // array gives null children.
                if (nextSubJsonArr != null)
                    nextSubCats = GetAbCategoryInfoLite(nextSubJsonArr);

                allSubCats[j] = new TbAbCategoryInfoLite(selfId, selfName, nextSubCats);
            }

            return allSubCats;
        }


        /// <summary>
        /// Logs one line per node, depth-first, indented by count+1 prefixes. The parent is printed
        /// through its string form.
        /// </summary>
        public static void TbDebugOnly_PrintOutThisNode(TbAbRelationNode node, int count = 0)
        {
            StringBuilder forShow = new StringBuilder(TbDebugPrefix);
            for (int j = 0; j < count; j++)
            {
                forShow.Append(TbDebugPrefix);
            }
            Debug.Log(string.Format("{3}[ID:{0}] [name:{1}] [Parent:{2}]",
                node.P_Id, node.P_Name, node.P_ParentNode, forShow));

            //存在子节点，递归打印
            if (node.P_SubNode != null && node.P_SubNode.Length > 0)
            {
                // Raised once before the loop, so every child of this node is printed one level
                // deeper.
                count++;
                for (int j = 0; j < node.P_SubNode.Length; j++)
                {
                    TbUtils.TbDebugOnly_PrintOutThisNode(node.P_SubNode[j], count);
                }
            }
        }

        /// <summary>
        /// Walks the lite category tree depth-first with the same depth counting as the
        /// relation-node printer.
        /// </summary>
        public static void TbDebugOnly_PrintOutThisTbAbCategoryInfoLite(TbAbCategoryInfoLite node, int count = 0)
        {
            StringBuilder forShow = new StringBuilder(TbDebugPrefix);
            for (int j = 0; j < count; j++)
            {
                forShow.Append(TbDebugPrefix);
            }

            //存在子节点，递归打印
            if (node.P_Children != null && node.P_Children.Length > 0)
            {
                // Children are visited one level deeper than this node.
                count++;
                for (int j = 0; j < node.P_Children.Length; j++)
                {
                    TbUtils.TbDebugOnly_PrintOutThisTbAbCategoryInfoLite(node.P_Children[j], count);
                }
            }
        }

    }
}
