// Stand-in for UnityEngine.UI.CanvasScaler: how a canvas scales with the screen; keeps the settings and
// works out the scale factor it would give the Canvas.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize = 0,
            ScaleWithScreenSize = 1,
            ConstantPhysicalSize = 2,
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2,
        }

        public enum Unit
        {
            Centimeters = 0,
            Millimeters = 1,
            Inches = 2,
            Points = 3,
            Picas = 4,
        }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] protected float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] protected float m_ScaleFactor = 1f;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] protected float m_MatchWidthOrHeight;
        [SerializeField] protected Unit m_PhysicalUnit = Unit.Points;
        [SerializeField] protected float m_FallbackScreenDPI = 96f;
        [SerializeField] protected float m_DefaultSpriteDPI = 96f;
        [SerializeField] protected float m_DynamicPixelsPerUnit = 1f;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; Handle(); } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; Handle(); } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); Handle(); } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; Handle(); } }
        public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; Handle(); } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; Handle(); } }
        public Unit physicalUnit { get { return m_PhysicalUnit; } set { m_PhysicalUnit = value; } }
        public float fallbackScreenDPI { get { return m_FallbackScreenDPI; } set { m_FallbackScreenDPI = value; } }
        public float defaultSpriteDPI { get { return m_DefaultSpriteDPI; } set { m_DefaultSpriteDPI = value; } }
        public float dynamicPixelsPerUnit { get { return m_DynamicPixelsPerUnit; } set { m_DynamicPixelsPerUnit = value; } }

        // The canvas scale factor for the current screen size, as Unity computes it.
        public float ComputeScaleFactor()
        {
            switch (m_UiScaleMode)
            {
                case ScaleMode.ScaleWithScreenSize:
                {
                    Vector2 screen = new Vector2(Screen.width, Screen.height);
                    if (m_ReferenceResolution.x <= 0f || m_ReferenceResolution.y <= 0f) return 1f;
                    switch (m_ScreenMatchMode)
                    {
                        case ScreenMatchMode.Expand:
                            return Mathf.Min(screen.x / m_ReferenceResolution.x, screen.y / m_ReferenceResolution.y);
                        case ScreenMatchMode.Shrink:
                            return Mathf.Max(screen.x / m_ReferenceResolution.x, screen.y / m_ReferenceResolution.y);
                        default:
                        {
                            float logWidth = Mathf.Log(screen.x / m_ReferenceResolution.x, 2f);
                            float logHeight = Mathf.Log(screen.y / m_ReferenceResolution.y, 2f);
                            float logWeighted = Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight);
                            return Mathf.Pow(2f, logWeighted);
                        }
                    }
                }
                case ScaleMode.ConstantPhysicalSize:
                {
                    float dpi = Screen.dpi > 0f ? Screen.dpi : m_FallbackScreenDPI;
                    float target = 72f;
                    switch (m_PhysicalUnit)
                    {
                        case Unit.Centimeters: target = 2.54f; break;
                        case Unit.Millimeters: target = 25.4f; break;
                        case Unit.Inches: target = 1f; break;
                        case Unit.Points: target = 72f; break;
                        case Unit.Picas: target = 6f; break;
                    }
                    return dpi / target;
                }
                default:
                    return m_ScaleFactor;
            }
        }

        /// <summary>
        /// Runs only from OnEnable and from the setters that call it, unlike Unity, which runs
        /// Handle every Update. A later change of Screen size or dpi is therefore not followed
        /// here, and Unity's world-space branch, which uses dynamicPixelsPerUnit, is missing.
        /// </summary>
        private void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            canvas.scaleFactor = ComputeScaleFactor();
            // In ConstantPhysicalSize mode Unity passes m_ReferencePixelsPerUnit * target /
            // m_DefaultSpriteDPI instead, for example 100 * 72 / 96 = 75 for Points. Here the
            // field goes through unchanged.
            canvas.referencePixelsPerUnit = m_ReferencePixelsPerUnit;
        }

        private void OnEnable() => Handle();
    }
}
