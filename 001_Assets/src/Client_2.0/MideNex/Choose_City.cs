/*
 * Runs a drill-down address picker that walks from region to community, block, building and
 * finally house, using results from TbServerBridge. Choose_City_OnBtnClick builds the panel and
 * asks for the root regions. Each bridge callback stores its array in a static Data_ field, sets
 * state and calls Set_maxIndex to size the scrolling grid. Set_ChangeCityPanelNew_Value fills each
 * row from the array that matches state. OnClickChooseItem uses state and the picked item to
 * choose the next request, and adds the item's name to a queue. A house pick joins those names
 * into an address, closes the panel and raises OnGetRegionFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Oblavel;
using UnityEngine.UI;


namespace MideNex
{
    public class Choose_City : MonoBehaviour
    {

        /// <summary>
        /// Row transforms read from the grid's GridAndLoop_Choose_City component when the panel is
        /// built; Set_maxIndex walks them to switch off any selected Toggle.
        /// </summary>
        public List<Transform> M_Child = new List<Transform>();
        public GameObject G_Mask { get; set; }
        /// <summary>
        /// Set in Awake and returned by GetInstance, apart from the ChooseCityObj reference behind
        /// Singleton.
        /// </summary>
        private static Choose_City _instance; //获取实例      
        /// <summary>
        /// One entry per bridge callback made while Is_Back is false: the "Tb_GetXxx-&lt;id&gt;"
        /// string of the request on success, or "Null-0" on failure. Choose_City_Finish clears it.
        /// </summary>
        public Stack stack = new Stack();
        /// <summary>
        /// A FIFO Queue of the display names picked at each level, in click order; the house pick
        /// drains it into the address string.
        /// </summary>
        public Queue stackCityName = new Queue();
        /// <summary>
        /// Holds "&lt;request method&gt;-&lt;id&gt;" for the latest request, for example
        /// "Tb_GetRegion-1"; the success callback pushes it onto stack.
        /// </summary>
        public string str_parameter = string.Empty;
        public TbServerBridge _tsb;
 
        #region 数据定义区域
        /// <summary>
        /// Set only by ReportResult, and reset to null with _addressString each time a panel is
        /// built.
        /// </summary>
        private string _selectHouseId;
        private string _addressString;
        /// <summary>
        /// False from panel creation until ReportResult; passed as the first argument of
        /// OnGetRegionFinished.
        /// </summary>
        private bool _isFinished = false;
        /// <summary>
        /// True while a panel exists, so a second Choose_City_OnBtnClick returns null;
        /// Choose_City_Finish sets it back to false.
        /// </summary>
        private bool Is_Inst = false;
        /// <summary>
        /// Row index of the last community clicked; used to request buildings by community ID when
        /// a block has an empty ID.
        /// </summary>
        private int _communityIndex = 0;
        /// <summary>
        /// Row index of the last block clicked; used to reload the building list when a building
        /// has no children.
        /// </summary>
        private int _blockIndex = 0;
        #endregion
        #region 类定义
        /// <summary>
        /// Each nested class wraps a single node field of the matching level type.
        /// </summary>
        public class onGetRegion
        {
            public TbRegionNode regions; //定义地区结构
        }
        public class onGetCommunity
        {
            public TbCommunityNode communities; //定义楼盘结构
        }
        public class onGetBlocks
        {
            public TbBlockNode blocks; //定义楼区结构
        }
        public class onGetAptBuildingInBlock
        {
            public TbBuildingNode buildings; //定义楼栋结构
        }
        public class onGetHouseNumber
        {
            public TbHouseNode houses; //定义楼房结构
        }
        #endregion

        #region 获取实例

        private static Choose_City ChooseCityObj = null; //定义自身实例

        /// <summary>
        /// Arguments are the finished flag, the chosen house's P_EmptySceneID and the joined
        /// address string.
        /// </summary>
        public delegate void OnSucceed(bool isFinished, string EmptySceneID, string address); //声明一个成功返回的委托
        public delegate void OnLoser(); //声明一个失败返回的委托
        /// <summary>
        /// Static, so subscribers outlive any one instance; raised only inside Choose_City_Finish,
        /// with null checked first.
        /// </summary>
        public static event OnSucceed OnGetRegionFinished; //声明一个成功返回事件

        //获取实例
        public static Choose_City Singleton
        {
            // Lazily finds a Choose_City in the scene. If none exists, it makes a new GameObject
            // with the component and marks it DontDestroyOnLoad, so it survives scene loads.
            get
            {
                if (ChooseCityObj == null)
                {
                    ChooseCityObj = FindObjectOfType<Choose_City>();
                    if (ChooseCityObj == null)
                    {
                        GameObject go = new GameObject("BrameLor_ChooseCityObj");
                        ChooseCityObj = go.AddComponent<Choose_City>();
                        DontDestroyOnLoad(go);
                    }
                }

                return ChooseCityObj;
            }
        }

        /// <summary>
        /// Returns whichever instance ran Awake last; null until some Choose_City has woken.
        /// </summary>
        public static Choose_City GetInstance()
        {
            return _instance;
        }

        void Awake()
        {
            _instance = this;
        }
        #endregion

        #region 生命周期函数
        /// <summary>
        /// Subscribes before caching the bridge; _tsb must be set before Choose_City_OnBtnClick,
        /// which sends the first request through it.
        /// </summary>
        void Start()
        {
            RegisterEvent();
            _tsb = TbServerBridge.Singleton;
        }

        /// <summary>
        /// The bridge events and OnGetRegionFinished are static and keep a reference to this
        /// component; removing the handlers here stops calls into a destroyed object.
        /// </summary>
        void OnDestroy()
        {
            DestroyEvent();
        }

        #endregion

        #region 事件注册
        /// <summary>
        /// One handler per hierarchy level; each reports RequestState, an error type, a message and
        /// that level's node array.
        /// </summary>
        void RegisterEvent()
        {
            TbServerBridge._onGetRegion += TbServerBridge__onGetRegion; //注册获取地区事件
            TbServerBridge._onGetCommunity += TbServerBridge__onGetCommunity;//注册获取楼盘事件
            TbServerBridge._onGetBlocks += TbServerBridge__onGetBlocks; //注册获取楼区事件
            TbServerBridge._onGetAptBuildingInBlock += TbServerBridge__onGetAptBuildingInBlock; //注册获取楼栋事件
            TbServerBridge._onGetHouseNumber += TbServerBridge__onGetHouseNumber; //注册获取楼房事件

            OnGetRegionFinished += Choose_City_OnGetRegionFinished;//注册成功处理事件

        }


        /// <summary>
        /// Logs the finished flag and the address through Debug.LogError whenever a selection
        /// session ends.
        /// </summary>
        void Choose_City_OnGetRegionFinished(bool isFinished, string EmptySceneID, string address)
        {
            Debug.LogError(isFinished + "   " + address);
        }

        /// <summary>
        /// Must remove exactly the handlers RegisterEvent added; a handler left attached keeps
        /// firing after destruction.
        /// </summary>
        void DestroyEvent()
        {         
            TbServerBridge._onGetRegion -= TbServerBridge__onGetRegion; //销毁获取地区事件
            TbServerBridge._onGetCommunity -= TbServerBridge__onGetCommunity;//销毁获取楼盘事件
            TbServerBridge._onGetBlocks -= TbServerBridge__onGetBlocks; //销毁获取楼区事件
            TbServerBridge._onGetAptBuildingInBlock -= TbServerBridge__onGetAptBuildingInBlock; //销毁获取楼栋事件
            TbServerBridge._onGetHouseNumber -= TbServerBridge__onGetHouseNumber; //销毁获取楼房事件
            OnGetRegionFinished -= Choose_City_OnGetRegionFinished; //销毁成功处理事件
        }
        #endregion

        #region 回调监听
        /// <summary>
        /// Callback for the house list, the last level; on success its rows become selectable and a
        /// click finishes the pick.
        /// </summary>
        private void TbServerBridge__onGetHouseNumber(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbHouseNode[] houses)
        {
            // Only a zero RequestState together with a zero ErrType counts as success; any other
            // value takes the failure branch.
            if ((int)reqState == 0 && (int)err == 0)
            {
                G_Mask.SetActive(false);

                // When Is_Back is set, stack is left unchanged so reloading this level adds no
                // entry.
                if (!Is_Back)
                {
                    stack.Push(str_parameter);
                }
                // The array, state and Is_on flag must all be set before Set_maxIndex, which reads
                // all three to decide whether to resize the grid.
                Data_onGetHouseNumber = houses;
                state = State.HouseNumber;
                Is_onGetHouseNumber = true;
                Set_maxIndex();

            }
            else
            {
                Debug.LogError("楼房为空");
                if (!Is_Back)
                {
                    // Pushing "Null-0" on failure means each callback adds one stack entry,
                    // success or not.
                    stack.Push("Null-0");
                    print(stack.Peek());
                }
                // Showing the mask and setting state to none makes OnClickChooseItem ignore clicks
                // until a later request succeeds.
                G_Mask.SetActive(true);
                state = State.none;
            }
        }

        /// <summary>
        /// Callback for the building list; same success and failure handling as the other levels,
        /// with state set to AptBuildingInBlock.
        /// </summary>
        private void TbServerBridge__onGetAptBuildingInBlock(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbBuildingNode[] buildings)
        {
            if ((int)reqState == 0 && (int)err == 0)
            {
                G_Mask.SetActive(false);
                if (!Is_Back)
                {
                    stack.Push(str_parameter);
                }
                Data_onGetAptBuildingInBlock = buildings;
                state = State.AptBuildingInBlock;
                Is_onGetAptBuildingInBlock = true;
                Set_maxIndex();
            
            }
            else
            {
                Debug.LogError("楼栋为空");
                if (!Is_Back)
                {
                    stack.Push("Null-0");
                    print(stack.Peek());
                }
                G_Mask.SetActive(true);
                state = State.none;
            }
        }

        /// <summary>
        /// Callback for the block list; its rows drive the Blocks case of OnClickChooseItem.
        /// </summary>
        private void TbServerBridge__onGetBlocks(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbBlockNode[] blocks)
        {
            if ((int)reqState == 0 && (int)err == 0)
            {             
                G_Mask.SetActive(false);
                if (!Is_Back)
                {
                    stack.Push(str_parameter);
                }
                Data_onGetBlocks = blocks;
                state = State.Blocks;
                Is_onGetBlocks = true;
                Set_maxIndex();
          
            }
            else
            {              
                Debug.LogError("楼区为空");
                if (!Is_Back)
                {
                    stack.Push("Null-0");
                    print(stack.Peek());
                }
                G_Mask.SetActive(true);
                state = State.none;
            }
        }


        /// <summary>
        /// Callback for the community list; its rows use a string P_HasChildren code to choose the
        /// next level.
        /// </summary>
        private void TbServerBridge__onGetCommunity(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbCommunityNode[] communities)
        {
            if ((int)reqState == 0 && (int)err == 0)
            {
                G_Mask.SetActive(false);
                if (!Is_Back)
                {
                    stack.Push(str_parameter);
                }
                Data_onGetCommunity = communities;
                state = State.Community;
                Is_onGetCommunity = true;
                Set_maxIndex();
            }
            else
            {
                Debug.LogError("楼盘为空");
                if (!Is_Back)
                {
                    stack.Push("Null-0");
                    print(stack.Peek());
                }
                G_Mask.SetActive(true);
                state = State.none;
            }
        }


        /// <summary>
        /// Only records the result and marks it finished; the event is raised later by
        /// Choose_City_Finish.
        /// </summary>
        public void ReportResult(string selectedId, string addressStr)
        {
            _selectHouseId = selectedId;
            _addressString = addressStr;            
            _isFinished = true;
        }

        #endregion

        #region 请求数据回调

        /// <summary>
        /// 请求地区回调
        /// </summary>
        private void TbServerBridge__onGetRegion(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbRegionNode[] regions)
        {
            // Root and sub-region results both land here, so nested regions reuse the Region
            // state.
            if ((int)reqState == 0 && (int)err == 0)
            {        
                G_Mask.SetActive(false);
                if (!Is_Back)
                {
                    stack.Push(str_parameter);
                    print(stack.Peek());
                }
                Data_onGetRegion = regions;
                state = State.Region;
                Is_onGetRegion = true;
                Set_maxIndex();
            }
            else
            {
                Debug.LogError("地区为空");
                G_Mask.SetActive(true);
                if (!Is_Back)
                {
                    stack.Push("Null-0");
                    print(stack.Peek());
                }
                state = State.none;
            }
        }
        #endregion

        #region  点击一级菜单
        /// <summary>
        /// Name is the clicked row's index as text, parsed on every use; non-numeric text throws
        /// FormatException, and an index past the array throws IndexOutOfRangeException. A false
        /// Is_arg does nothing. A true one clears Is_Back, so the coming callback pushes onto
        /// stack.
        /// </summary>
        public void OnClickChooseItem(bool Is_arg, string Name)
        {
            if (Is_arg)
            {
                Is_Back = false;
                switch (state)
                {
                    case State.Region:
                        // A region with children loads its sub-regions; a region without children
                        // loads its communities. Both use P_RegionId.
                        if (Data_onGetRegion[int.Parse(Name)].P_HasChildren)
                        {
                            str_parameter = "Tb_GetRegion-" + Data_onGetRegion[int.Parse(Name)].P_RegionId;
                            _tsb.Tb_GetRegion(Data_onGetRegion[int.Parse(Name)].P_RegionId);
                            Debug.LogError("请求地区 传入地区ID");
                            stackCityName.Enqueue(Data_onGetRegion[int.Parse(Name)].P_RegionName);
                        }
                        else if (!Data_onGetRegion[int.Parse(Name)].P_HasChildren)
                        {
                            str_parameter = "Tb_GetCommunity-" + Data_onGetRegion[int.Parse(Name)].P_RegionId;
                            _tsb.Tb_GetCommunity(Data_onGetRegion[int.Parse(Name)].P_RegionId);
                            Debug.LogError("请求楼盘 传入地区ID");
                            // GetInstance() points at the same queue as stackCityName when this
                            // component is the one that last ran Awake.
                            GetInstance().stackCityName.Enqueue(Data_onGetRegion[int.Parse(Name)].P_RegionName);
                        }
                        break;

                    case State.Community:
                        // Stored before the switch, so it updates even when the code matches no
                        // case.
                        _communityIndex = int.Parse(Name);
                        // "1" and "0" both request blocks by community ID; "2" skips blocks and
                        // requests buildings with a null block ID and the community ID. Any other
                        // code sends no request and enqueues no name.
                        switch (Data_onGetCommunity[int.Parse(Name)].P_HasChildren)
                        {
                            case "1":
                                str_parameter = "Tb_GetBlocks-" + Data_onGetCommunity[int.Parse(Name)].P_CommunityId;
                                _tsb.Tb_GetBlocks(Data_onGetCommunity[int.Parse(Name)].P_CommunityId);
                                Debug.LogError("请求楼区 传入楼盘ID");
                                stackCityName.Enqueue(Data_onGetCommunity[int.Parse(Name)].P_CommunityName);
                                print(3);
                                break;
                            case "2":
                                str_parameter = "Tb_GetAptBuildingInBlock-" + Data_onGetCommunity[int.Parse(Name)].P_CommunityId;
                                _tsb.Tb_GetAptBuildingInBlock(null, (Data_onGetCommunity[int.Parse(Name)].P_CommunityId));
                                Debug.LogError("请求楼栋 传入楼盘ID");
                                stackCityName.Enqueue(Data_onGetCommunity[int.Parse(Name)].P_CommunityName);
                                break;
                            case "0":
                                str_parameter = "Tb_GetBlocks-" + Data_onGetCommunity[int.Parse(Name)].P_CommunityId;
                                _tsb.Tb_GetBlocks(Data_onGetCommunity[int.Parse(Name)].P_CommunityId);
                                Debug.LogError("请求楼区 传入楼盘ID 0");
                                stackCityName.Enqueue(Data_onGetCommunity[int.Parse(Name)].P_CommunityName);
                                break;
                            default:
                                break;
                        }
                        break;

                    case State.Blocks:
                        // Remembered so a later building without children can reload this block's
                        // building list.
                        _blockIndex = int.Parse(Name);
                        // Both HasChildren branches do the same thing. Only an empty P_BlockId
                        // matters: it switches to requesting buildings for the community at
                        // _communityIndex, while the block's own name is still enqueued.
                        if (Data_onGetBlocks[int.Parse(Name)].P_HasChildren)
                        {
                            if (Data_onGetBlocks[int.Parse(Name)].P_BlockId != string.Empty)
                            {
                                str_parameter = "Tb_GetAptBuildingInBlock-" + Data_onGetBlocks[int.Parse(Name)].P_BlockId;
                                _tsb.Tb_GetAptBuildingInBlock((Data_onGetBlocks[int.Parse(Name)].P_BlockId), null);
                                Debug.LogError("请求楼栋 传入楼区ID too");
                                stackCityName.Enqueue(Data_onGetBlocks[int.Parse(Name)].P_BlockName);
                            }
                            else
                            {
                                str_parameter = "Tb_GetAptBuildingInBlock-" + Data_onGetCommunity[_communityIndex].P_CommunityId;
                                _tsb.Tb_GetAptBuildingInBlock(null, (Data_onGetCommunity[_communityIndex].P_CommunityId));
                                Debug.LogError("请求楼栋 传入楼盘ID too");
                                stackCityName.Enqueue(Data_onGetBlocks[int.Parse(Name)].P_BlockName);
                            }
                        }
                        else if (!Data_onGetBlocks[int.Parse(Name)].P_HasChildren)
                        {
                            if (Data_onGetBlocks[int.Parse(Name)].P_BlockId != string.Empty)
                            {
                                str_parameter = "Tb_GetAptBuildingInBlock-" + Data_onGetBlocks[int.Parse(Name)].P_BlockId;
                                _tsb.Tb_GetAptBuildingInBlock((Data_onGetBlocks[int.Parse(Name)].P_BlockId), null);
                                Debug.LogError("请求楼栋 传入楼区ID too");
                                stackCityName.Enqueue(Data_onGetBlocks[int.Parse(Name)].P_BlockName);
                            }
                            else
                            {
                                str_parameter = "Tb_GetAptBuildingInBlock-" + Data_onGetCommunity[_communityIndex].P_CommunityId;
                                _tsb.Tb_GetAptBuildingInBlock(null, (Data_onGetCommunity[_communityIndex].P_CommunityId));
                                Debug.LogError("请求楼栋 传入楼盘ID too");
                                stackCityName.Enqueue(Data_onGetBlocks[int.Parse(Name)].P_BlockName);
                            }
                        }
                        break;

                    case State.AptBuildingInBlock:
                        // A building with children loads its houses. Otherwise the building list
                        // for the remembered block, or the community if the block ID is empty, is
                        // requested again, and that block or community name is enqueued once more.
                        if (Data_onGetAptBuildingInBlock[int.Parse(Name)].P_HasChildren)
                        {
                            str_parameter = "Tb_GetHouseNumber-" + Data_onGetAptBuildingInBlock[int.Parse(Name)].P_BuildingId;
                            _tsb.Tb_GetHouseNumber(Data_onGetAptBuildingInBlock[int.Parse(Name)].P_BuildingId);
                            Debug.LogError("请求楼房 传入楼栋ID");
                            stackCityName.Enqueue(Data_onGetAptBuildingInBlock[int.Parse(Name)].P_BuildingName);
                        }
                        else if (!Data_onGetAptBuildingInBlock[int.Parse(Name)].P_HasChildren)
                        {
                            if (Data_onGetBlocks[_blockIndex].P_BlockId != string.Empty)
                            {
                                str_parameter = "Tb_GetAptBuildingInBlock-" + Data_onGetBlocks[_blockIndex].P_BlockId;
                                _tsb.Tb_GetAptBuildingInBlock((Data_onGetBlocks[_blockIndex].P_BlockId), null);
                                Debug.LogError("请求楼栋 传入楼区ID toos");
                                stackCityName.Enqueue(Data_onGetBlocks[_blockIndex].P_BlockName);
                            }
                            else
                            {
                                str_parameter = "Tb_GetAptBuildingInBlock-" + Data_onGetCommunity[_communityIndex].P_CommunityId;
                                _tsb.Tb_GetAptBuildingInBlock(null, (Data_onGetCommunity[_communityIndex].P_CommunityId));
                                Debug.LogError("请求楼栋 传入楼盘ID toos");
                                stackCityName.Enqueue(Data_onGetCommunity[_communityIndex].P_CommunityName);
                            }
                        }
                        break;
                    case State.HouseNumber:
                        // The house name is enqueued last, then the queue is drained in order and
                        // joined with no separator. Example: "A", "B", "C", "D" queued gives
                        // "ABCD" and leaves the queue empty. The count is stored in i first
                        // because each Dequeue lowers Count.
                        stackCityName.Enqueue(Data_onGetHouseNumber[int.Parse(Name)].P_HouseName);
                        string str = string.Empty;
                        for (int i = stackCityName.Count, t = 0; t < i; t++)
                        {
                            str += stackCityName.Dequeue();
                        }  
                        // The house's P_EmptySceneID is reported as the selected ID.
                        ReportResult(Data_onGetHouseNumber[int.Parse(Name)].P_EmptySceneID, str);
                        Choose_City_Finish();
                        break;

                    case State.none:
                        break;

                    default:
                        break;
                }




            }
        }
        #endregion

        #region 创建对象

        #region 循环创建对象
        /// <summary>
        /// The panel built by Choose_City_OnBtnClick; Choose_City_Finish destroys it.
        /// </summary>
        public GameObject ChangeCityPanelNew;
        /// <summary>
        /// The "ScrollView/Grid" transform whose GridAndLoop_Choose_City, Toggle children and
        /// ToggleGroup Set_maxIndex drives.
        /// </summary>
        public Transform S_Grid;
        /// <summary>
        /// OnClickChooseItem sets it to false; while it is true, callbacks skip pushing onto stack.
        /// </summary>
        public bool Is_Back = false;
        public bool Is_Start = false;

        /// <summary>
        /// Static, so all instances share the current array; each successful callback replaces it.
        /// </summary>
        public static TbRegionNode[] Data_onGetRegion;
        /// <summary>
        /// Set by a successful callback and cleared by Set_maxIndex once the grid is sized, so a
        /// later call with no new data leaves the grid alone.
        /// </summary>
        public bool Is_onGetRegion = false;

        public static TbCommunityNode[] Data_onGetCommunity;
        public bool Is_onGetCommunity = false;

        public static TbBlockNode[] Data_onGetBlocks;
        public bool Is_onGetBlocks = false;

        public static TbBuildingNode[] Data_onGetAptBuildingInBlock;
        public bool Is_onGetAptBuildingInBlock = false;

        public static TbHouseNode[] Data_onGetHouseNumber;
        public bool Is_onGetHouseNumber = false;

        /// <summary>
        /// Picks the panel prefab: Right loads the _Heng variant and Portrait loads the plain one.
        /// </summary>
        public enum RightOrPortrait
        {
            Right = 0,
            Portrait = 1

        };
        #region 选项
        /// <summary>
        /// Decides which Data_ array rows display and what a click requests; none makes clicks and
        /// row filling do nothing.
        /// </summary>
        public enum State
        {
            Region = 0, //地区
            Community = 1, //楼盘
            Blocks = 2, //楼区
            AptBuildingInBlock = 3, //楼栋
            HouseNumber = 4, //楼房
            none = 5

        };
        public State state = State.none;

        #endregion
        #region 按钮事件
        public delegate void On_Btn_Click(GameObject Obj);

        #endregion
        #region 事件申明
        /// <summary>
        /// Builds and opens the picker under Parent, or returns null if a panel is already open.
        /// </summary>
        public GameObject Choose_City_OnBtnClick(Transform Parent, RightOrPortrait Scene_state)
        {
            if (Is_Inst)
            {
                return null;
            }
            else
            {
                // State stays none until the region callback arrives, so early clicks are ignored.
                state = State.none;
                GameObject Temp_ChangeCityPanelNew = null;
                switch (Scene_state)
                {
                    case RightOrPortrait.Right:
                        Temp_ChangeCityPanelNew = ResourcesManager.instance.GetUiObjByUiType(ResourcesUiType.ChangeCityPanelNew_Heng);
                        break;
                    case RightOrPortrait.Portrait:
                        Temp_ChangeCityPanelNew = ResourcesManager.instance.GetUiObjByUiType(ResourcesUiType.ChangeCityPanelNew);
                        break;
                    default:
                        break;
                }
                // Created at the origin, then reparented with local scale and position reset, so
                // the panel sits at Parent's origin at unit scale.
                GameObject CityPanelNew = Instantiate(Temp_ChangeCityPanelNew, Vector3.zero, Quaternion.identity) as GameObject;
                if (CityPanelNew == null) return null;
                CityPanelNew.transform.parent = Parent;
                CityPanelNew.transform.localScale = Vector3.one;
                CityPanelNew.transform.localPosition = Vector3.zero;
                ChangeCityPanelNew = CityPanelNew;
                M_Child = ChangeCityPanelNew.transform.FindChild("ScrollView/Grid").GetComponent<GridAndLoop_Choose_City>().mChild;
                S_Grid = ChangeCityPanelNew.transform.FindChild("ScrollView/Grid");
                //变量初始化
                G_Mask = ChangeCityPanelNew.transform.FindChild("Mask").gameObject;
                G_Mask.SetActive(false);

                // Loads the root level with region ID "1"; str_parameter is set to the matching
                // string for the success callback to push.
                _tsb.Tb_GetRegion("1");
                str_parameter = "Tb_GetRegion-1";
                // Clears names left from an earlier, unfinished session so they don't prefix the
                // new address.
                GetInstance().stackCityName.Clear();

                Is_Inst = true;
                // Because Is_Inst was just set to true, this makes _isFinished false.
                _isFinished = !Is_Inst;
                _selectHouseId = _addressString = null; //初始化实例出来时，清除数据      
                return CityPanelNew;
            }

        }

        /// <summary>
        /// 销毁对象
        /// </summary>
        public void Choose_City_Finish()
        {
            // Does nothing when no panel is open. Otherwise it destroys the panel, clears stack
            // and raises the event. If no house was reported, it passes false and null values.
            if (Is_Inst)
            {
                Destroy(GetInstance().ChangeCityPanelNew.gameObject);
                GetInstance().stack.Clear();
                Is_Inst = false;
                if (OnGetRegionFinished != null)
                    OnGetRegionFinished(_isFinished, _selectHouseId, _addressString);
            }
        }
        #endregion
        private void OnQuit()
        {

        }
        #endregion

        #endregion
        #region 设置对象

        void Update()
        {

        }
        /// <summary>
        /// 设置滚动最大索引
        /// </summary>
        public void Set_maxIndex()
        {
            switch (state)
            {
                case State.Region:
                    // An empty array or an already-used flag leaves the grid's maxIndex and
                    // enabled state unchanged, and an empty result keeps its flag set.
                    if (Data_onGetRegion.Length != 0 && Is_onGetRegion)
                    {
                        S_Grid.gameObject.SetActive(true);
                        // maxIndex is the item count; for example, 12 regions give rows indexed 0
                        // to 11 for Set_ChangeCityPanelNew_Value.
                        S_Grid.GetComponent<GridAndLoop_Choose_City>().maxIndex = Data_onGetRegion.Length;
                        S_Grid.GetComponent<GridAndLoop_Choose_City>().enabled = true;
                        Is_onGetRegion = false;

                    }
                    break;
                case State.Community:
                    if (Data_onGetCommunity.Length != 0 && Is_onGetCommunity)
                    {
                        S_Grid.gameObject.SetActive(true);
                        S_Grid.GetComponent<GridAndLoop_Choose_City>().maxIndex = Data_onGetCommunity.Length;
                        S_Grid.GetComponent<GridAndLoop_Choose_City>().enabled = true;
                        Is_onGetCommunity = false;

                    }
                    break;
                case State.Blocks:
                    if (Data_onGetBlocks.Length != 0 && Is_onGetBlocks)
                    {
                        S_Grid.gameObject.SetActive(true);
                        S_Grid.GetComponent<GridAndLoop_Choose_City>().maxIndex = Data_onGetBlocks.Length;
                        S_Grid.GetComponent<GridAndLoop_Choose_City>().enabled = true;
                        Is_onGetBlocks = false;

                    }
                    break;
                case State.AptBuildingInBlock:
                    if (Data_onGetAptBuildingInBlock.Length != 0 && Is_onGetAptBuildingInBlock)
                    {
                        S_Grid.gameObject.SetActive(true);
                        S_Grid.GetComponent<GridAndLoop_Choose_City>().maxIndex = Data_onGetAptBuildingInBlock.Length;
                        S_Grid.GetComponent<GridAndLoop_Choose_City>().enabled = true;
                        Is_onGetAptBuildingInBlock = false;

                    }
                    break;
                case State.HouseNumber:
                    if (Data_onGetHouseNumber.Length != 0 && Is_onGetHouseNumber)
                    {
                        S_Grid.gameObject.SetActive(true);
                        S_Grid.GetComponent<GridAndLoop_Choose_City>().maxIndex = Data_onGetHouseNumber.Length;
                        S_Grid.GetComponent<GridAndLoop_Choose_City>().enabled = true;
                        Is_onGetHouseNumber = false;

                    }
                    break;
                case State.none:
                    break;
                default:
                    break;
            }

            for (int i = 0; i < M_Child.Count; i++)
            {
                if (M_Child[i].GetComponent<Toggle>().isOn)
                {
                    // With allowSwitchOff false, a ToggleGroup turns its only active Toggle back
                    // on, so switch-off is allowed just long enough to clear it.
                    S_Grid.GetComponent<ToggleGroup>().allowSwitchOff = true;
                    M_Child[i].GetComponent<Toggle>().isOn = false;
                    S_Grid.GetComponent<ToggleGroup>().allowSwitchOff = false;
                }

            }



        }

        /// <summary>
        /// 设置城市列表的值
        /// </summary>
        /// <param name="mChild">当前列表项</param>
        /// <param name="Index">索引</param>
        /// <param name="realIndex">实际索引</param>
        public void Set_ChangeCityPanelNew_Value(Transform mChild, int Index, int realIndex)
        {
            // Fills one recycled row. realIndex picks the item from the array that matches state,
            // and its name goes into the row's "AddressTe" Text; state none leaves the text
            // unchanged.
            switch (state)
            {
                case State.Region:
                    mChild.FindChild("AddressTe").GetComponent<Text>().text = Data_onGetRegion[realIndex].P_RegionName;
                    break;
                case State.Community:
                    mChild.FindChild("AddressTe").GetComponent<Text>().text = Data_onGetCommunity[realIndex].P_CommunityName;
                    break;
                case State.Blocks:
                    mChild.FindChild("AddressTe").GetComponent<Text>().text = Data_onGetBlocks[realIndex].P_BlockName;
                    break;
                case State.AptBuildingInBlock:
                    mChild.FindChild("AddressTe").GetComponent<Text>().text = Data_onGetAptBuildingInBlock[realIndex].P_BuildingName;
                    break;
                case State.HouseNumber:
                    mChild.FindChild("AddressTe").GetComponent<Text>().text = Data_onGetHouseNumber[realIndex].P_HouseName;
                    break;
                case State.none:
                    break;
                default:
                    break;
            }
        }
        #endregion


    }
}
