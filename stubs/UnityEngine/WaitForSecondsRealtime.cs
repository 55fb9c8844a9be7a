// Stand-in for UnityEngine.WaitForSecondsRealtime: a coroutine waits this long in real time.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        // The engine times it itself (see Coroutine); asked directly it never waits.
        public override bool keepWaiting
        {
            get { return false; }
        }
    }
}
