// Shared UI helpers of the refactored pages: highlight one button of a bar (its "Highlight" child shown, the others' hidden).
using UnityEngine;

namespace Assets.Scripts.UI.Manager
{
    public static class UiComponentManager
    {
        public static void SetBtnHighlight(Transform parent, string name)
        {
            foreach (Transform btn in parent)
            {
                Transform highlight = btn.Find("Highlight");
                if (null != highlight)
                {
                    highlight.gameObject.SetActive(btn.name == name);
                }
            }
        }
    }
}
