/*
 * Shows one comment row with its text, author, time and avatar, and measures its own height.
 * SetData fills the texts, starts the avatar download, and writes the measured height into the
 * Data record. The controller returns that height as the cell's size. ClearImage stops the
 * download and restores the default avatar.
 */
using System.Collections;
using FENLETIA;
using UnityEngine;
using UnityEngine.UI;

namespace Scene3D_MsgBox.MsgBox
{
    // 这个cell是复杂的
    public class CellView : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
    {
        public Text UserComment;
        public Text UserName;
        public Text UserCommentTime;
        public Image UserHead;
        public Sprite defaultSprite;
        Coroutine coroutine;
        public RectTransform textRectTransform;
        public RectOffset textBuffer;

        public void SetData(Data data)
        {
            this.transform.name = data.hour.ToString();
            UserComment.text = data.UserComment;
            UserName.text = data.UserName;
            UserCommentTime.text = data.UserCommentTime;

            UserHead.sprite = defaultSprite;
            coroutine = StartCoroutine(LoadRemoteImage(data));

            float newCellSize = textRectTransform.sizeDelta.y;
            if (newCellSize > 0)
            {
                // A text height of 60 with top and bottom buffers of 10 gives 80; a height of 0 is
                // stored as 0.
                newCellSize += textBuffer.top + textBuffer.bottom;
            }

            data.cellSize = newCellSize;
        }


        public IEnumerator LoadRemoteImage(Data data)
        {
            string path = data.UserHeadUrl;
            if (!string.IsNullOrEmpty(path))
            {
                WWW www = new WWW(path);
                yield return www;

                if (www.error == null)
                {
                    // The sprite rect comes from the record's dimensions, 200 by 200 as the
                    // controller sets them, so the downloaded texture must be at least that large;
                    // pixels per unit equals that width.
                    UserHead.sprite = Sprite.Create(www.texture, new Rect(0, 0, data.imageDimensions.x, data.imageDimensions.y), new Vector2(0, 0), data.imageDimensions.x);
                }
                else
                {
                    yield break;
                }
            }
        }

        public void ClearImage()
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }

            UserHead.sprite = defaultSprite;
        }

    }
}
