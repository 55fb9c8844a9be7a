// Stand-in for UnityEngine.RectTransform: the Transform of UI objects. Keeps anchors, pivot,
// anchoredPosition and sizeDelta; rect and localPosition follow from them and the parent's rect, as the
// engine's layout does (a root RectTransform holding a Canvas is the size of the screen).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchoredPosition;
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private float m_LocalZ;

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; hasChanged = true; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; hasChanged = true; }
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; hasChanged = true; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalZ); }
            set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalZ = value.z; hasChanged = true; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; hasChanged = true; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; hasChanged = true; }
        }

        // The lower left corner relative to the anchors.
        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
                hasChanged = true;
            }
        }

        // The upper right corner relative to the anchors.
        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
                hasChanged = true;
            }
        }

        // The rectangle in local space (the pivot at the origin).
        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        // The pivot sits at the anchor reference point plus anchoredPosition, inside the parent's rect.
        public override Vector3 localPosition
        {
            get
            {
                Vector2 p = AnchorReference() + m_AnchoredPosition;
                return new Vector3(p.x, p.y, m_LocalZ);
            }
            set
            {
                m_AnchoredPosition = new Vector2(value.x, value.y) - AnchorReference();
                m_LocalZ = value.z;
                hasChanged = true;
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize();
            Vector2 delta = m_SizeDelta;
            int i = (int)axis;
            float anchorSpan = i == 0 ? (m_AnchorMax.x - m_AnchorMin.x) * parentSize.x : (m_AnchorMax.y - m_AnchorMin.y) * parentSize.y;
            if (i == 0) delta.x = size - anchorSpan;
            else delta.y = size - anchorSpan;
            sizeDelta = delta;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            // An array that is null or shorter than four is skipped silently here; Unity logs an
            // error before returning.
            if (fourCornersArray == null || fourCornersArray.Length < 4) return;
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // As in GetLocalCorners, a bad array is skipped with no error, where Unity logs one.
            if (fourCornersArray == null || fourCornersArray.Length < 4) return;
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        private Vector2 Size()
        {
            RectTransform parentRect = m_Parent as RectTransform;
            // Any root holding a Canvas gets the screen size here, whatever its render mode or
            // scale factor; in Unity a world-space canvas keeps the size it is given, and a scaled
            // screen-space canvas is the screen size divided by its scale factor.
            if (parentRect == null && GetComponent("Canvas") != null)
            {
                return new Vector2(Screen.width, Screen.height);
            }
            Vector2 parentSize = ParentSize();
            return new Vector2(parentSize.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x,
                               parentSize.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
        }

        private Vector2 ParentSize()
        {
            RectTransform parentRect = m_Parent as RectTransform;
            return parentRect == null ? Vector2.zero : parentRect.Size();
        }

        private Vector2 AnchorReference()
        {
            RectTransform parentRect = m_Parent as RectTransform;
            if (parentRect == null) return Vector2.zero;
            Rect r = parentRect.rect;
            Vector2 anchor = new Vector2(m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x,
                                         m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
            return new Vector2(r.xMin + r.width * anchor.x, r.yMin + r.height * anchor.y);
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }
    }
}
