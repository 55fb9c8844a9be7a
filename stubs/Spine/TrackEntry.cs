// Stand-in for the Spine runtime's TrackEntry: one animation playing on a track of an
// AnimationState, with its current time and end time (the animation's duration).
namespace Spine
{
    public class TrackEntry
    {
        public string AnimationName { get; private set; }
        public bool Loop { get; private set; }

        /// <summary>Current time in the animation, in seconds.</summary>
        public float Time { get; set; }

        /// <summary>Duration of the animation, in seconds.</summary>
        public float EndTime { get; set; }

        /// <summary>The same end time, under the runtime's other spelling.</summary>
        public float endTime { get { return EndTime; } set { EndTime = value; } }

        public TrackEntry(string animationName, float duration, bool loop)
        {
            AnimationName = animationName;
            EndTime = duration;
            Loop = loop;
        }
    }
}
