/*
 * Shows one product row in a room's furniture detail list: name, category, brand, price, and a
 * thumbnail fetched from a URL. The controller calls SetData when the row becomes visible, which
 * fills the texts and starts the picture download. It calls ClearImage when the row is hidden,
 * which refills the texts but drops the picture. Clicks are forwarded to delegates that the
 * controller assigns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scene3D_JieSuan.JieSuan_1
{

    // 这个cell是复杂的
    public class CellView : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
    {
        private Data _data;
        public Text ProductName;
        public Text ProductClassify;
        public Text ProductBrand;
        public Text ProductPrice;
        public Image ProductPicture;

        public CellButtonTextClickedDelegate cellButtonTextClicked;
        public CellButtonIntegerClickedDelegate cellButtonFixedIntegerClicked;
        public CellButtonIntegerClickedDelegate cellButtonDataIntegerClicked;

        public void SetData(Data data)
        {
            _data = data;
            ProductName.text = _data.ProductName;
            ProductClassify.text = _data.ProductClassify;
            ProductBrand.text = _data.ProductBrand;
            ProductPrice.text = _data.ProductPrice;
            // Clearing the sprite first keeps a recycled row from showing the previous product's
            // picture while the new one downloads.
            ProductPicture.sprite = null;
            // The coroutine runs on the Image component, so it stops if that component's
            // GameObject is deactivated.
            ProductPicture.StartCoroutine(LoadingPicture(_data.ProductPictureURL, ProductPicture));
        }

        public void ClearImage(Data data)
        {
            _data = data;
            ProductName.text = _data.ProductName;
            ProductClassify.text = _data.ProductClassify;
            ProductBrand.text = _data.ProductBrand;
            ProductPrice.text = _data.ProductPrice;
            ProductPicture.sprite = null;
        }

        IEnumerator LoadingPicture(string url, Image picture)
        {
            // An empty URL logs one error. A null URL passes this test and is caught by the
            // IsNullOrEmpty check below, which logs a different error.
            if (url != string.Empty)
            {

                if (!string.IsNullOrEmpty(url))
                {
                    WWW w = new WWW(url);

                    yield return w;

                    if (w.error == null)
                    {

                        // Uses the whole texture, with the pivot at its bottom-left corner.
                        picture.sprite = Sprite.Create(w.texture, new Rect(0, 0, w.texture.width, w.texture.height), new Vector2(0, 0));
                    }
                    else
                    {
                        Debug.LogError(" 图片出错");
                        yield break;
                    }
                }
                else
                {
                    Debug.LogError(" 图片URL不是有效路径");
                    yield break;
                }
            }
            else
            {
                Debug.LogError("图片URL为空");
                yield break;
            }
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
                // hour is the product's position in the room's item list.
                cellButtonDataIntegerClicked(_data.hour);
            }

        }
    }
}
