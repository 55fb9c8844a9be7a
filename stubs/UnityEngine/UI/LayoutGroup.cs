// Stand-in for UnityEngine.UI.LayoutGroup and its kinds: settings kept; LayoutRebuilder.ForceRebuildLayoutImmediate
// places the children (a simplified form of Unity's layout: preferred sizes, padding, spacing, alignment).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [System.Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }

        protected RectTransform rectTransform => GetComponent<RectTransform>();

        // The active children that take part in the layout.
        protected List<RectTransform> rectChildren
        {
            // Only a LayoutElement's ignoreLayout excludes a child here. Unity's LayoutGroup asks
            // every ILayoutIgnorer component on the child.
            get
            {
                List<RectTransform> list = new List<RectTransform>();
                RectTransform rt = rectTransform;
                if (rt == null) return list;
                for (int i = 0; i < rt.childCount; i++)
                {
                    RectTransform child = rt.GetChild(i) as RectTransform;
                    if (child == null || !child.gameObject.activeInHierarchy) continue;
                    LayoutElement le = child.GetComponent<LayoutElement>();
                    if (le != null && le.enabled && le.ignoreLayout) continue;
                    list.Add(child);
                }
                return list;
            }
        }

        /// <summary>
        /// Min sizes are fixed at 0 and flexible sizes at -1 here. Unity's layout groups report
        /// totals computed from their children for these.
        /// </summary>
        public virtual float minWidth => 0f;
        public virtual float minHeight => 0f;
        public virtual float preferredWidth => PreferredSize(0);
        public virtual float preferredHeight => PreferredSize(1);
        public virtual float flexibleWidth => -1f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;

        /// <summary>
        /// These are empty here, so nothing is cached. preferredWidth and preferredHeight are
        /// worked out from the children on each read, not in these calls as in Unity.
        /// </summary>
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        /// <summary>
        /// Both setters run the full Arrange over both axes. Unity's groups set only the horizontal
        /// axis in one and only the vertical axis in the other.
        /// </summary>
        public virtual void SetLayoutHorizontal() { Arrange(); }
        public virtual void SetLayoutVertical() { Arrange(); }

        protected abstract float PreferredSize(int axis);
        internal abstract void Arrange();

        // Places a child with its top left anchored to the group's top left, as Unity does.
        protected static void Place(RectTransform child, float x, float y, float width, float height)
        {
            child.anchorMin = new Vector2(0f, 1f);
            child.anchorMax = new Vector2(0f, 1f);
            child.sizeDelta = new Vector2(width, height);
            child.anchoredPosition = new Vector2(x + width * child.pivot.x, -y - height * (1f - child.pivot.y));
        }

        protected float AlignOffset(int axis, float free)
        {
            int a = (int)m_ChildAlignment;
            float f = axis == 0 ? (a % 3) * 0.5f : (a / 3) * 0.5f;
            // Negative free space (overflow) gives 0 here, so the children stay at the padding
            // start. Unity's start offset is not clamped and shifts them by the negative surplus
            // times the alignment.
            return free > 0f ? free * f : 0f;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }

        protected abstract int MainAxis { get; }

        private float ChildSize(RectTransform child, int axis)
        {
            bool controlled = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            return controlled ? LayoutUtility.GetPreferredSize(child, axis) : child.rect.size[axis];
        }

        protected override float PreferredSize(int axis)
        {
            List<RectTransform> children = rectChildren;
            float pad = axis == 0 ? m_Padding.horizontal : m_Padding.vertical;
            float total = 0f;
            for (int i = 0; i < children.Count; i++)
            {
                float s = ChildSize(children[i], axis);
                if (axis == MainAxis) total += s + (i > 0 ? m_Spacing : 0f);
                else total = Mathf.Max(total, s);
            }
            return total + pad;
        }

        internal override void Arrange()
        {
            RectTransform rt = rectTransform;
            if (rt == null) return;
            List<RectTransform> children = rectChildren;
            Vector2 size = rt.rect.size;
            int main = MainAxis, cross = 1 - main;
            float innerCross = (cross == 0 ? size.x - m_Padding.horizontal : size.y - m_Padding.vertical);
            float used = PreferredSize(main) - (main == 0 ? m_Padding.horizontal : m_Padding.vertical);
            float innerMain = main == 0 ? size.x - m_Padding.horizontal : size.y - m_Padding.vertical;
            bool expandMain = main == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            bool expandCross = cross == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            bool controlCross = cross == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            // Spare space is split evenly, and min and flexible sizes are not read. Unity shares
            // it by each child's flexible size, with force expand counting as at least 1.
            float extraEach = expandMain && children.Count > 0 && innerMain > used ? (innerMain - used) / children.Count : 0f;
            float pos = (main == 0 ? m_Padding.left : m_Padding.top) + (extraEach > 0f ? 0f : AlignOffset(main, innerMain - used));
            foreach (RectTransform child in children)
            {
                float m = ChildSize(child, main);
                bool controlMain = main == 0 ? m_ChildControlWidth : m_ChildControlHeight;
                float slot = m + extraEach;
                if (controlMain) m = slot;
                float c = controlCross && expandCross ? innerCross : ChildSize(child, cross);
                float crossPos = (cross == 0 ? m_Padding.left : m_Padding.top) + AlignOffset(cross, innerCross - c);
                // A child whose main size is not controlled is centred in its slot here. Unity
                // places it in the slot by the child alignment.
                float mainPos = pos + (controlMain ? 0f : (slot - m) * 0.5f);
                if (main == 0) Place(child, mainPos, crossPos, m, c);
                else Place(child, crossPos, mainPos, c, m);
                pos += slot + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override int MainAxis => 0;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override int MainAxis => 1;
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Corner startCorner { get { return m_StartCorner; } set { m_StartCorner = value; } }
        public Axis startAxis { get { return m_StartAxis; } set { m_StartAxis = value; } }
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }

        private int Columns(int count)
        {
            if (m_Constraint == Constraint.FixedColumnCount) return Mathf.Max(1, m_ConstraintCount);
            if (m_Constraint == Constraint.FixedRowCount) return Mathf.Max(1, Mathf.CeilToInt(count / (float)Mathf.Max(1, m_ConstraintCount)));
            RectTransform rt = rectTransform;
            float width = rt != null ? rt.rect.width - m_Padding.horizontal : m_CellSize.x;
            return Mathf.Max(1, Mathf.FloorToInt((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }

        protected override float PreferredSize(int axis)
        {
            int count = rectChildren.Count;
            int columns = Columns(count);
            int rows = Mathf.CeilToInt(count / (float)columns);
            if (axis == 0) return m_Padding.horizontal + columns * m_CellSize.x + Mathf.Max(0, columns - 1) * m_Spacing.x;
            return m_Padding.vertical + rows * m_CellSize.y + Mathf.Max(0, rows - 1) * m_Spacing.y;
        }

        /// <summary>
        /// startCorner and childAlignment are ignored, so cells always run from the upper left at
        /// the padding. Unity fills from the start corner and aligns the block of cells.
        /// </summary>
        internal override void Arrange()
        {
            List<RectTransform> children = rectChildren;
            int columns = Columns(children.Count);
            for (int i = 0; i < children.Count; i++)
            {
                int col = m_StartAxis == Axis.Horizontal ? i % columns : i / Mathf.Max(1, Mathf.CeilToInt(children.Count / (float)columns));
                int row = m_StartAxis == Axis.Horizontal ? i / columns : i % Mathf.Max(1, Mathf.CeilToInt(children.Count / (float)columns));
                float x = m_Padding.left + col * (m_CellSize.x + m_Spacing.x);
                float y = m_Padding.top + row * (m_CellSize.y + m_Spacing.y);
                Place(children[i], x, y, m_CellSize.x, m_CellSize.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode
        {
            Unconstrained = 0,
            MinSize = 1,
            PreferredSize = 2,
        }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        public virtual void SetLayoutHorizontal() { Fit(0, m_HorizontalFit); }
        public virtual void SetLayoutVertical() { Fit(1, m_VerticalFit); }

        private void Fit(int axis, FitMode mode)
        {
            RectTransform rt = GetComponent<RectTransform>();
            if (rt == null || mode == FitMode.Unconstrained) return;
            float size = mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rt, axis) : LayoutUtility.GetPreferredSize(rt, axis);
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }
    }

    // The sizes the layout pass reads from the layout elements on an object (the highest wish wins).
    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis) => Get(rect, axis, 0);
        public static float GetPreferredSize(RectTransform rect, int axis) => Mathf.Max(Get(rect, axis, 0), Get(rect, axis, 1));
        public static float GetFlexibleSize(RectTransform rect, int axis) => Get(rect, axis, 2);
        public static float GetMinWidth(RectTransform rect) => GetMinSize(rect, 0);
        public static float GetMinHeight(RectTransform rect) => GetMinSize(rect, 1);
        public static float GetPreferredWidth(RectTransform rect) => GetPreferredSize(rect, 0);
        public static float GetPreferredHeight(RectTransform rect) => GetPreferredSize(rect, 1);
        public static float GetFlexibleWidth(RectTransform rect) => GetFlexibleSize(rect, 0);
        public static float GetFlexibleHeight(RectTransform rect) => GetFlexibleSize(rect, 1);

        private static float Get(RectTransform rect, int axis, int kind)
        {
            if (rect == null) return 0f;
            float best = kind == 2 ? 0f : 0f;
            int bestPriority = int.MinValue;
            bool any = false;
            foreach (Component c in rect.GetComponents<Component>())
            {
                ILayoutElement e = c as ILayoutElement;
                if (e == null) continue;
                Behaviour b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                float v;
                if (kind == 0) v = axis == 0 ? e.minWidth : e.minHeight;
                else if (kind == 1) v = axis == 0 ? e.preferredWidth : e.preferredHeight;
                else v = axis == 0 ? e.flexibleWidth : e.flexibleHeight;
                if (v < 0f) continue;
                if (e.layoutPriority > bestPriority)
                {
                    bestPriority = e.layoutPriority;
                    best = v;
                }
                else if (e.layoutPriority == bestPriority && v > best)
                {
                    best = v;
                }
                any = true;
            }
            return any ? best : 0f;
        }
    }
}
