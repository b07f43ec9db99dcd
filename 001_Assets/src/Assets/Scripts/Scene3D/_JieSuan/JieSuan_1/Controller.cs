/*
 * Fills the per-room product list that the room summary's detail button opens. LoadData copies a
 * room's items from Scene3D.Me.WorkRoom into Data records and reloads the scroller. GetCellView
 * does not fill cells. Instead, the scroller's visibility callback gives each cell its record when
 * it appears, which starts the thumbnail download, and clears the picture when it disappears.
 * Start registers the delegate and the callback, and publishes this instance through the static
 * Instance field.
 */
using Oblavel;
using UnityEngine;
using UnityEngine.UI;
using FENLETIA;

namespace Scene3D_JieSuan.JieSuan_1
{
    // every controller for a scroll view needs to implement IEnhancedScrollerDelegate
    public class Controller : MonoBehaviour, EnhancedUI.EnhancedScroller.IEnhancedScrollerDelegate
    {

        private EnhancedUI.SmallList<Data> _data;

        public EnhancedUI.EnhancedScroller.EnhancedScroller scroller;

        public EnhancedUI.EnhancedScroller.EnhancedScrollerCellView cellViewPrefab;

        public float cellSize;

        /// <summary>
        /// Set in Start, so it stays null until this object's Start has run, and any later
        /// Controller's Start replaces it.
        /// </summary>
        public static Controller Instance;

        public string BiaoQian = "1";
        private void Start()
        {
            scroller.Delegate = this;
            // 当cell view对象隐藏/显示时
            scroller.cellViewVisibilityChanged = CellViewVisibilityChanged;
            Instance = this;
        }

        // 加载数据
        public void LoadData(int lenght,int index)
        {
            // set up the data
            _data = new EnhancedUI.SmallList<Data>();
            // lenght is the goods count the caller passes; it must not exceed the item count of
            // WorkRoom[index], or the indexer throws.
            for (int i = 0; i < lenght; i++)
            {
                Data s = new Data();
                s.hour = i;
                s.ProductName =Scene3D.Me.WorkRoom[index][i].P_ABData.P_Object_Name;
                s.ProductBrand = Scene3D.Me.WorkRoom[index][i].P_ABData.P_Object_SuppliersName;
                s.ProductClassify = Scene3D.Me.WorkRoom[index][i].P_ABData.P_Object_CatName;
                s.ProductPictureURL = Scene3D.Me.WorkRoom[index][i].P_ABData.P_Object_Thumb;
                // The price is kept as the raw shop-price string, neither parsed nor formatted.
                s.ProductPrice = Scene3D.Me.WorkRoom[index][i].P_ABData.P_Object_ShopPrice;
                _data.Add(s);
            }

            // Moves the view back to the first item, so a newly opened room starts at the top.
            scroller.JumpToDataIndex(0, EnhancedUI.EnhancedScroller.EnhancedScroller.CellViewPositionEnum.Before, true);
            scroller.ReloadData();           
        }

        //三个EnhancedScrollerDelegate所需的方法：
        //      一个排出了要显示多少个cell的View
        //		一个判断显示cell的大小
        //		一个根据索引定义具体的参数
        public int GetNumberOfCells(EnhancedUI.EnhancedScroller.EnhancedScroller scroller)
        {
            // _data stays null until LoadData runs, so this count requires LoadData to have been
            // called first.
            return _data.Count;
        }

        public float GetCellViewSize(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int dataIndex)
        {
            return cellSize;
        }



        public EnhancedUI.EnhancedScroller.EnhancedScrollerCellView GetCellView(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The cell's content is left to CellViewVisibilityChanged, which runs once the
            // scroller marks the cell active.
            CellView cellView = scroller.GetCellView(cellViewPrefab) as CellView;
            cellView.transform.localPosition = Vector3.zero;
            cellView.cellButtonTextClicked = CellButtonTextClicked;
            cellView.cellButtonFixedIntegerClicked = CellButtonFixedIntegerClicked;
            cellView.cellButtonDataIntegerClicked = CellButtonDataIntegerClicked;

            return cellView;
        }
        /// <summary>
        /// 当各个cell是否被显示的时候会被调用
        /// </summary>
        /// <param name="cellView"></param>
        private void CellViewVisibilityChanged(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView cellView)
        {
            CellView cel = cellView as CellView;
            // dataIndex refers to the cell's record in both branches, so a hidden cell keeps its
            // texts and loses only its picture.
            if (cellView.active)
            {
                cel.SetData(_data[cellView.dataIndex]);
            }
            else
            {
                cel.ClearImage(_data[cellView.dataIndex]);
            }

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

        // holds the int value for this data
        public int hour;
        public string ProductName;
        public string ProductClassify;
        public string ProductBrand;
        public string ProductPrice;
        public string ProductPictureURL;
    }
}
