// Stand-in for UnityEngine.UI.ScrollRect: a scrolled view of its content. No dragging or inertia (no
// input); the normalized positions are worked out from where the content lies in the viewport, and
// setting them moves the content.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2,
        }

        public enum ScrollbarVisibility
        {
            Permanent = 0,
            AutoHide = 1,
            AutoHideAndExpandViewport = 2,
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private RectTransform m_Viewport;
        /// <summary>
        /// Scrollbars are only stored: nothing here moves, sizes or hides them. Unity keeps them in
        /// step with the content and applies the visibility settings.
        /// </summary>
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollbarVisibility m_HorizontalScrollbarVisibility;
        [SerializeField] private ScrollbarVisibility m_VerticalScrollbarVisibility;
        [SerializeField] private float m_HorizontalScrollbarSpacing;
        [SerializeField] private float m_VerticalScrollbarSpacing;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_Velocity;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar; } set { m_HorizontalScrollbar = value; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
        public ScrollbarVisibility horizontalScrollbarVisibility { get { return m_HorizontalScrollbarVisibility; } set { m_HorizontalScrollbarVisibility = value; } }
        public ScrollbarVisibility verticalScrollbarVisibility { get { return m_VerticalScrollbarVisibility; } set { m_VerticalScrollbarVisibility = value; } }
        public float horizontalScrollbarSpacing { get { return m_HorizontalScrollbarSpacing; } set { m_HorizontalScrollbarSpacing = value; } }
        public float verticalScrollbarSpacing { get { return m_VerticalScrollbarSpacing; } set { m_VerticalScrollbarSpacing = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        private RectTransform ViewRect => m_Viewport != null ? m_Viewport : GetComponent<RectTransform>();

        public void StopMovement() { m_Velocity = Vector2.zero; }

        // The content's rectangle and the view's, both in the view's local space.
        private bool GetBounds(out Bounds contentBounds, out Bounds viewBounds)
        {
            contentBounds = new Bounds();
            viewBounds = new Bounds();
            RectTransform view = ViewRect;
            if (m_Content == null || view == null) return false;
            Rect vr = view.rect;
            viewBounds = new Bounds(vr.center, vr.size);
            Vector3[] corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector3 first = view.InverseTransformPoint(corners[0]);
            Bounds b = new Bounds(first, Vector3.zero);
            for (int i = 1; i < 4; i++) b.Encapsulate(view.InverseTransformPoint(corners[i]));
            contentBounds = b;
            return true;
        }

        private float GetNormalized(int axis)
        {
            Bounds cb, vb;
            if (!GetBounds(out cb, out vb)) return 0f;
            float contentSize = cb.size[axis], viewSize = vb.size[axis];
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
            {
                return vb.min[axis] > cb.min[axis] ? 1f : 0f;
            }
            return (vb.min[axis] - cb.min[axis]) / (contentSize - viewSize);
        }

        private void SetNormalized(float value, int axis)
        {
            Bounds cb, vb;
            if (!GetBounds(out cb, out vb)) return;
            float hidden = cb.size[axis] - vb.size[axis];
            float contentMin = vb.min[axis] - value * hidden;
            float delta = contentMin - cb.min[axis];
            if (Mathf.Abs(delta) < 0.01f) return;
            // The view-space shift, carried into the content's parent space.
            Vector3 shiftView = Vector3.zero;
            shiftView[axis] = delta;
            RectTransform view = ViewRect;
            Vector3 worldShift = view.TransformVector(shiftView);
            Transform parent = m_Content.parent;
            Vector3 localShift = parent != null ? parent.InverseTransformVector(worldShift) : worldShift;
            m_Content.localPosition = m_Content.localPosition + localShift;
            m_Velocity[axis] = 0f;
            // Invoked at once on each set here, so setting normalizedPosition can fire it twice.
            // Unity raises onValueChanged from LateUpdate when the content or view has changed.
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalized(0); }
            set { SetNormalized(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalized(1); }
            set { SetNormalized(value, 1); }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalized(value.x, 0);
                SetNormalized(value.y, 1);
            }
        }

        /// <summary>
        /// Empty here, so dragging and scrolling never move the content, and velocity, inertia and
        /// elasticity have no effect. In Unity these handlers move the content.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data) { }

        /// <summary>
        /// Empty here. Unity's ScrollRect updates its bounds and scrollbars in this layout pass.
        /// </summary>
        public virtual void Rebuild(CanvasUpdate executing) { }
    }
}
