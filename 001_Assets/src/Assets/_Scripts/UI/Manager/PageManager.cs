// The page manager of the brand/design pages: which brand, work, space and furniture was clicked, the search conditions, and the filling of work items.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Manager
{
    public class PageManager : MonoBehaviour
    {
        /// <summary>
        /// Static, so the clicked brand, work, space and furniture ids outlive any one page and are
        /// shared by every PageManager; ResetPageValue clears all but the brand id.
        /// </summary>
        public static int OnClickShangJiaID;
        public static int OnClickShangJia_ZuoPinID;
        public static int OnClickSpace_ID;
        public static int OnClickShangJia_ZuoPin_JiaJuID;
        /// <summary>
        /// Shared search conditions, created once with the class.
        /// </summary>
        public static Dictionary<string, List<string>> SouSuo = new Dictionary<string, List<string>>();

        private static PageManager ms_instance;

        public Transform BrandSubPanel;

        /// <summary>
        /// Falls back to a scene search when Awake hasn't run yet or the instance was destroyed;
        /// returns null when no PageManager exists.
        /// </summary>
        public static PageManager GetInstance()
        {
            if (null == ms_instance)
            {
                ms_instance = FindObjectOfType<PageManager>();
            }
            return ms_instance;
        }

        void Awake()
        {
            // The last instance to wake wins.
            ms_instance = this;
        }

        // A new brand was chosen: forget the work, space and furniture chosen under the previous one.
        public void ResetPageValue()
        {
            OnClickShangJia_ZuoPinID = 0;
            OnClickSpace_ID = 0;
            OnClickShangJia_ZuoPin_JiaJuID = 0;
        }

        /// <summary>
        /// Only realIndex picks the work, and it must lie within works or the indexer throws.
        /// </summary>
        public void Set_DesignerWorks_Value(Transform item, WhetherVisible visible, int index, int realIndex, List<DataSave.DesignWorks> works)
        {
            SetWorkItem(item, works[realIndex]);
        }

        /// <summary>
        /// Same filling as Set_DesignerWorks_Value, for the discover list.
        /// </summary>
        public void Set_DiscoverSub_Value(Transform item, WhetherVisible visible, int index, int realIndex, List<DataSave.DesignWorks> works)
        {
            SetWorkItem(item, works[realIndex]);
        }

        private void SetWorkItem(Transform item, DataSave.DesignWorks work)
        {
            Transform title = item.Find("Title");
            if (null != title && null != title.GetComponent<Text>())
            {
                title.GetComponent<Text>().text = work.Info.Name;
            }
            // GetComponentInChildren checks the item itself before its children and takes the
            // first active Image.
            Image image = item.GetComponentInChildren<Image>();
            // Without a texture the image keeps whatever sprite it had, so a reused cell can show
            // an earlier picture until work.texture is set.
            if (null != image && null != work.texture)
            {
                // A new sprite over the whole texture, pivoted at its bottom-left corner, is made
                // on every call.
                image.sprite = Sprite.Create(work.texture, new Rect(0, 0, work.texture.width, work.texture.height), Vector2.zero);
            }
        }
    }
}
