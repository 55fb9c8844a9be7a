// Stand-in for Spine-Unity's SkeletonDataAsset: the skeleton data asset a SkeletonAnimation plays.
// Plain holder: the slot names and the animations (name and duration) a prefab/asset may list.
using System;
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject
{
    [Serializable]
    public class AnimationInfo
    {
        public string name;
        public float duration;
    }

    public string[] slotNames = new string[0];
    public AnimationInfo[] animations = new AnimationInfo[0];

    /// <summary>Duration of the named animation; 0 for one the asset does not list.</summary>
    public float GetDuration(string animationName)
    {
        if (animations != null)
            foreach (AnimationInfo info in animations)
                if (info != null && info.name == animationName)
                    return info.duration;
        return 0f;
    }
}
