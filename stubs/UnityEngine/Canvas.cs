// Stand-in for UnityEngine.Canvas and RenderMode: the root of a UI tree and how it is placed (kept, not drawn).
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2,
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private float m_ScaleFactor = 1f;

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public bool overridePixelPerfect { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;
        public int targetDisplay { get; set; }
        public float normalizedSortingGridSize { get; set; } = 0.1f;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value > 0f ? value : 1f; }
        }

        public bool isRootCanvas
        {
            get
            {
                Transform p = transform != null ? transform.parent : null;
                return p == null || p.GetComponentInParent<Canvas>() == null;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                Transform t = transform != null ? transform.parent : null;
                while (t != null)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                    t = t.parent;
                }
                return root;
            }
        }

        public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);
        public int renderOrder => sortingOrder;
        public int cachedSortingLayerValue => SortingLayer.GetLayerValueFromName(sortingLayerName);

        /// <summary>
        /// Empty here, so willRenderCanvases is not raised and nothing is rebuilt; Unity's version
        /// raises that event at once so layouts and graphics update.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }

        public static event WillRenderCanvases willRenderCanvases;

        public delegate void WillRenderCanvases();

        internal static void RaiseWillRender() => willRenderCanvases?.Invoke();
    }
}
