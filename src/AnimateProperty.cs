/*
 * Drives a single value of type T from start to end over time seconds, after waiting delay
 * seconds, by advancing a counter each frame in Update. Subclasses supply InterpolateValue to
 * blend two T values and HandleValue to write the result somewhere. The base class turns the
 * counter into an eased 0..1 fraction through GetFunction and passes it between those two methods.
 * Play resets the counter and registers a completion callback, and ForceEnd jumps straight to the
 * end. The OnBeforeTime and OnPastTime hooks run during the delay and after the finish.
 */
using System;
using UnityEngine;

/// <summary>
/// The base class never inspects T itself; it only passes start, end and blended results between
/// the two abstract methods.
/// </summary>
public abstract class AnimateProperty<T> : MonoBehaviour
{
    /// <summary>
    /// When false, OnEnable marks the animation as already finished instead of starting it, so
    /// nothing moves until Play is called.
    /// </summary>
    public bool playOnEnable = true;
    /// <summary>
    /// Both delay and time are seconds measured with Time.deltaTime; the animation is active while
    /// the counter runs from delay to delay + time.
    /// </summary>
    public float delay = 0;
    public float time = 0.5f;

    public EaseMode easeMode = EaseMode.Out;
    public EaseType easeType = EaseType.Exponential;

    /// <summary>
    /// ApplyValue reads start and end every frame, so changing them mid-animation changes the path
    /// on the next frame.
    /// </summary>
    public T start;
    public T end;
    /// <summary>
    /// When true, Play writes start through HandleValue at once, so the target jumps to start even
    /// while the delay is still running.
    /// </summary>
    public bool initializeToStart = false;
    
    /// <summary>
    /// The last frame can carry the counter past delay + time by up to one deltaTime; ApplyValue
    /// clamps the fraction, so the overshoot never reaches the interpolation.
    /// </summary>
    float counter = 0; //Range is 0.0 to time + delay;
    /// <summary>
    /// Invoked with this component when Update carries the counter to the end, or from ForceEnd.
    /// </summary>
    Action<MonoBehaviour> doneAction;
    
