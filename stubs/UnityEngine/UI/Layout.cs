// Stand-in for UnityEngine.UI auto layout (layout groups, LayoutElement, ContentSizeFitter, LayoutRebuilder): groups place their active children each LateUpdate.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Layouts here ignore childAlignment and minimum and flexible sizes: children are packed from
    /// the padded top-left, sized to an enabled LayoutElement's preferred size when set, else to
    /// their current sizeDelta.
    /// </summary>
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float minHeight = -1f, preferredWidth = -1f, preferredHeight = -1f, flexibleWidth = -1f, flexibleHeight = -1f;
    }

    /// <summary>
    /// This fitter never resizes anything, unlike Unity's, which sets the RectTransform to its
    /// minimum or preferred layout size.
    /// </summary>
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        protected RectTransform rectTransform => transform as RectTransform;

        void LateUpdate() => SetLayoutNow();

        internal void SetLayoutNow()
        {
            var rt = rectTransform;
            if (rt == null) return;
            var kids = new List<RectTransform>();
            foreach (var k in GetComponentsInChildren<RectTransform>())
            {
                if (k.parent != transform || !k.gameObject.activeInHierarchy) continue;
                var le = k.GetComponent<LayoutElement>();
                if (le != null && le.enabled && le.ignoreLayout) continue;
                kids.Add(k);
            }
            Arrange(rt.rect, kids);
        }

        protected abstract void Arrange(Rect r, List<RectTransform> kids);

        protected static float Preferred(RectTransform k, int axis)
        {
            var le = k.GetComponent<LayoutElement>();
            float p = le != null && le.enabled ? (axis == 0 ? le.preferredWidth : le.preferredHeight) : -1f;
            return p >= 0f ? p : (axis == 0 ? k.sizeDelta.x : k.sizeDelta.y);
        }

        protected static void Place(RectTransform k, Rect r, float left, float top, float w, float h)
        {
            k.sizeDelta = new Vector2(w, h);
            k.anchoredPosition = new Vector2(r.xMin + left + w * k.pivot.x, r.yMax - top - h * (1f - k.pivot.y));
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true, childForceExpandHeight = true;
        public bool childControlWidth, childControlHeight;
        public bool reverseArrangement;
        protected abstract int Axis { get; }

        /// <summary>
        /// Force-expand along the main axis is not applied; a child fills the cross axis only when
        /// control and force-expand are both on for it, e.g. a horizontal group 200 high with
        /// vertical padding 20 gives children 180 high.
        /// </summary>
        protected override void Arrange(Rect r, List<RectTransform> kids)
        {
            if (reverseArrangement) kids.Reverse();
            int a = Axis;
            bool controlCross = a == 0 ? childControlHeight : childControlWidth;
            bool expandCross = a == 0 ? childForceExpandHeight : childForceExpandWidth;
            float crossSpace = a == 0 ? r.height - padding.vertical : r.width - padding.horizontal;
            float cursor = 0f;
            foreach (var k in kids)
            {
                float along = Preferred(k, a);
                float cross = controlCross && expandCross ? crossSpace : Preferred(k, 1 - a);
                if (a == 0) Place(k, r, padding.left + cursor, padding.top, along, cross);
                else Place(k, r, padding.left, padding.top + cursor, cross, along);
                cursor += along + spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override int Axis => 0; }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override int Axis => 1; }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
        public Corner startCorner;
        public Axis startAxis;
        public Constraint constraint;
        public int constraintCount = 2;

        protected override void Arrange(Rect r, List<RectTransform> kids)
        {
            int n = kids.Count;
            if (n == 0) return;
            int cols, rows;
            if (constraint == Constraint.FixedColumnCount) { cols = Mathf.Max(1, constraintCount); rows = (n + cols - 1) / cols; }
            else if (constraint == Constraint.FixedRowCount) { rows = Mathf.Max(1, constraintCount); cols = (n + rows - 1) / rows; }
            else if (startAxis == Axis.Horizontal)
            {
                cols = Mathf.Max(1, Mathf.FloorToInt((r.width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
                rows = (n + cols - 1) / cols;
            }
            else
            {
                rows = Mathf.Max(1, Mathf.FloorToInt((r.height - padding.vertical + spacing.y + 0.001f) / (cellSize.y + spacing.y)));
                cols = (n + rows - 1) / rows;
            }
            for (int i = 0; i < n; i++)
            {
                int col = startAxis == Axis.Horizontal ? i % cols : i / rows;
                int row = startAxis == Axis.Horizontal ? i / cols : i % rows;
                if (startCorner == Corner.UpperRight || startCorner == Corner.LowerRight) col = cols - 1 - col;
                if (startCorner == Corner.LowerLeft || startCorner == Corner.LowerRight) row = rows - 1 - row;
                Place(kids[i], r, padding.left + col * (cellSize.x + spacing.x), padding.top + row * (cellSize.y + spacing.y), cellSize.x, cellSize.y);
            }
        }
    }
}
