// Stand-in for the Spine runtime's AnimationState: which animation plays on each track, advanced
// in time by its SkeletonAnimation.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        private readonly SkeletonDataAsset mData;
        private readonly List<TrackEntry> mTracks = new List<TrackEntry>();

        public AnimationState(SkeletonDataAsset data)
        {
            mData = data;
        }

        /// <summary>Starts the named animation on the track from time 0, replacing what played there.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            float duration = mData != null ? mData.GetDuration(animationName) : 0f;
            var entry = new TrackEntry(animationName, duration, loop);
            while (mTracks.Count <= trackIndex)
                mTracks.Add(null);
            mTracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < mTracks.Count ? mTracks[trackIndex] : null;
        }

        /// <summary>Moves every track's time on; a non-looping track stops at its end.</summary>
        public void Update(float delta)
        {
            foreach (TrackEntry entry in mTracks)
            {
                if (entry == null)
                    continue;
                entry.Time += delta;
                if (entry.Loop && entry.EndTime > 0f)
                    entry.Time %= entry.EndTime;
                else if (!entry.Loop && entry.Time > entry.EndTime)
                    entry.Time = entry.EndTime;
            }
        }
    }
}
