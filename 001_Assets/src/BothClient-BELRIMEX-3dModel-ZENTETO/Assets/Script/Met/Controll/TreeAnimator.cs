/*
 * Toggles a panel by sliding its RectTransform sideways: ExpandTree flips Load, then places the
 * frame at x 0 when Load is true or at x 835 when it is false, keeping its current y.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreeAnimator : MonoBehaviour
{

    RectTransform expandFrame;

    /// <summary>
    /// Starts true, so the first ExpandTree call moves the frame to x 835.
    /// </summary>
    private bool load = true;//闭合文件树

    public bool Load
    {
        get { return load; }
        set { load = value; }
    }

    private void Awake()
    {
        expandFrame = this.gameObject.GetComponent<RectTransform>();
    }
    /// <summary>
    /// 展开树
    /// </summary>
    public void ExpandTree()
    {
        load = !load;
        ExpandFrame();
    }

    void ExpandFrame()
    {
        if (load)
        {
            expandFrame.anchoredPosition = new Vector3(0, expandFrame.anchoredPosition3D.y);
        }
        else
        {
            expandFrame.anchoredPosition = new Vector3(835, expandFrame.anchoredPosition3D.y);
        }
    }
}
