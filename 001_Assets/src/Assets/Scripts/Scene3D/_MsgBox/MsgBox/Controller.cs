/*
 * Drives the message box's comment list through EnhancedScroller. Start loads every comment from
 * EditorTool.Me.CommentList into Data records, and AddDataNew posts the typed comment to the
 * server and puts it at the top of the list. Each cell measures its text in SetData and writes the
 * height into its record. GetCellViewSize returns that stored value, so every size starts at 0 and
 * is correct only after the cell has been built. For that reason each load reloads once with the
 * scroller stretched tall, and LateUpdate reloads again a frame later.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel;
using EnhancedUI.EnhancedScroller;
using FENLETIA;
using UI3D;

namespace Scene3D_MsgBox.MsgBox
{
    // every controller for a scroll view needs to implement IEnhancedScrollerDelegate
    public class Controller : MonoBehaviour, EnhancedUI.EnhancedScroller.IEnhancedScrollerDelegate
    {

        private EnhancedUI.SmallList<Data> _data = new EnhancedUI.SmallList<Data>();

        public EnhancedUI.EnhancedScroller.EnhancedScroller scroller;

        public EnhancedUI.EnhancedScroller.EnhancedScrollerCellView cellViewPrefab;

        /// <summary>
        /// -1 means no delayed reload is pending; 1 schedules one for the second LateUpdate after
        /// it is set.
        /// </summary>
        private int _reloadScrollerFrameCountLeft = -1;
        private void Start()
        {
            scroller.Delegate = this;
            LoadData(EditorTool.Me.CommentList.Count);
        }

        // 加载数据
        public void LoadData(int length)
        {
            // set up the data
            _data = new EnhancedUI.SmallList<Data>();
            for (int i = 0; i < length; i++)
            {
                Data s = new Data();
                s.hour = i;
                // Stays 0 until the cell's SetData measures the text.
                s.cellSize = 0;
                s.UserComment = EditorTool.Me.CommentList[i].CommentContent;
                s.UserCommentTime = EditorTool.Me.CommentList[i].CommentAddTime;
                s.UserHeadUrl = EditorTool.Me.CommentList[i].CommentUserThumb;
                s.UserName = EditorTool.Me.CommentList[i].CommentUserName;
                s.imageDimensions = new Vector2(200, 200);
                _data.Add(s);
            }

            RectTransform LazySusRect = scroller.GetComponent<RectTransform>();
            Vector2 v = LazySusRect.sizeDelta;
            // While the scroller is stretched, the list falls inside its view, so cells are built
            // and measured across the list rather than only the visible part; the real size is
            // restored right after.
            LazySusRect.sizeDelta = new Vector2(v.x, float.MaxValue);

            scroller.ReloadData();
            LazySusRect.sizeDelta = v;
            _reloadScrollerFrameCountLeft = 1;
        }
        /// <summary>
        /// 分段加载数据
        /// </summary>
        public void AddNextData(int length)
        {
            for (int i = 0; i < length; i++)
            {
                Data s = new Data();
                s.cellSize = 0;
                // hour continues from the current count, so appended records are numbered after
                // the existing ones.
                s.hour = _data.Count;
                s.UserComment = EditorTool.Me.CommentList[i].CommentContent;
                s.UserCommentTime = EditorTool.Me.CommentList[i].CommentAddTime;
                s.UserHeadUrl = EditorTool.Me.CommentList[i].CommentUserThumb;
                s.UserName = EditorTool.Me.CommentList[i].CommentUserName;
                s.imageDimensions = new Vector2(200, 200);
                _data.Add(s);
            }
        }

        /// <summary>
        /// 添加新数据
        /// </summary>
        public void AddDataNew()
        {
            string InpusString = CoreUtility.findGameObjectComponentX<InputField>(Scene3D.Me.gameObject, "MsgBox/DownInputField/InputField").text;
            // An empty input does nothing: no record is added, no server call is made, and no
            // reload runs.
            if (InpusString != string.Empty)
            {
                if (_data.Count == 0)
                {
                    _data = new EnhancedUI.SmallList<Data>();
                    Data s = new Data();
                    s.cellSize = 0;
                    s.UserComment = InpusString;
                    s.UserCommentTime = System.DateTime.Now.ToString("yyyy-MM-dd");
                    // A visitor who is not logged in gets an empty avatar URL, which the cell's
                    // loader skips so the default avatar stays, and a fixed guest name.
                    if (!TbServerBridge.Singleton.P_IsUserLogIn) { s.UserHeadUrl = string.Empty; s.UserName = "游客"; }
                    else { s.UserHeadUrl = EditorTool.Me.MyInfo.ThumbUrl; s.UserName = EditorTool.Me.MyInfo.Name; }
                    s.imageDimensions = new Vector2(200, 200);
                    _data.Add(s);

                    // The comment is sent for the goods in EditorTool.Me.ClickGoodsId, the same
                    // way in both branches.
                    TbServerBridge.Singleton.Tb_AddGoodsComment(EditorTool.Me.ClickGoodsId, s.UserComment);
                }
                else
                {
                    Data s = new Data();
                    s.cellSize = 0;
                    s.UserComment = InpusString;
                    s.UserCommentTime = System.DateTime.Now.ToString("yyyy-MM-dd");
                    if (!TbServerBridge.Singleton.P_IsUserLogIn) { s.UserHeadUrl = string.Empty; s.UserName = "游客"; }
                    else { s.UserHeadUrl = EditorTool.Me.MyInfo.ThumbUrl; s.UserName = EditorTool.Me.MyInfo.Name; }
                    s.imageDimensions = new Vector2(200, 200);
                    // When comments already exist, the new one is inserted at index 0 and the view
                    // jumps there, so the newest comment appears first.
                    _data.AddStart(s);
                    scroller.JumpToDataIndex(0, 1, 1, true, EnhancedScroller.TweenType.immediate);

                    TbServerBridge.Singleton.Tb_AddGoodsComment(EditorTool.Me.ClickGoodsId, s.UserComment);
                }
                (CoreUtility.findGameObjectComponentX<InputField>(Scene3D.Me.gameObject, "MsgBox/DownInputField/InputField")).text = string.Empty;
                RectTransform LazySusRect = scroller.GetComponent<RectTransform>();
                Vector2 v = LazySusRect.sizeDelta;
                LazySusRect.sizeDelta = new Vector2(v.x, float.MaxValue);
                scroller.ReloadData();

                LazySusRect.sizeDelta = v;
                _reloadScrollerFrameCountLeft = 1;
            }
        }
        //三个EnhancedScrollerDelegate所需的方法：
        //      一个排出了要显示多少个cell的View
        //		一个判断显示cell的大小
        //		一个根据索引定义具体的参数

        void LateUpdate()
        {
            if (_reloadScrollerFrameCountLeft != -1)
            {
                if (_reloadScrollerFrameCountLeft < 1)
                {
                    // The first reload rebuilds the cells, and their SetData calls store new
                    // heights; the second reload then lays the list out with those heights.
                    scroller.ReloadData();
                    scroller.ReloadData();
                }

                // Starting from 1, the counter reaches 0 on the first LateUpdate, triggers the
                // reload on the second, and then rests at -1.
                _reloadScrollerFrameCountLeft--;
            }
        }


        public int GetNumberOfCells(EnhancedUI.EnhancedScroller.EnhancedScroller scroller)
        {
            return _data.Count;
        }

        public float GetCellViewSize(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int dataIndex)
        {
            // Returns the height stored by the cell's last SetData, or 0 if none has run.
            return _data[dataIndex].cellSize;
        }



        public EnhancedUI.EnhancedScroller.EnhancedScrollerCellView GetCellView(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            CellView cellView = scroller.GetCellView(cellViewPrefab) as CellView;
            cellView.transform.localPosition = Vector3.zero;
            cellView.SetData(_data[dataIndex]);
            Debug.LogError(dataIndex);

            return cellView;
        }

        private void CellViewVisibilityChanged(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView cellView)
        {

            CellView cel = cellView as CellView;

        }
    }

    // the class that defines a hold a scroll view's size value
    public class Data
    {
        public string UserComment;
        public string UserName;
        public string UserCommentTime;
        public string UserHeadUrl;
        public Vector2 imageDimensions;
        public float cellSize;
        public int hour;
    }
}
