// Stand-in for UnityEngine.Space: which axes Transform.Translate/Rotate use.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }
}
