/*
 * Tweens one float from from to to over duration seconds, advanced by calling Update once per
 * frame and dispatching COMPLETE when it finishes. A positive fuse delays the start and holds the
 * value at from while it counts down.
 */
using UnityEngine;

public class BasicTween : EventDispatcher
{
    private EaseFuntion _ease;
    private float _time, _from, _to, _duration, _fuse, _value, _range;
    private bool _complete;
    public BasicTween(float from, float to, float duration, EaseFuntion ease, float fuse = 0) 
    {
        Init(from, to, duration, ease, fuse);
    }
    public void Init(float from, float to, float duration, EaseFuntion ease, float fuse = 0)
    {
        _time = 0;
        _from = from;
        _to = to;
        _duration = duration;
        _value = _from;
        _fuse = fuse;
        _range = _to - _from;
        _ease = ease;
        _complete = false;
    }
    /// <summary>
    /// The fuse is not restored, so a tween whose fuse has already run out restarts without delay.
    /// </summary>
    public void Reset() 
    {
        _time = 0f;
        _value = _from;
        _complete = false;
    }
    public float Update()
    {
        if (_complete)
        {
            _value = to;
            return _value;
        }
        if (_fuse > 0) 
        {
            _fuse -= Time.deltaTime;
            _value = from;
            return _value;
        }
        
        // The ease is sampled at the time before this frame's delta is added, so the first active
        // frame uses time 0. With from 2, to 10 and an eased 0.5, the value is 0.5 * 8 + 2 = 6.
        float t = _ease(_time, 0, 1, _duration);
        _value = (t * _range) + from;
        
        _time += Time.deltaTime;
        if (_time >= _duration)
        {
            _value = to;
            _complete = true;
            DispatchEvent(COMPLETE);
        }
        return _value;
    }
    public float value
    {
        get { return _value; }
    }
    public float duration
    {
        get { return _duration; }
    }
    public float from
    {
        get { return _from; }
    }
    public float to
    {
        get { return _to; }
    }
    public bool HasStarted
    {
        get
        {
            if (_fuse > 0)
            {
                return false;
            }
            return true;
        }
    }
    public bool IsComplete
    {
        get
        {
            // Uses elapsed time rather than _complete; the two agree once Update has finished the
            // tween.
            if (_time >= _duration) 
            {
                return true;
            }
            return false;
        }
    }
}
