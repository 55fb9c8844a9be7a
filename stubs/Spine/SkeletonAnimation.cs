// Stand-in for Spine-Unity's SkeletonAnimation: a SkeletonRenderer whose AnimationState plays
// animations, moved on each frame by Time.deltaTime * timeScale.
using Spine;
using UnityEngine;

public class SkeletonAnimation : SkeletonRenderer
{
    [SerializeField]
    private string _animationName;
    public bool loop;
    public float timeScale = 1f;

    [System.NonSerialized]
    public Spine.AnimationState state;

    /// <summary>The animation on track 0; setting it starts that animation (empty or null clears it).</summary>
    public string AnimationName
    {
        get
        {
            TrackEntry entry = state != null ? state.GetCurrent(0) : null;
            return entry != null ? entry.AnimationName : _animationName;
        }
        set
        {
            _animationName = value;
            if (state == null)
                return;
            if (string.IsNullOrEmpty(value))
                state.SetAnimation(0, null, false);
            else
                state.SetAnimation(0, value, loop);
        }
    }

    /// <summary>Rebuilds the skeleton and a fresh AnimationState, starting the set animation.</summary>
    public override void Reset()
    {
        base.Reset();
        state = new Spine.AnimationState(skeletonDataAsset);
        if (!string.IsNullOrEmpty(_animationName))
            state.SetAnimation(0, _animationName, loop);
    }

    public virtual void Update()
    {
        if (state != null)
            state.Update(Time.deltaTime * timeScale);
    }
}
