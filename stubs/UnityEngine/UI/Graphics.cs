// Stand-in for Unity's UI graphics (Graphic, MaskableGraphic, Text, Image): their state is kept, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual Texture mainTexture
        {
            // This stub gives null here, unlike Unity, whose Graphic falls back to a white
            // texture.
            get { return null; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";

        // No glyphs are laid out here, so the text asks for no width.
        public float preferredWidth
        {
            get { return 0f; }
        }
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public override Texture mainTexture
        {
            get { return sprite != null ? sprite.texture : null; }
        }
    }
}
