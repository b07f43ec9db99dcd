/*
 * Keeps a multicast delegate of parsers for each NetWorkMessageEvent and runs them on the "result"
 * node that Message.DispatchRetText passes in. register_receive_message wires each event to one of
 * the ret_*_callback methods. Those methods convert the JSON into the nested data classes, mostly
 * through JsonHolder.GetStruct, and hand the object to the caller's callback. Registration must
 * happen before replies arrive, because an event with no parsers is only logged and the caller's
 * callback is not invoked. ClearAllEvent drops every registration, so register_receive_message has
 * to run again after it.
 */
using System.Collections.Generic;
using US_IPAD.SDK.Core;
using SimpleJSON;
using System;
using Oblavel;

namespace Network
{
    #region 消息通讯
    public class MessageReceive : TSingleton<MessageReceive>
    {
        #region 数据管理_C2S
        #region 消息通讯
        /// <summary>
        /// Holds one combined delegate per event. A key can remain with a null value after all of
        /// its handlers are removed.
        /// </summary>
        private Dictionary<NetWorkMessageEvent, MessageReceiveHandler> receive_data_event = new Dictionary<NetWorkMessageEvent, MessageReceiveHandler>();

        /// <summary>
        /// Removing the handler before adding it again keeps a delegate from being listed twice.
        /// Calling register_receive_message repeatedly therefore still leaves each parser
        /// registered once per event.
        /// </summary>
        public void RegisterEvent(NetWorkMessageEvent eventID, MessageReceiveHandler handler)
        {
            MessageReceiveHandler receiveHandler = null;
            receive_data_event.TryGetValue(eventID, out receiveHandler);

            if (receiveHandler == null)
            {
                receiveHandler = handler;
                receive_data_event[eventID] = receiveHandler;
            }
            else
            {
                receiveHandler -= handler;
                receiveHandler += handler;
                receive_data_event[eventID] = receiveHandler;
            }

        }

        /// <summary>
        /// Removing the last handler stores null under the key, and select_receive_message then
        /// treats the event as unregistered.
        /// </summary>
        public void UnregisterEvent(NetWorkMessageEvent eventID, MessageReceiveHandler handler)
        {
            MessageReceiveHandler receiveHandler = null;
            receive_data_event.TryGetValue(eventID, out receiveHandler);
            if (receiveHandler != null)
            {
                receiveHandler -= handler;
                receive_data_event[eventID] = receiveHandler;
            }
        }

        public void ClearAllEvent()
        {
            receive_data_event.Clear();
        }

        /// <summary>
        /// Invokes the handlers one at a time from the invocation list, so an exception in one is
        /// logged and the rest still run. The exception does not reach Message, so the caller's
        /// callback gets no error code for it.
        /// </summary>
        public void select_receive_message(NetWorkMessageEvent eventID, JSONNode arg, RetUnserializeMessageHandler callback)
        {
            MessageReceiveHandler receiveHandler = null;
            receive_data_event.TryGetValue(eventID, out receiveHandler);
            if (receiveHandler == null)
            {
                UnityEngine.Debug.LogErrorFormat("not register_receive_message, eventID:{0}", eventID.ToString());
                return;
            }
            Delegate[] invocationList = receiveHandler.GetInvocationList();

            foreach (var entry in invocationList)
            {
                try
                {
                    ((MessageReceiveHandler)entry).Invoke(arg, callback);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e.Message + "\n" + e.StackTrace);
                }
            }
        }

        public void register_receive_message()
        {
            // goods_list and supplier_goods_list share one parser, so both replies produce a
            // ret_goods_list_struct.
            RegisterEvent(NetWorkMessageEvent.house_to_work, new MessageReceiveHandler(this.ret_house_to_work_callback));
            RegisterEvent(NetWorkMessageEvent.get_work_ab, new MessageReceiveHandler(this.ret_get_work_ab_callback));
            RegisterEvent(NetWorkMessageEvent.goods_list, new MessageReceiveHandler(this.ret_goods_list_callback));
            RegisterEvent(NetWorkMessageEvent.supplier_goods_list, new MessageReceiveHandler(this.ret_goods_list_callback));
            RegisterEvent(NetWorkMessageEvent.space_to_theme, new MessageReceiveHandler(this.ret_space_to_theme_callback));
            RegisterEvent(NetWorkMessageEvent.theme_json, new MessageReceiveHandler(this.ret_theme_json_callback));
            RegisterEvent(NetWorkMessageEvent._3d_priv, new MessageReceiveHandler(this.ret_3d_priv_callback));
            RegisterEvent(NetWorkMessageEvent.find_group_goods, new MessageReceiveHandler(this.ret_find_group_goods_callback));
        }
        #endregion

        /// <summary>
        /// One entry of works_list, filled field by field in ret_house_to_work_callback.
        /// </summary>
        public class ret_house_to_work_data
        {
            public string id;
            public string name;
            public string thumb;
            public string type;
        }

        /// <summary>
        /// Reads the works_list array by hand instead of through JsonHolder and copies each entry's
        /// id, name, thumb and type as strings. An empty list gives a zero-length array.
        /// </summary>
        void ret_house_to_work_callback(JSONNode ret_house_to_work_data, RetUnserializeMessageHandler callback)
        {
            JSONNode works_list = ret_house_to_work_data["works_list"];
            MessageReceive.ret_house_to_work_data[] datas = new MessageReceive.ret_house_to_work_data[works_list.Count];

            for (int i = 0; i < works_list.Count; i++)
            {
                datas[i] = new MessageReceive.ret_house_to_work_data();
                datas[i].id = works_list[i]["id"].Value;
                datas[i].name = works_list[i]["name"].Value;
                datas[i].thumb = works_list[i]["thumb"].Value;
                datas[i].type = works_list[i]["type"].Value;
            }

            if(callback != null)
            {
                callback(datas);
            }
        }



