// Stand-in for UnityEngine.UI.RawImage: shows a Texture (texture and uvRect kept, not drawn).
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return m_Texture; } set { m_Texture = value; SetVerticesDirty(); SetMaterialDirty(); } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; SetVerticesDirty(); } }

        public override Texture mainTexture
        {
            get
            {
                if (m_Texture != null) return m_Texture;
                return material != null ? material.mainTexture : null;
            }
        }

        // Sizes the RectTransform to the texture's pixel size times the uvRect's part.
        public override void SetNativeSize()
        {
            Texture tex = mainTexture;
            RectTransform rt = rectTransform;
            if (tex == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(Mathf.RoundToInt(tex.width * uvRect.width), Mathf.RoundToInt(tex.height * uvRect.height));
        }
    }
}