    #region Interpolation
    /// <summary>
    /// This is an unclamped linear blend, so t outside 0..1 extrapolates: Interpolate(0, 10, 1.2)
    /// gives 12.
    /// </summary>
    public static float Interpolate(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    /// <summary>
    /// Blends each axis independently with the float overload, using the same t for all of them.
    /// </summary>
    public static Vector3 Interpolate(Vector3 a, Vector3 b, float t)
    {
        return new Vector3(
            Interpolate(a.x, b.x, t),
            Interpolate(a.y, b.y, t),
            Interpolate(a.z, b.z, t));
    }

    public static Vector2 Interpolate(Vector2 a, Vector2 b, float t)
    {
        return new Vector2(
            Interpolate(a.x, b.x, t),
            Interpolate(a.y, b.y, t));
    }

    /// <summary>
    /// ApplyValue calls this with the eased fraction and hands its result to HandleValue; Play and
    /// ForceEnd also pass start or end to HandleValue directly.
    /// </summary>
    protected abstract T InterpolateValue(T start, T end, float t);
    protected abstract void HandleValue(T newValue);
    #endregion
    
    /// <summary>
    /// Runs on every enable, so re-enabling a component with playOnEnable set restarts it from
    /// zero.
    /// </summary>
    void OnEnable()
    {
        if (playOnEnable)
        {
            Play();
        }
        else
        {
            // With the counter parked at the end, Update goes straight to OnPastTime and never
            // calls the done callback.
            counter = delay + time;
        }
    }

    public void Play(Action<MonoBehaviour> executeWhenDone = null, bool ignoreDelay = false)
    {
        // An existing callback is kept, so a later Play call cannot replace or clear it.
        if (doneAction == null)
        {
            doneAction = executeWhenDone;
        }

        // With delay 0.3 and ignoreDelay true, the counter starts at 0.3 and the first Update
        // already produces eased output.
        counter = ignoreDelay ? delay : 0;

        if (initializeToStart)
        {
            HandleValue(start);
        }
    }

    /// <summary>
    /// Writes end directly, bypassing easing, and parks the counter at the end so later Updates
    /// only call OnPastTime and do not fire the callback a second time.
    /// </summary>
    public void ForceEnd()
    {
        HandleValue(end);
        counter = delay + time;
        
        if (doneAction != null)
        {
            doneAction(this);
        }
    }

    #region Easing
    /// <summary>
    /// With t = 0.25, b = 0, c = 1 and d = 1, as ApplyValue calls it, this returns 0.25: the
    /// fraction unchanged.
    /// </summary>
    static float Linear(float t, float b, float c, float d) //t = time, b = start, c = change, d = duration
    {
        return c * (t / d) + b;
    }
    
    /// <summary>
    /// Any easeMode outside In, Out and InOut, and any easeType without a case, falls back to
    /// Linear. ApplyValue calls this every frame, so changing either field mid-animation switches
    /// the curve on the next frame.
    /// </summary>
    protected EaseFuntion GetFunction()
    {
        EaseFuntion functionToReturn;
        switch (easeType)
        {
            case EaseType.Quadratic:
            {
                switch (easeMode)
                {
                    case EaseMode.In:
                        functionToReturn = Ease.QuadEaseIn;
                        break;
                    case EaseMode.Out:
                        functionToReturn = Ease.QuadEaseOut;
                        break;
                    case EaseMode.InOut:
                        functionToReturn = Ease.QuadEaseInOut;
                        break;
                    default:
                        functionToReturn = Linear;
                        break;
                }
                break;            
            }
            case EaseType.Cubic:
            {
                switch (easeMode)
                {
                    case EaseMode.In:
                        functionToReturn = Ease.CubicEaseIn;
                        break;
                    case EaseMode.Out:
                        functionToReturn = Ease.CubicEaseOut;
                        break;
                    case EaseMode.InOut:
                        functionToReturn = Ease.CubicEaseInOut;
                        break;
                    default:
                        functionToReturn = Linear;
                        break;
                }
                break;            
            }
            case EaseType.Quartic:
            {
                switch (easeMode)
                {
                    case EaseMode.In:
                        functionToReturn = Ease.QuartEaseIn;
                        break;
                    case EaseMode.Out:
                        functionToReturn = Ease.QuartEaseOut;
                        break;
                    case EaseMode.InOut:
                        functionToReturn = Ease.QuartEaseInOut;
                        break;
                    default:
                        functionToReturn = Linear;
                        break;
                }
                break;            
            }
            case EaseType.Quintic:
            {
                switch (easeMode)
                {
                    case EaseMode.In:
                        functionToReturn = Ease.QuintEaseIn;
                        break;
                    case EaseMode.Out:
                        functionToReturn = Ease.QuintEaseOut;
                        break;
                    case EaseMode.InOut:
                        functionToReturn = Ease.QuintEaseInOut;
                        break;
                    default:
                        functionToReturn = Linear;
                        break;
                }
                break;            
            }
            case EaseType.Exponential:
            {
                switch (easeMode)
                {
                    case EaseMode.In:
                        functionToReturn = Ease.ExpoEaseIn;
                        break;
                    case EaseMode.Out:
                        functionToReturn = Ease.ExpoEaseOut;
                        break;
                    case EaseMode.InOut:
                        functionToReturn = Ease.ExpoEaseInOut;
                        break;
                    default:
                        functionToReturn = Linear;
                        break;
                }
                break;            
            }
            case EaseType.Circular:
            {
                switch (easeMode) //circular easing falls back to quad.
                {
                    case EaseMode.In:
                        functionToReturn = Ease.QuadEaseIn;
                        break;
                    case EaseMode.Out:
                        functionToReturn = Ease.QuadEaseOut;
                        break;
                    case EaseMode.InOut:
                        functionToReturn = Ease.QuadEaseInOut;
                        break;
                    default:
                        functionToReturn = Linear;
                        break;
                }
                break;            
            }
            case EaseType.Sine:
            {
                switch (easeMode)
                {
                    case EaseMode.In:
                        functionToReturn = Ease.SineEaseIn;
                        break;
                    case EaseMode.Out:
                        functionToReturn = Ease.SineEaseOut;
                        break;
                    case EaseMode.InOut:
                        functionToReturn = Ease.SineEaseInOut;
                        break;
                    default:
                        functionToReturn = Linear;
                        break;
                }
                break;            
            }
            case EaseType.OverAndBack:
            {
                switch (easeMode)
                {
                    case EaseMode.In:
                        functionToReturn = Ease.BackEaseIn;
                        break;
                    case EaseMode.Out:
                        functionToReturn = Ease.BackEaseOut;
                        break;
                    case EaseMode.InOut:
                        functionToReturn = Ease.BackEaseInOut;
                        break;
                    default:
                        functionToReturn = Linear;
                        break;
                }
                break;            
            }
            case EaseType.Elastic:
            {
                switch (easeMode)
                {
                    case EaseMode.In:
                        functionToReturn = Ease.ElasticEaseIn;
                        break;
                    case EaseMode.Out:
                        functionToReturn = Ease.ElasticEaseOut;
                        break;
                    case EaseMode.InOut:
                        functionToReturn = Ease.ElasticEaseInOut;
                        break;
                    default:
                        functionToReturn = Linear;
                        break;
                }
                break;            
            }
            case EaseType.Bouncy:
            {
                switch (easeMode)
                {
                    case EaseMode.In:
                        functionToReturn = Ease.BounceEaseIn;
                        break;
                    case EaseMode.Out:
                        functionToReturn = Ease.BounceEaseOut;
                        break;
                    case EaseMode.InOut:
                        functionToReturn = Ease.BounceEaseInOut;
                        break;
                    default:
                        functionToReturn = Linear;
                        break;
                }
                break;            
            }
            default:
            {
                functionToReturn = Linear;
                break;
            }
        }

        return functionToReturn;
    }

    void ApplyValue()
    {
        // Maps the counter to a fraction of the active window: with delay 0.2, time 0.5 and
        // counter 0.45 this gives (0.45 - 0.2) / 0.5 = 0.5.
        float easeT = Mathf.Clamp01((counter - delay) / time);
        // The easing function is called with start 0, change 1 and duration 1, so it returns an
        // eased fraction rather than a final value.
        easeT = GetFunction()(easeT, 0f, 1f, 1f);

        T newValue = InterpolateValue(start, end, easeT);
        HandleValue(newValue);
    }
    #endregion

    /// <summary>
    /// The counter advances only while the animation is unfinished. The callback fires on the
    /// single frame that carries the counter to delay + time, and every later frame goes to
    /// OnPastTime.
    /// </summary>
    void Update()
    {
        if (counter < delay + time)
        {
            counter += Time.deltaTime;
            // The frame that crosses delay applies a value immediately, using the part of the
            // delta that went past delay.
            if (counter >= delay)
            {
                ApplyValue();
            }
            else
            {
                OnBeforeTime();
            }
            // This check comes after ApplyValue, so the last eased value is already written when
            // the callback runs, even if the callback destroys the component.
            if (doneAction != null && counter >= delay + time)
            {
                doneAction(this);
            }
        }
        else
        {
            OnPastTime();
        }
    }

    /// <summary>
    /// OnBeforeTime runs on each frame of the delay. OnPastTime runs on each frame after finishing,
    /// including when playOnEnable is off.
    /// </summary>
    protected virtual void OnBeforeTime() {}
    protected virtual void OnPastTime() {}
}
