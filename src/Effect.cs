using System;
using UnityEngine;

/// <summary>
/// Base of a visual effect on a GameObject (sparks, trails, cutscene pieces, spirit images).
/// EffectManager.PlayEffect creates a copy and calls Initialize; the effect then updates itself
/// each frame until Kill, until IsAlive turns false, or until it has faded out after Stop.
/// </summary>
public class Effect : MonoBehaviour
{
    /// <summary>
    /// Which emitter of a blade EffectComponent hangs the effect on. WORLD stays unparented.
    /// </summary>
    public enum EffectLocation
    {
        WORLD,
        TIP,
        CENTER,
        TOP,
        CENTERINFRONT,
        SPARK,
        FRONT,
        OPPONENT,
        FLOOR,
    }

    /// <summary>
    /// Time an effect takes to fade out after a non-immediate Stop before it can be recycled.
    /// </summary>
    private const float k_fadeOutTime = 1.0f;

    public EffectLocation Location = EffectLocation.WORLD;
    /// <summary>
    /// Seconds the effect lives; zero or less lives until killed.
    /// </summary>
    public float Duration = 0.0f;
    /// <summary>
    /// Ages with the game's slow-motion multiplier instead of real frame time.
    /// </summary>
    public bool UseTimingManager = false;

    private bool mAlive;
    private bool mStopping;
    private float mTime;
    private float mStopTime;
    private Action<Effect> mKilledCallback;
    private ParticleSystem[] mParticles;

    public virtual void Initialize()
    {
        mAlive = true;
        mStopping = false;
        mTime = 0.0f;
        mStopTime = 0.0f;
        mParticles = GetComponentsInChildren<ParticleSystem>();

        gameObject.SetActive(true);

        OnInitialized();
    }

    public void SetKilledCallback(Action<Effect> killedCallback)
    {
        mKilledCallback = killedCallback;
    }

    protected virtual void OnInitialized()
    {
    }

    protected virtual void OnUpdate()
    {
    }

    protected virtual void OnKilled()
    {
    }

    public virtual bool IsAlive()
    {
        if (!mAlive)
        {
            return false;
        }
        if (Duration > 0.0f && mTime >= Duration)
        {
            return false;
        }
        return !CanRecycle();
    }

    /// <summary>
    /// True once the effect is dead or has finished fading out after Stop.
    /// </summary>
    public bool CanRecycle()
    {
        if (!mAlive)
        {
            return true;
        }
        // A particle effect is done once it has run and none of its systems has a particle left.
        if ((mStopping || mTime > 0.0f) && mParticles != null && mParticles.Length > 0 && !AnyParticleAlive())
        {
            return true;
        }
        return mStopping && mStopTime >= k_fadeOutTime;
    }

    private bool AnyParticleAlive()
    {
        for (int i = 0; i < mParticles.Length; i++)
        {
            if (mParticles[i] != null && mParticles[i].IsAlive())
            {
                return true;
            }
        }
        return false;
    }

    public float GetAge()
    {
        return mTime;
    }

    /// <summary>
    /// Stops emitting. An immediate stop kills the effect now; otherwise it fades out first.
    /// </summary>
    public void Stop(bool immediate = false)
    {
        if (!mAlive)
        {
            return;
        }

        if (mParticles != null)
        {
            for (int i = 0; i < mParticles.Length; i++)
            {
                if (mParticles[i] != null)
                {
                    mParticles[i].Stop();
                }
            }
        }

        if (immediate)
        {
            Kill();
        }
        else
        {
            mStopping = true;
        }
    }

    public void Kill()
    {
        if (!mAlive)
        {
            return;
        }
        mAlive = false;

        OnKilled();

        EffectManager.Instance.RemoveEffect(this);

        if (mKilledCallback != null)
        {
            Action<Effect> callback = mKilledCallback;
            mKilledCallback = null;
            callback(this);
        }

        if (this != null && gameObject != null)
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (!mAlive)
        {
            return;
        }

        float dTime = Time.deltaTime;
        if (UseTimingManager)
        {
            dTime *= TimingManager.Instance.GetMultiplier();
        }
        mTime += dTime;
        if (mStopping)
        {
            mStopTime += dTime;
        }

        OnUpdate();

        if (mAlive && !IsAlive())
        {
            Kill();
        }
    }
}
