/*
 * Shows one room's summary row in the checkout list and opens that room's furniture detail panel.
 * SetData copies a Data record's texts and sprite into the row and wires the detail button.
 * Clicking the button sums the room's shop prices, fills the shared panel, and loads the panel's
 * product scroller with that room's goods. The three click delegates are assigned by the owning
 * controller and only forwarded here.
 */
using Scene3D_JieSuan.JieSuan_1;
using UnityEngine;
using UnityEngine.UI;

namespace Scene3D_JieSuan.JieSuanMain
{
    // 这个cell是复杂的
    public class CellView : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
    {
        private Data _data;
        public Text TotalQuantity;
        public Text TotalPrice;
        public Text HouseName;
        public Image Pic;
        public Button DetailBtn;
        GameObject FurnitureListing = null;

        public CellButtonTextClickedDelegate cellButtonTextClicked;
        public CellButtonIntegerClickedDelegate cellButtonFixedIntegerClicked;
        public CellButtonIntegerClickedDelegate cellButtonDataIntegerClicked;

        public void SetData(Data data, GameObject furniture_Listing)
        {
            _data = data;
            TotalQuantity.text = _data.TotalQuantity;
            TotalPrice.text = _data.TotalPrice;
            HouseName.text = _data.HouseName;
            Pic.sprite = _data.PicSprite;
            this.transform.name = Scene3D.Me.HavObjSpaceId[_data.hour].ToString();
            // The panel is kept from the first call; the argument on later calls is ignored once
            // it is set.
            if (FurnitureListing == null) { FurnitureListing = furniture_Listing; }
            // The lambda reads the _data field at click time, so it uses the record set most
            // recently, not the one present when this listener was added.
            DetailBtn.onClick.AddListener(() => DetailButtonClick(_data.hour,_data.HouseName));
        }
        /// <summary>
        /// 详情按钮
        /// </summary>
        void DetailButtonClick(int index,string name) 
        {
            FurnitureListing.SetActive(true);
            float price = 0;
            for (int i = 0; i < Scene3D.Me.WorkRoom[index].Count; i++)
            {
                // Each price string goes through float.Parse, which throws on text it cannot read;
                // prices 12.5 and 7.5 sum to 20 and show as ￥20.00.
                price += float.Parse(Scene3D.Me.WorkRoom[index][i].P_ABData.P_Object_ShopPrice);
            }

            FurnitureListing.transform.FindChild("jiesuan/总价").GetComponent<Text>().text = string.Format("￥{0}",price.ToString("0.00"));
            // Hands the room's goods count and room index to the product list, which reads that
            // many items from the room's WorkRoom entry.
            FurnitureListing.transform.FindChild("Scroller").GetComponent<Scene3D_JieSuan.JieSuan_1.Controller>().LoadData(Scene3D.Me.RoomGoodsNum[index],index);
            FurnitureListing.transform.FindChild("Top/Title").GetComponent<Text>().text = string.Format("{0}详情",name);
        }

        public void CellButtonText_OnClick(string value)
        {
            if (cellButtonTextClicked != null)
            {
                cellButtonTextClicked(value);
            }
        }

        public void CellButtonFixedInteger_OnClick(int value)
        {
            if (cellButtonFixedIntegerClicked != null)
            {
                cellButtonFixedIntegerClicked(value);
            }
        }

        public void CellButtonDataInteger_OnClick()
        {
            if (cellButtonDataIntegerClicked != null)
            {
                cellButtonDataIntegerClicked(_data.hour);
            }

        }
    }
}
