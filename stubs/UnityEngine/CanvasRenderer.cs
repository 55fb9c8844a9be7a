// Stand-in for UnityEngine.CanvasRenderer: the drawing side of a UI Graphic; keeps its alpha and
// color, which CrossFadeAlpha/CrossFadeColor move over game (or real) time.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private Color m_From = Color.white;
        private Color m_To = Color.white;
        private float m_FadeStart;
        private float m_FadeDuration;
        private bool m_Unscaled;

        public bool cull { get; set; }
        public bool hasMoved => false;
        /// <summary>
        /// Fixed at 0 in this stub; Unity gives the renderer's depth relative to its root canvas.
        /// </summary>
        public int absoluteDepth => 0;
        public int materialCount { get; set; }

        private float Now => m_Unscaled ? Time.realtimeSinceStartup : Time.time;

        public Color GetColor()
        {
            if (m_FadeDuration <= 0f) return m_To;
            float t = (Now - m_FadeStart) / m_FadeDuration;
            return Color.Lerp(m_From, m_To, t);
        }

        public void SetColor(Color color)
        {
            m_From = color;
            m_To = color;
            m_FadeDuration = 0f;
        }

        public float GetAlpha() => GetColor().a;

        public void SetAlpha(float alpha)
        {
            Color c = GetColor();
            c.a = alpha;
            SetColor(c);
        }

        internal void FadeTo(Color target, float duration, bool ignoreTimeScale)
        {
            m_From = GetColor();
            m_To = target;
            m_Unscaled = ignoreTimeScale;
            m_FadeStart = Now;
            m_FadeDuration = duration > 0f ? duration : 0f;
        }

        public void Clear() { }
        public void SetMaterial(Material material, Texture texture) { }
        public void SetTexture(Texture texture) { }
    }
}
