using System;
using System.Collections.Generic;

/// <summary>
/// Game time: slow motion and pauses. ModifyTime hands out a Token that scales game time by its
/// multiplier until its duration (in real seconds) has passed or it is disposed; with several
/// tokens the slowest wins. When the last slow token goes, time eases back to normal speed over
/// k_BackTransitionTime, unless that token asked to snap back (OverrideBackTransition). Lazily
/// created singleton; Main updates it once a frame before the game state.
/// </summary>
public class TimingManager
{
    /// <summary>
    /// One request to change the speed of game time; Dispose ends it.
    /// </summary>
    public class Token : IDisposable
    {
        private TimingManager mOwner;

        public float Multiplier { get; private set; }
        public float Duration { get; private set; }
        public float Elapsed { get; internal set; }

        /// <summary>
        /// When this token ends, time goes straight back to normal speed instead of easing back.
        /// </summary>
        public bool OverrideBackTransition { get; set; }

        internal Token(TimingManager owner, float multiplier, float duration)
        {
            mOwner = owner;
            Multiplier = multiplier;
            Duration = duration;
        }

        public void Dispose()
        {
            if (mOwner != null)
            {
                mOwner.Remove(this);
                mOwner = null;
            }
        }
    }

    private const float k_FixedDeltaTime = 0.02f;
    private const float k_BackTransitionTime = 0.25f;

    private static TimingManager s_Instance;

    private List<Token> mTokens = new List<Token>();
    private float mMultiplier = 1.0f;
    private float mDeltaTime;
    private bool mSnapBack;

    public static TimingManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new TimingManager();

            return s_Instance;
        }
    }

    /// <summary>
    /// Runs game time at multiplier (0 pauses) for duration real seconds, or until the token is
    /// disposed.
    /// </summary>
    public Token ModifyTime(float multiplier, float duration = float.MaxValue)
    {
        Token token = new Token(this, Math.Max(0.0f, multiplier), duration);
        mTokens.Add(token);
        mMultiplier = Math.Min(mMultiplier, token.Multiplier);
        return token;
    }

    /// <summary>
    /// How fast game time runs now (1 normal, 0 paused).
    /// </summary>
    public float GetMultiplier()
    {
        return mMultiplier;
    }

    /// <summary>
    /// This frame's game time step.
    /// </summary>
    public float GetUpdateDeltaTime()
    {
        return mDeltaTime * mMultiplier;
    }

    /// <summary>
    /// The game time of one fixed (physics) step.
    /// </summary>
    public float GetFixedUpdateDeltaTime()
    {
        return k_FixedDeltaTime * mMultiplier;
    }

    public void Update(float dTime)
    {
        mDeltaTime = dTime;

        for (int i = mTokens.Count - 1; i >= 0; i--)
        {
            Token token = mTokens[i];
            token.Elapsed += dTime;
            if (token.Elapsed >= token.Duration)
            {
                mTokens.RemoveAt(i);
                if (token.OverrideBackTransition)
                    mSnapBack = true;
            }
        }

        float target = 1.0f;
        for (int i = 0; i < mTokens.Count; i++)
            target = Math.Min(target, mTokens[i].Multiplier);

        if (target <= mMultiplier || mSnapBack)
        {
            mMultiplier = target;
        }
        else
        {
            mMultiplier = Math.Min(target, mMultiplier + dTime / k_BackTransitionTime);
        }

        if (mTokens.Count == 0)
            mSnapBack = false;
    }

    private void Remove(Token token)
    {
        if (mTokens.Remove(token) && token.OverrideBackTransition)
            mSnapBack = true;
    }
}
