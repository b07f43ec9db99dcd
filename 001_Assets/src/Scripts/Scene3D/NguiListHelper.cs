/*
 * Shows or hides both background sprites together with one flag.
 */
using UnityEngine;

public class NguiListHelper : MonoBehaviour {
    public UISprite bg;
    public UISprite bgLI;
    public void ShoworHide(bool show)
    {
        bg.enabled = show;
        bgLI.enabled = show;
    }
}