    /// <summary>
    /// Nested in MessageReceive despite its indentation. Each included_prod carries an
    /// AB_trans_class holding nine float components.
    /// </summary>
    public class ret_get_work_ab_data
    {
        public class AB_trans_class
        {
            public float posX;
            public float posY;
            public float posZ;
            public float rotX;
            public float rotY;
            public float rotZ;
            public float scaX;
            public float scaY;
            public float scaZ;
        }

        public class included_prod
        {
            public string AB_id;
            public int cat_id;
            public AB_trans_class AB_trans;
            public string local_id;
            public int space_name;
            public int channel;
        }

        public included_prod[] prod;
    }

    /// <summary>
    /// Asks JsonHolder for the included_prod key typed as an included_prod array and passes that
    /// array on. The prod field of ret_get_work_ab_data is not filled here.
    /// </summary>
    void ret_get_work_ab_callback(JSONNode ret_get_work_ab_data, RetUnserializeMessageHandler callback)
    {
        JsonHolder holder = new JsonHolder(ret_get_work_ab_data);
        var datas = (MessageReceive.ret_get_work_ab_data.included_prod[])holder.GetStruct("included_prod", typeof(MessageReceive.ret_get_work_ab_data.included_prod[]));

        if(callback != null)
        {
            callback(datas);
        }
    }

        public class ret_goods_list_struct
        {
            public class goods_list_struct
            {
                public string goods_id;
                public string goods_name;
                public string goods_thumb;
                public float shop_price;
                public float group_count;
            }

            public goods_list_struct[] goods_list;

            public string next_page;
            public int count;
            public int remain_count;
            public int remain_page;
        }

        /// <summary>
        /// Converts the whole result, requested with an empty key, into a ret_goods_list_struct.
        /// </summary>
        void ret_goods_list_callback(JSONNode ret_goods_list_data, RetUnserializeMessageHandler callback)
        {
            JsonHolder holder = new JsonHolder(ret_goods_list_data);

            ret_goods_list_struct data = (ret_goods_list_struct)holder.GetStruct(string.Empty, typeof(ret_goods_list_struct));

            if (callback != null)
            {
                callback(data);
            }
        }

        public class ret_space_to_theme_struct
        {
            public string id;
            public string name;

            public int click_count;
            public int collect_count;

            public string thumb;
        }

        /// <summary>
        /// Expects the result to be an array of ret_space_to_theme_struct.
        /// </summary>
        void ret_space_to_theme_callback(JSONNode ret_space_to_theme_data, RetUnserializeMessageHandler callback)
        {
            JsonHolder holder = new JsonHolder(ret_space_to_theme_data);

            ret_space_to_theme_struct[] data = (ret_space_to_theme_struct[])holder.GetStruct(string.Empty, typeof(ret_space_to_theme_struct[]));

            if (callback != null)
            {
                callback(data);
            }
        }

        void ret_theme_json_callback(JSONNode ret_theme_json_data, RetUnserializeMessageHandler callback)
        {
            // Logs the raw result at error level before converting it into
            // SaveOneKeyLayout.ThemeStruct.
            UnityEngine.Debug.LogErrorFormat("{0}", ret_theme_json_data.ToString());
            JsonHolder holder = new JsonHolder(ret_theme_json_data);
            SaveOneKeyLayout.ThemeStruct data = (SaveOneKeyLayout.ThemeStruct)holder.GetStruct(string.Empty, typeof(SaveOneKeyLayout.ThemeStruct));

            if (callback != null)
            {
                callback(data);
            }
        }

        /// <summary>
        /// An id, a name and one bool per flag, all read in a single GetStruct call.
        /// </summary>
        public class ret_3d_priv_struct
        {
            public int id;
            public string name;
            public bool return_back;
            public bool share;
            public bool save;
            public bool quick_go;
            public bool save_img;
            public bool help;
            public bool immersion;
            public bool exit;
            public bool img_list;
            public bool goods_list;
            public bool settlement;
            public bool operation;
            public bool move;
            public bool rotating;
            public bool comments;
            public bool delete;
            public bool detail;
            public bool one_key;
            public bool add_cart;
            public bool collect;
            public bool select;

        }

        void ret_3d_priv_callback(JSONNode ret_3d_priv_data, RetUnserializeMessageHandler callback)
        {
            JsonHolder holder = new JsonHolder(ret_3d_priv_data);

            ret_3d_priv_struct data = (ret_3d_priv_struct)holder.GetStruct(string.Empty, typeof(ret_3d_priv_struct));

            if (callback != null)
            {
                callback(data);
            }
        }

        public class ret_find_group_goods_list_struct
        {
            public string goods_id;
            public string goods_size;
        }

        void ret_find_group_goods_callback(JSONNode ret_goods_size_list_data, RetUnserializeMessageHandler callback)
        {
            JsonHolder holder = new JsonHolder(ret_goods_size_list_data);
            // Reads the "size" key as an array of goods_id and goods_size pairs.
            ret_find_group_goods_list_struct [] data = (ret_find_group_goods_list_struct[])holder.GetStruct("size", typeof(ret_find_group_goods_list_struct[]));
            if (callback != null)
            {
                callback(data);
            }
        }



        #endregion

    }
    #endregion
}
