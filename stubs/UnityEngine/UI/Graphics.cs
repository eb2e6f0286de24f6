// Stand-in for UnityEngine.UI graphics (Graphic, Image, RawImage, Text, Mask, RectMask2D): plain data; images and texts report themselves to the `screen` command.
using System.Globalization;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Graphics hold data and draw nothing; Image and Text report a screen line only when their
    /// drawn alpha times the group alpha exceeds 0.001, images as the sprite name plus the fill to
    /// two decimals when filled below 1.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();

        public CanvasRenderer canvasRenderer
        {
            get { var r = GetComponent<CanvasRenderer>(); return r != null ? r : gameObject.AddComponent<CanvasRenderer>(); }
        }

        /// <summary>
        /// Image does not override this, so it never resizes to its sprite, unlike Unity's Image.
        /// </summary>
        public virtual void SetNativeSize() { }

        // Own alpha as drawn: color alpha times the renderer's cross-fade alpha.
        protected float DrawnAlpha()
        {
            var r = GetComponent<CanvasRenderer>();
            return color.a * (r != null ? r.GetAlpha() : 1f);
        }

        internal static string TextLine(Graphic g, string shown)
        {
            if (string.IsNullOrEmpty(shown) || !UIState.Visible(g, g.DrawnAlpha())) return null;
            return "text: \"" + shown.Replace("\r", "").Replace("\n", "\\n") + "\"";
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic, IHeadlessScreenItem
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Sprite m_OverrideSprite;
        [SerializeField] Type m_Type;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public FillMethod fillMethod { get => m_FillMethod; set => m_FillMethod = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        public string ScreenLine()
        {
            if (!UIState.Visible(this, DrawnAlpha())) return null;
            var s = overrideSprite;
            string line = "image " + (s != null ? s.name : "(none)");
            if (m_Type == Type.Filled && m_FillAmount < 1f) line += " fill " + m_FillAmount.ToString("0.00", CultureInfo.InvariantCulture);
            return line;
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Text : MaskableGraphic, IHeadlessScreenItem
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize = 14;
        public TextAnchor alignment;
        public float lineSpacing = 1f;

        public string ScreenLine() => TextLine(this, m_Text);
    }

    public class Mask : UIBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class RectMask2D : UIBehaviour
    {
        public Vector4 padding;
        public RectTransform rectTransform => transform as RectTransform;
    }
}
