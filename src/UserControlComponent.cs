/*
 * Runs a repeating tilt-control cycle for a blade. Activate(true) starts a 5 second wait, then
 * Update switches to a 10 second active window and back again, for as long as it stays activated.
 * Entering a window records the device's x tilt as a baseline and adds a visual effect, and
 * leaving it kills the effect. While active, Update samples the tilt, and GetAcceleration reports
 * its change from the baseline.
 */
using UnityEngine;

public class UserControlComponent
{
    private const float kUserControlTimeBetween = 5.0f;
    private const float kUserControlTimeDuration = 10.0f;
    enum ControlState
    {
        INACTIVE,
        BETWEEN,
        ACTIVE
    }
    private float mStartAccel;
    private float mCurrentAccel;
    private float mEtime;
    private ControlState mState;
    private SelroTor mBlade;
    private Effect mEffect;
    public UserControlComponent()
    {

    }

    public void Initialize(SelroTor blade, bool isLocal)
    {
        mBlade = blade;
    }

    public void Update(float dTime)
    {
        // Time builds up in every state, but each state change and each Activate call resets it to
        // zero, so any overshoot past a limit is dropped.
        mEtime += dTime;
        switch (mState)
        {
            case ControlState.INACTIVE:
                break;
            case ControlState.BETWEEN:
                if (mEtime >= kUserControlTimeBetween)
                {
                    EnableControl(true);
                    mEtime = 0;
                    mState = ControlState.ACTIVE;
                }
                break;
            case ControlState.ACTIVE:
                Vector2 a = InputManager.Instance.GetAccel();
                // Only the x axis of the input is used.
                mCurrentAccel = a.x;
                if (mEtime >= kUserControlTimeDuration)
                {
                    EnableControl(false);
                    mEtime = 0;
                    mState = ControlState.BETWEEN;
                }
                break;
        }
    }

    public void Activate(bool activate)
    {
        if (activate)
        {
            mEtime = 0;
            mState = ControlState.BETWEEN;
        }
        else
        {
            mEtime = 0;
            mState = ControlState.INACTIVE;
        }

        // Removes any effect from a running window, so switching activation never leaves the
        // emitter behind.
        if (mEffect != null)
        {
            mEffect.Kill();
            mEffect = null;
        }
    }

    public float GetAcceleration()
    {
        // A 0.2 dead zone around the baseline; e.g. baseline 0.1 and current 0.4 return 0.3, but a
        // current of 0.25 returns 0.
        if (mState == ControlState.ACTIVE && Mathf.Abs(mCurrentAccel - mStartAccel) > 0.2f)
        {
            return mCurrentAccel - mStartAccel;
        }
        return 0.0f;
    }
    public void EnableControl(bool enable)
    {
        if (enable)
        {
            Vector2 a = InputManager.Instance.GetAccel();
            // Both values start equal, so the acceleration stays zero until the device tilts from
            // where it was at the window's start.
            mStartAccel = a.x;
            mCurrentAccel = a.x;
            mEffect = mBlade.EffectComponent.AddEffect("VFX/Emitters/UserControlEmitter", false);
        }
        else
        {
            // Expects the effect that an earlier EnableControl(true) created.
            mEffect.Kill();
            mEffect = null;
        }
    }
}
