/*
 * Resizes a chat message bubble to fit its text. Whenever this text's RectTransform changes size,
 * it caps the width at widthLimit and sizes the parent background to the text plus a fixed
 * padding. It also sets the grandparent LayoutElement's preferred width and raises a flag. Update
 * then copies the background height into that LayoutElement's preferred height. Each component is
 * looked up on first use and cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnTextContentChangeEvent : MonoBehaviour {

    private RectTransform _textRe;
    private RectTransform textRe
    {
        get
        {
            if (_textRe == null)
            {
                _textRe = GetComponent<RectTransform>();
            }
            return _textRe;
        }
    }
    private RectTransform _messageBgRe;
    private RectTransform messageBgRe
    {
        get
        {
            if (_messageBgRe == null)
            {
                _messageBgRe = transform.parent.GetComponent<RectTransform>();
            }
            return _messageBgRe;
        }
    }
    /// <summary>
    /// Padding added to the text size to get the background size: for example, a 600x40 text gives
    /// a 650x90 background.
    /// </summary>
    private Vector2 offset = new Vector2(50, 50);
    //文本宽度限制
    public float widthLimit = 600;

    Text _text;
    private Text text
    {
        get
        {
            if (_text == null)
            {
                _text = GetComponent<Text>();
            }
            return _text;
        }
    }

    LayoutElement _rootItemLayoute;
    private LayoutElement rootItemLayoute
    {
        get
        {
            if (_rootItemLayoute == null)
            {
                _rootItemLayoute = transform.parent.parent.GetComponent<LayoutElement>();
            }
            return _rootItemLayoute;
        }
    }
    public void SetTextContent(string str)
    {
        text.text = str;
    }

    private void OnRectTransformDimensionsChange()
    {
        // When the text is wider than the limit, the width is clamped and the fitter is switched
        // to Unconstrained so it stops widening the text. For example, a text 700 wide becomes 600
        // wide.
        if (textRe.sizeDelta.x > widthLimit)
        {
            textRe.sizeDelta=new Vector2(widthLimit,textRe.sizeDelta.y);
            textRe.GetComponent<ContentSizeFitter>().horizontalFit=ContentSizeFitter.FitMode.Unconstrained;
        }
        else if (text.preferredWidth <= widthLimit)
        { 
           textRe.GetComponent<ContentSizeFitter>().horizontalFit=ContentSizeFitter.FitMode.PreferredSize;
        }
        messageBgRe.sizeDelta = new Vector2(textRe.sizeDelta.x + offset.x, textRe.sizeDelta.y + offset.y);
        
        rootItemLayoute.preferredWidth = 750;
        isLerp = true;
    }
    private bool isLerp;
    private void Update()
    {
        if (isLerp)
        {
            // With t = 1, Mathf.Lerp returns the target exactly, so the height equals the
            // background height within one frame and the 84 start value has no effect. The check
            // below then clears the flag on that same frame.
            rootItemLayoute.preferredHeight = Mathf.Lerp(84, messageBgRe.sizeDelta.y, 1);
            if (rootItemLayoute.preferredHeight == messageBgRe.sizeDelta.y)
            {
                isLerp = false;
            }
        }
    }
}
