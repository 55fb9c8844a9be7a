// Stand-in for Spine-Unity's SkeletonRenderer: the component holding a skeleton built from its
// SkeletonDataAsset (no drawing here).
using Spine;
using UnityEngine;

public class SkeletonRenderer : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;

    [System.NonSerialized]
    public Skeleton skeleton;

    public Skeleton Skeleton { get { return skeleton; } }

    /// <summary>Rebuilds the skeleton from skeletonDataAsset in its setup state.</summary>
    public virtual void Reset()
    {
        skeleton = new Skeleton(skeletonDataAsset != null ? skeletonDataAsset.slotNames : null);
    }

    public virtual void Awake()
    {
        Reset();
    }
}
