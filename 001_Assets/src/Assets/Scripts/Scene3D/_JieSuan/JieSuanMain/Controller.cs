/*
 * Builds the room summary list for the checkout scroller and serves as its EnhancedScroller
 * delegate. LoadData turns each room index into a Data record: a name from the room's channel tag,
 * a picture loaded from Resources, a summed price and a goods count. It then reloads the scroller.
 * GetCellView recycles a cell, points its click callbacks at debug logs, and passes it the record
 * together with the shared furniture panel. Every cell gets the same size, cellSize.
 */
using Scene3D_JieSuan.JieSuan_1;
using UnityEngine;
using UnityEngine.UI;
using FENLETIA;
using UI3D;

namespace Scene3D_JieSuan.JieSuanMain
{
    // every controller for a scroll view needs to implement IEnhancedScrollerDelegate
    public class Controller : MonoBehaviour, EnhancedUI.EnhancedScroller.IEnhancedScrollerDelegate
    {

        private EnhancedUI.SmallList<Data> _data = new EnhancedUI.SmallList<Data>(); //数据

        public EnhancedUI.EnhancedScroller.EnhancedScroller scroller;
        public Scrollbar scrollerBar;

        public EnhancedUI.EnhancedScroller.EnhancedScrollerCellView cellViewPrefab;
        public GameObject FurnitureListing;

        public float cellSize;

        public string BiaoQian = "0";

        private void Start()
        {
            // Registering as the delegate in Start lets the scroller ask this object for counts,
            // sizes and cells.
            scroller.Delegate = this;
        }

        // 加载数据
        public void LoadData(int length)
        {
            // set up the data
            _data = new EnhancedUI.SmallList<Data>();
            // Room i must have entries in HavObjSpaceId, WorkRoom and RoomGoodsNum, since all
            // three are indexed by it.
            for (int i = 0; i < length; i++)
            {
                float price = 0;
                Data s = new Data();
                s.hour = i;
                BaseTag.channelTag ChannelTag = (BaseTag.channelTag)Scene3D.Me.HavObjSpaceId[i];
                string spriteTex = ChannelTag.ToString();             
                // TrimEnd removes any trailing run of the digits 2, 3 and 4, so a name ending in
                // 23 loses both digits and numbered rooms share one texture. Names containing 次卧
                // are collapsed further to that single texture.
                spriteTex = spriteTex.TrimEnd('2', '3','4');
                if (spriteTex.Contains("次卧")) { spriteTex = "次卧"; }
                // Resources.Load returns null when no asset matches, which leaves the row with no
                // sprite.
                Sprite spritePic = Resources.Load("Texture/" + spriteTex, typeof(Sprite)) as Sprite;
                s.HouseName = ChannelTag.ToString();
                s.PicSprite = spritePic;

                for (int m = 0; m < Scene3D.Me.WorkRoom[i].Count; m++)
                {
                    price += float.Parse(Scene3D.Me.WorkRoom[i][m].P_ABData.P_Object_ShopPrice);
                }
                s.TotalPrice = string.Format("￥{0}",price.ToString("0.00"));
                s.TotalQuantity = Scene3D.Me.RoomGoodsNum[i].ToString();
                _data.Add(s);
            }

            scroller.ReloadData();
            // Sets the scrollbar to its maximum value after the reload.
            scrollerBar.value = 1f;
        }

        public void LoadNewData()
        {
        }

        //三个EnhancedScrollerDelegate所需的方法：
        //      一个排出了要显示多少个cell的View
        //		一个判断显示cell的大小
        //		一个根据索引定义具体的参数

        public int GetNumberOfCells(EnhancedUI.EnhancedScroller.EnhancedScroller scroller)
        {
            // The count comes from the last LoadData call; before any call the list is empty, so
            // the scroller shows nothing.
            return _data.Count;
        }

        public float GetCellViewSize(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int dataIndex)
        {
            return cellSize;
        }



        public EnhancedUI.EnhancedScroller.EnhancedScrollerCellView GetCellView(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // Recycled cells keep their earlier state, so the position is reset and the callbacks
            // are reassigned every time.
            CellView cellView = scroller.GetCellView(cellViewPrefab) as CellView;
            cellView.transform.localPosition = Vector3.zero;
            cellView.cellButtonTextClicked = CellButtonTextClicked;
            cellView.cellButtonFixedIntegerClicked = CellButtonFixedIntegerClicked;
            cellView.cellButtonDataIntegerClicked = CellButtonDataIntegerClicked;

            cellView.SetData(_data[dataIndex], FurnitureListing);
            return cellView;
        }




        private void CellButtonTextClicked(string value)
        {
            Debug.Log("Cell Text Button Clicked! Value = " + value);
        }

        private void CellButtonFixedIntegerClicked(int value)
        {
            Debug.Log("Cell Fixed Integer Button Clicked! Value = " + value);
        }

        private void CellButtonDataIntegerClicked(int value)
        {
            Debug.Log("Cell Data Integer Button Clicked! Value = " + value);
        }
    }

    public class Data
    {
        /// <summary>
        /// Room index, which the cell uses to look up the room's id, furniture and goods count.
        /// </summary>
        public int hour;
        public string TotalQuantity;
        public string TotalPrice;
        public string HouseName;
        public Sprite PicSprite;
    }
}
