/*
 * A keyboard-driven test harness that calls server and native entry points from inspector strings
 * each frame. F feeds test.json from the persistent data folder into the native callback handler
 * as if the host app had sent it; A, B and C load the workid scene with three different start
 * options. G sends a request chosen by Num, building a JSON body for some cases and otherwise
 * issuing a plain GET with the id and parameter fields.
 */
using System.Collections.Generic;
using UnityEngine;
using Oblavel;
using SimpleJSON;
using System.IO;

public class Test : MonoBehaviour {

    Dictionary<int, int> dic;

    /// <summary>
    /// 获取测试的ID
    /// </summary>
    public string GetCeShiID;
    /// <summary>
    /// 获取测试的参数
    /// </summary>
    public string GetNum;
    /// <summary>
    /// 修改那个测试
    /// </summary>
    public string Num;

    public string workid;
    public string VIPID;

    void Update() {

        if (Input.GetKeyDown(KeyCode.F))
        {
            // File.ReadAllText throws when test.json does not exist in the persistent data folder.
            string json = File.ReadAllText(Path.Combine(Application.persistentDataPath, "test.json"));
            Debug.LogError("收到测试" + json);
            Oblavel.HomeBarNative.TbHomeBarNativeObj.Singleton.OnTbNativeObjCallBack(json);

        }

        if (Input.GetKeyDown(KeyCode.A))
        {
            TbServerBridge.Singleton.TbCommand_To_Load_Scene(workid, Start3DSceneOption.Start_EmptyScene, EditOption.CanEdit, 0, false);
            // vipId is set only after the load command is issued, and only when VIPID is filled
            // in; C never sets it.
            if (!string.IsNullOrEmpty(VIPID))
            {
                MainLogic.Instance.vipId = VIPID;
            }
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            TbServerBridge.Singleton.TbCommand_To_Load_Scene(workid, Start3DSceneOption.Start_DesignSet, EditOption.CanEdit, 0, false);
            if (!string.IsNullOrEmpty(VIPID))
            {
                MainLogic.Instance.vipId = VIPID;
            }
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            TbServerBridge.Singleton.TbCommand_To_Load_Scene(workid, Start3DSceneOption.Start_MyWorks, EditOption.CanEdit, 0, false);
        }

        if (Input.GetKeyDown(KeyCode.G))
        {
            // Num picks both the payload shape and the request type passed to the server bridge.
            switch (Num)
            {
                case "5.1":           //添加购物车

                    JSONClass s5_1 = new JSONClass();
                    
                    JSONArray goodsli = new JSONArray(); ;
                    // Adds five identical entries, all using the same GetCeShiID and GetNum.
                    for (int i = 0; i < 5; i++)
                    {
                        JSONClass good = new JSONClass(); 
                        good.Add("goods_id", new JSONData(GetCeShiID));
                        good.Add("goods_number", new JSONData(GetNum));
                        goodsli.Add(good);
                    }
                    s5_1.Add("goods_list", goodsli);
                    Debug.LogError(Num +"  "+ s5_1.ToString());
                    TbServerBridge.Singleton.CeShiPost(s5_1, Num);

               break;

                case "10.3":
                   
                    JSONClass s10_3 = new JSONClass();
                    s10_3.Add("address_name", new JSONData("地址名称"));
                    s10_3.Add("region_id", new JSONData("76"));
                    s10_3.Add("address", new JSONData("详细地址"));
                    s10_3.Add("mobile", new JSONData("998877445566"));
                    // Address fields here are fixed test values; only Num comes from the
                    // inspector.
                    TbServerBridge.Singleton.CeShiPost(s10_3, Num);
                    break;

                case "10.4":

                    JSONClass s10_4 = new JSONClass();
                    s10_4.Add("address_id", new JSONData(GetCeShiID));
                    s10_4.Add("address_name", new JSONData("地址名称"));
                    s10_4.Add("region_id", new JSONData("地区id"));
                    s10_4.Add("address", new JSONData("详细地址"));
                    s10_4.Add("mobile", new JSONData("998877556644"));
                    s10_4.Add("user_name", new JSONData("收货人"));
                    s10_4.Add("is_default", new JSONData("1"));
                    TbServerBridge.Singleton.CeShiPost(s10_4, Num);
                    break;

                case "6.1":
                    // GetCeShiID goes in as the eighth argument, with published-only filtering and
                    // the hall and order options ignored.
                    TbServerBridge.Singleton.Tb_GetDesignWorks(null, null, null, null, null, null, null, GetCeShiID, ShowMyWorkOption.PublishedOnly, DesignWorkIsHallOption.Ignored, DesignWorkIsOrderOption.Ignored);
                     break;

                default:
                    // Any other Num becomes a GET with GetCeShiID and GetNum as its arguments.
                    TbServerBridge.Singleton.CeShiGet(GetCeShiID, GetNum, Num);
                    break;
            }

        }

    }
}
