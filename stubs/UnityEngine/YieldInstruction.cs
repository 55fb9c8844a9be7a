// Stand-in for UnityEngine.YieldInstruction: the base of the engine's wait objects for coroutines.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
