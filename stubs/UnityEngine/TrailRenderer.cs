// Stand-in for UnityEngine.TrailRenderer: a trail behind a moving object (settings kept, nothing drawn).
namespace UnityEngine
{
    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool autodestruct { get; set; }
        public bool emitting { get; set; } = true;
        public float minVertexDistance { get; set; } = 0.1f;

        public int positionCount => 0;

        public void Clear()
        {
        }
    }
}
