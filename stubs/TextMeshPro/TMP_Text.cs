// Stand-in for TextMesh Pro (TMPro): text components as plain data; visible text (tags stripped, cut at maxVisibleCharacters) goes to the `screen` command.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Text is never laid out: counts and sizes come from the tag-stripped string, which ScreenLine
    /// also cuts to maxVisibleCharacters.
    /// </summary>
    public enum TextAlignmentOptions
    {
        TopLeft, Top, TopRight, TopJustified, TopFlush, TopGeoAligned,
        Left, Center, Right, Justified, Flush, CenterGeoAligned,
        BottomLeft, Bottom, BottomRight, BottomJustified, BottomFlush, BottomGeoAligned,
        BaselineLeft, Baseline, BaselineRight, BaselineJustified, BaselineFlush, BaselineGeoAligned,
        MidlineLeft, Midline, MidlineRight, MidlineJustified, MidlineFlush, MidlineGeoAligned,
        CaplineLeft, Capline, CaplineRight, CaplineJustified, CaplineFlush, CaplineGeoAligned, Converted
    }

    public abstract class TMP_Asset : ScriptableObject { }
    public class TMP_FontAsset : TMP_Asset { public Material material; }

    public class TMP_TextInfo
    {
        public int characterCount, spaceCount, wordCount, lineCount, pageCount;
    }

    public abstract class TMP_Text : MaskableGraphic, IHeadlessScreenItem
    {
        static readonly Regex s_Tag = new Regex(@"<\/?[A-Za-z#][^<>]*>");

        [SerializeField] protected string m_text = "";
        public TMP_FontAsset font;
        public Material fontSharedMaterial;
        public float fontSize = 36f, fontSizeMin = 18f, fontSizeMax = 72f;
        public bool enableAutoSizing, isRightToLeftText;
        public bool richText = true, enableWordWrapping = true, parseCtrlCharacters = true;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public float characterSpacing, wordSpacing, lineSpacing;
        public int maxVisibleCharacters = 99999, maxVisibleWords = 99999, maxVisibleLines = 99999, pageToDisplay = 1;
        readonly TMP_TextInfo m_TextInfo = new TMP_TextInfo();

        public virtual string text { get => m_text; set => m_text = value ?? ""; }

        public float alpha
        {
            get => color.a;
            set { var c = color; color = new Color(c.r, c.g, c.b, value); }
        }

        public string GetParsedText() => richText ? s_Tag.Replace(m_text, "") : m_text;

        public TMP_TextInfo textInfo { get { ForceMeshUpdate(); return m_TextInfo; } }

        /// <summary>
        /// No mesh is built: "a b\nc" gives 5 characters, 1 space, 3 words and 2 lines, and
        /// pageCount stays 1.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            string s = GetParsedText();
            m_TextInfo.characterCount = s.Length;
            m_TextInfo.spaceCount = s.Split(' ').Length - 1;
            m_TextInfo.wordCount = s.Split(new[] { ' ', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries).Length;
            m_TextInfo.lineCount = s.Length == 0 ? 0 : s.Split('\n').Length;
            m_TextInfo.pageCount = 1;
        }

        public float preferredWidth
        {
            // Width is the longest line's length times fontSize times 0.5, so 10 characters at 36
            // give 180, instead of TMP's glyph measure.
            get { int w = 0; foreach (var l in GetParsedText().Split('\n')) w = Math.Max(w, l.Length); return w * fontSize * 0.5f; }
        }
        public float preferredHeight => textInfo.lineCount * fontSize * 1.2f;

        public string ScreenLine()
        {
            string s = GetParsedText();
            if (maxVisibleCharacters < s.Length) s = s.Substring(0, Math.Max(0, maxVisibleCharacters));
            return TextLine(this, s);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder;
    }
}
