// Stand-in for UnityEngine.UI.Graphic: the base of drawable UI (color, material, raycast target). Kept, not drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material sDefaultGraphicMaterial;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (sDefaultGraphicMaterial == null)
                {
                    sDefaultGraphicMaterial = new Material(Shader.Find("UI/Default"));
                    sDefaultGraphicMaterial.name = "Default UI Material";
                }
                return sDefaultGraphicMaterial;
            }
        }

        public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        /// <summary>
        /// Always -1 here. Unity returns the CanvasRenderer's absoluteDepth.
        /// </summary>
        public int depth => -1;

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; SetMaterialDirty(); }
        }

        public virtual Material materialForRendering => material;
        /// <summary>
        /// Null here, where Unity's Graphic gives a plain white texture.
        /// </summary>
        public virtual Texture mainTexture => null;

        public RectTransform rectTransform => GetComponent<RectTransform>();
        public Canvas canvas => GetComponentInParent<Canvas>();

        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer cr = GetComponent<CanvasRenderer>();
                if (cr == null && gameObject != null) cr = gameObject.AddComponent<CanvasRenderer>();
                return cr;
            }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        /// <summary>
        /// These three dirty marks and Rebuild do nothing here, unlike Unity, which queues the
        /// Graphic for a layout or mesh rebuild.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void SetNativeSize() { }

        /// <summary>
        /// Tests the rect here. Unity's Graphic.Raycast leaves that test to GraphicRaycaster and
        /// instead checks ICanvasRaycastFilter components and CanvasGroups up the hierarchy.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            return isActiveAndEnabled && RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
        }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CanvasRenderer cr = canvasRenderer;
            if (cr == null) return;
            Color target = cr.GetColor();
            target.a = alpha;
            cr.FadeTo(target, duration, ignoreTimeScale);
        }

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            CanvasRenderer cr = canvasRenderer;
            if (cr == null || (!useAlpha && !useRGB)) return;
            Color current = cr.GetColor();
            Color target = current;
            if (useRGB) { target.r = targetColor.r; target.g = targetColor.g; target.b = targetColor.b; }
            if (useAlpha) target.a = targetColor.a;
            cr.FadeTo(target, duration, ignoreTimeScale);
        }

        public Vector2 PixelAdjustPoint(Vector2 point) => point;
        public Rect GetPixelAdjustedRect() => rectTransform != null ? rectTransform.rect : new Rect();
    }

    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4,
        MaxUpdateValue = 5,
    }
}
