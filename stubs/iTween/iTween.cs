// Stand-in for iTween (the tweening library): each MoveTo/MoveBy/PunchScale/ValueTo adds an iTween
// component to the GameObject, which moves the asked values over game time on the frame loop
// (Update) and calls the onupdate/oncomplete callbacks, by method name on the target GameObject's
// behaviours (as SendMessage does) or as System.Action<object> delegates. Hash keys are read
// case-insensitively.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutQuad,
        easeOutQuart,
        easeOutExpo,
    }

    private enum Kind { MoveTo, MoveBy, PunchScale, ValueTo }

    // Live tweens, for StopByName.
    private static readonly List<iTween> s_Tweens = new List<iTween>();

    private Kind mKind;
    private Dictionary<string, object> mArgs;
    private string mName;
    private float mTime;
    private float mDelay;
    private EaseType mEase;
    private float mClock;
    private bool mStarted;
    private bool mDone;

    // Per-kind values: start and end (or amount), and the part of a MoveBy already applied.
    private Vector3 mStart;
    private Vector3 mEnd;
    private Vector3 mApplied;
    private bool mLocal;
    private bool[] mAxes;
    private Space mSpace = Space.Self;

    // ------------------------------------------------------------------ public API

    /// <summary>Builds an argument table from name, value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
            throw new ArgumentException("iTween.Hash needs an even number of arguments (name, value pairs)");
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Moves the object to the given x/y/z (world, or local with "islocal").</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.MoveTo);
    }

    /// <summary>Moves the object by "amount" (in its own space unless "space" says otherwise).</summary>
    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.MoveBy);
    }

    /// <summary>Shakes the scale by x/y/z (or "amount"), settling back to the original scale.</summary>
    public static void PunchScale(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.PunchScale);
    }

    /// <summary>Runs a float from "from" to "to", handing each value to "onupdate".</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.ValueTo);
    }

    /// <summary>Stops (without completing) every running tween with the given name.</summary>
    public static void StopByName(string name)
    {
        StopByName(null, name);
    }

    /// <summary>Stops (without completing) the running tweens with the given name on the object, or on any object when it is null.</summary>
    public static void StopByName(GameObject target, string name)
    {
        s_Tweens.RemoveAll(t => t == null);
        foreach (iTween tween in s_Tweens.ToArray())
        {
            if (tween == null || tween.mDone || tween.mName != name || (target != null && tween.gameObject != target))
                continue;
            tween.Finish();
        }
    }

    // ------------------------------------------------------------------ set-up

    private static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        if (target == null)
            throw new ArgumentNullException("target");
        var clean = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        if (args != null)
            foreach (DictionaryEntry entry in args)
                clean[entry.Key.ToString()] = entry.Value;

        iTween tween = target.AddComponent<iTween>();
        tween.mKind = kind;
        tween.mArgs = clean;
        tween.mName = clean.ContainsKey("name") ? Convert.ToString(clean["name"]) : null;
        tween.mTime = clean.ContainsKey("time") ? Convert.ToSingle(clean["time"]) : 1f;
        tween.mDelay = clean.ContainsKey("delay") ? Convert.ToSingle(clean["delay"]) : 0f;
        tween.mEase = ReadEase(clean);
        s_Tweens.Add(tween);
    }

    private static EaseType ReadEase(Dictionary<string, object> args)
    {
        object value;
        if (!args.TryGetValue("easetype", out value) || value == null)
            return EaseType.easeOutExpo;
        if (value is EaseType)
            return (EaseType)value;
        EaseType parsed;
        if (Enum.TryParse(value.ToString(), true, out parsed))
            return parsed;
        Debug.LogWarning("iTween: unknown easetype " + value + ", using linear");
        return EaseType.linear;
    }

    private float ReadFloat(string key, float fallback)
    {
        object value;
        return mArgs.TryGetValue(key, out value) && value != null ? Convert.ToSingle(value) : fallback;
    }

    // Values are taken when the tween starts (after its delay), as the object is then.
    private void Begin()
    {
        Transform t = transform;
        switch (mKind)
        {
            case Kind.MoveTo:
                mLocal = mArgs.ContainsKey("islocal") && Convert.ToBoolean(mArgs["islocal"]);
                mStart = mLocal ? t.localPosition : t.position;
                mEnd = new Vector3(ReadFloat("x", mStart.x), ReadFloat("y", mStart.y), ReadFloat("z", mStart.z));
                break;
            case Kind.MoveBy:
                mEnd = mArgs.ContainsKey("amount") ? (Vector3)mArgs["amount"]
                    : new Vector3(ReadFloat("x", 0f), ReadFloat("y", 0f), ReadFloat("z", 0f));
                if (mArgs.ContainsKey("space"))
                    mSpace = (Space)mArgs["space"];
                mApplied = Vector3.zero;
                break;
            case Kind.PunchScale:
                mStart = t.localScale;
                mEnd = mArgs.ContainsKey("amount") ? (Vector3)mArgs["amount"]
                    : new Vector3(ReadFloat("x", 0f), ReadFloat("y", 0f), ReadFloat("z", 0f));
                mAxes = new[] { mEnd.x != 0f, mEnd.y != 0f, mEnd.z != 0f };
                break;
            case Kind.ValueTo:
                mStart = new Vector3(ReadFloat("from", 0f), 0f, 0f);
                mEnd = new Vector3(ReadFloat("to", 0f), 0f, 0f);
                break;
        }
    }

    // ------------------------------------------------------------------ frame loop

    private void Update()
    {
        if (mDone)
            return;
        mClock += Time.deltaTime;
        if (mClock < mDelay)
            return;
        if (!mStarted)
        {
            mStarted = true;
            Begin();
        }

        float percentage = mTime > 0f ? Mathf.Clamp01((mClock - mDelay) / mTime) : 1f;
        object value = Apply(percentage);
        CallBack("onupdate", value);
        if (percentage >= 1f)
        {
            Finish();
            CallBack("oncomplete", null);
        }
    }

    // Sets the tweened values for the percentage; returns the value handed to onupdate.
    private object Apply(float percentage)
    {
        Transform t = transform;
        switch (mKind)
        {
            case Kind.MoveTo:
            {
                Vector3 p = percentage >= 1f ? mEnd : new Vector3(Ease(mStart.x, mEnd.x, percentage), Ease(mStart.y, mEnd.y, percentage), Ease(mStart.z, mEnd.z, percentage));
                if (mLocal)
                    t.localPosition = p;
                else
                    t.position = p;
                return null;
            }
            case Kind.MoveBy:
            {
                Vector3 done = percentage >= 1f ? mEnd : new Vector3(Ease(0f, mEnd.x, percentage), Ease(0f, mEnd.y, percentage), Ease(0f, mEnd.z, percentage));
                t.Translate(done - mApplied, mSpace);
                mApplied = done;
                return null;
            }
            case Kind.PunchScale:
            {
                Vector3 s = mStart;
                if (mAxes[0]) s.x += Punch(mEnd.x, percentage);
                if (mAxes[1]) s.y += Punch(mEnd.y, percentage);
                if (mAxes[2]) s.z += Punch(mEnd.z, percentage);
                t.localScale = s;
                return null;
            }
            default:
                return percentage >= 1f ? mEnd.x : Ease(mStart.x, mEnd.x, percentage);
        }
    }

    private float Ease(float start, float end, float t)
    {
        float d = end - start;
        switch (mEase)
        {
            case EaseType.linear: return start + d * t;
            case EaseType.easeOutQuad: return start - d * t * (t - 2f);
            case EaseType.easeOutQuart: t -= 1f; return start - d * (t * t * t * t - 1f);
            default: return start + d * (1f - Mathf.Pow(2f, -10f * t));
        }
    }

    // A shake that decays to nothing: amplitude * 2^(-10t) * sin(2 pi t / 0.3), 0 at both ends.
    private static float Punch(float amplitude, float t)
    {
        if (t <= 0f || t >= 1f)
            return 0f;
        const float period = 0.3f;
        return amplitude * Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * 2f * Mathf.PI / period);
    }

    // ------------------------------------------------------------------ end and callbacks

    private void Finish()
    {
        mDone = true;
        s_Tweens.Remove(this);
        Destroy(this);
    }

    private void OnDestroy()
    {
        s_Tweens.Remove(this);
    }

    // Calls "onupdate"/"oncomplete": a delegate gets the value; a method name is called on every
    // behaviour of the "...target" GameObject (default: the tweened one) that has such a method.
    private void CallBack(string key, object value)
    {
        object callback;
        if (!mArgs.TryGetValue(key, out callback) || callback == null)
            return;

        object argument = value;
        object given;
        if (argument == null && mArgs.TryGetValue(key + "params", out given))
            argument = given;

        var action = callback as Action<object>;
        if (action != null)
        {
            action(argument);
            return;
        }

        object targetValue;
        GameObject target = mArgs.TryGetValue(key + "target", out targetValue) && targetValue is GameObject
            ? (GameObject)targetValue : gameObject;
        if (target == null)
            return;
        SendByName(target, callback.ToString(), argument);
    }

    private static void SendByName(GameObject target, string methodName, object argument)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
        {
            if (behaviour == null)
                continue;
            for (Type type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = FindMethod(type, methodName, argument, flags | BindingFlags.DeclaredOnly);
                if (method == null)
                    continue;
                method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
                break;
            }
        }
    }

    private static MethodInfo FindMethod(Type type, string name, object argument, BindingFlags flags)
    {
        MethodInfo withoutParameters = null;
        foreach (MethodInfo method in type.GetMethods(flags))
        {
            if (method.Name != name)
                continue;
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == 1 && (argument == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(argument)))
                return method;
            if (parameters.Length == 0)
                withoutParameters = method;
        }
        return withoutParameters;
    }
}
