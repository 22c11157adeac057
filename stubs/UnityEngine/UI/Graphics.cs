// Stand-in for UnityEngine.UI's graphics (Graphic, Text, Image, Outline): they keep their values and draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Material m_Material;

        public Color color { get; set; } = Color.white;

        /// <summary>The material the graphic draws with (a blank one until set).</summary>
        public Material material
        {
            get { return m_Material ?? (m_Material = new Material()); }
            set { m_Material = value; }
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        private Sprite m_OverrideSprite;
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        /// <summary>Shown in place of sprite while set.</summary>
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set { m_OverrideSprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>Sizes the rect to the shown sprite's own size (a UI object's RectTransform is added when missing).</summary>
        public void SetNativeSize()
        {
            Sprite shown = overrideSprite;
            if (shown != null)
            {
                RectTransform rect = transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
                rect.sizeDelta = new Vector2(shown.rect.width, shown.rect.height);
            }
        }
    }

    public class Outline : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }
}
