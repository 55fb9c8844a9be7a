using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the motion trails hung on blade emitters: each emitter records the points its transform
/// (plus an offset) passes through, and drops points older than the trail's lifetime. One trail
/// per transform.
/// </summary>
public class TrailManager
{
    private const float k_minPointDistance = 0.05f;

    public class TrailEmitter
    {
        public Transform mTransform;
        public Vector3 mOffset;
        public float mWidth;
        public float mLifeTime;
        public bool mUseTimingManager;
        public Color mStartColor;
        public Color mEndColor;
        public List<Vector3> mPoints = new List<Vector3>();
        public List<float> mAges = new List<float>();
    }

    private List<TrailEmitter> mEmitters = new List<TrailEmitter>();

    #region Singleton
    static TrailManager s_Instance;
    public static TrailManager Instance { get { if (s_Instance == null) s_Instance = new TrailManager(); return s_Instance; } }
    #endregion

    /// <summary>
    /// Starts (or restarts) the trail of a transform. width is the trail's width at its head,
    /// lifeTime how long a point stays; useTimingManager ages points with the slow-motion
    /// multiplier. Colours run from the head to the tail.
    /// </summary>
    public TrailEmitter CreateEmitter(Transform emitter, Vector3 offset, float width, float lifeTime, bool useTimingManager, Color startColor, Color endColor)
    {
        TrailEmitter trail = Find(emitter);
        if (trail == null)
        {
            trail = new TrailEmitter();
            trail.mTransform = emitter;
            mEmitters.Add(trail);
        }

        trail.mOffset = offset;
        trail.mWidth = width;
        trail.mLifeTime = lifeTime;
        trail.mUseTimingManager = useTimingManager;
        trail.mStartColor = startColor;
        trail.mEndColor = endColor;
        trail.mPoints.Clear();
        trail.mAges.Clear();

        return trail;
    }

    public void DestroyEmitter(Transform emitter)
    {
        TrailEmitter trail = Find(emitter);
        if (trail != null)
        {
            mEmitters.Remove(trail);
        }
    }

    /// <summary>
    /// Drops the recorded points, e.g. after a teleport, so no trail streaks across the jump.
    /// </summary>
    public void CleanEmitter(Transform emitter)
    {
        TrailEmitter trail = Find(emitter);
        if (trail != null)
        {
            trail.mPoints.Clear();
            trail.mAges.Clear();
        }
    }

    public TrailEmitter GetEmitter(Transform emitter)
    {
        return Find(emitter);
    }

    public void Update(float dTime)
    {
        for (int i = mEmitters.Count - 1; i >= 0; i--)
        {
            TrailEmitter trail = mEmitters[i];
            if (trail.mTransform == null)
            {
                mEmitters.RemoveAt(i);
                continue;
            }

            float age = trail.mUseTimingManager ? dTime * TimingManager.Instance.GetMultiplier() : dTime;
            for (int p = 0; p < trail.mAges.Count; p++)
            {
                trail.mAges[p] += age;
            }
            while (trail.mAges.Count > 0 && trail.mAges[0] > trail.mLifeTime)
            {
                trail.mAges.RemoveAt(0);
                trail.mPoints.RemoveAt(0);
            }

            if (!trail.mTransform.gameObject.activeInHierarchy)
            {
                continue;
            }

            Vector3 head = trail.mTransform.TransformPoint(trail.mOffset);
            int last = trail.mPoints.Count - 1;
            if (last < 0 || (trail.mPoints[last] - head).magnitude >= k_minPointDistance)
            {
                trail.mPoints.Add(head);
                trail.mAges.Add(0.0f);
            }
        }
    }

    private TrailEmitter Find(Transform emitter)
    {
        for (int i = 0; i < mEmitters.Count; i++)
        {
            if (mEmitters[i].mTransform == emitter)
            {
                return mEmitters[i];
            }
        }
        return null;
    }
}
