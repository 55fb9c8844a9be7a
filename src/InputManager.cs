using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Touch input for the 3D screens: whether a finger (or the mouse) is down, where it went down,
/// how far it moved, and taps and sideways swipes sent to the handlers registered for them, and
/// the device tilt (accelerometer; the arrow keys tilt too). Lazily created singleton;
/// PlatformCore initializes and updates it.
/// </summary>
public class InputManager
{
    public enum InputEventType
    {
        TAPPED,
        SWIPEDLEFT,
        SWIPEDRIGHT,
    }

    public delegate void InputEventHandler(Vector2 position);

    // A release within this time and distance (in pixels) is a tap; a sideways move of at least
    // the swipe distance is a swipe.
    private const float k_TapMaxTime = 0.3f;
    private const float k_TapMaxDistance = 20.0f;
    private const float k_SwipeMinDistance = 60.0f;
    // How far an arrow key tilts the device.
    private const float k_KeyTilt = 0.5f;

    private static InputManager s_Instance;

    private Dictionary<InputEventType, List<InputEventHandler>> mHandlers;
    private bool mTouchActive;
    private float mTouchTime;
    private Vector2 mPressedLocation;
    private Vector2 mLastLocation;
    private Vector2 mAxisDelta;
    private Vector2 mAccel;

    public static InputManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new InputManager();

            return s_Instance;
        }
    }

    public bool Initialize()
    {
        mHandlers = new Dictionary<InputEventType, List<InputEventHandler>>();
        mTouchActive = false;
        mAxisDelta = Vector2.zero;
        mAccel = Vector2.zero;
        return true;
    }

    public void AddEventHandler(InputEventType type, InputEventHandler handler)
    {
        if (mHandlers == null)
            Initialize();

        List<InputEventHandler> handlers;
        if (!mHandlers.TryGetValue(type, out handlers))
        {
            handlers = new List<InputEventHandler>();
            mHandlers.Add(type, handlers);
        }
        if (!handlers.Contains(handler))
            handlers.Add(handler);
    }

    /// <summary>
    /// Removes handler from every event it was added for.
    /// </summary>
    public void RemoveEventHandler(InputEventHandler handler)
    {
        if (mHandlers == null)
            return;

        foreach (List<InputEventHandler> handlers in mHandlers.Values)
            handlers.Remove(handler);
    }

    public bool IsTouchActive()
    {
        return mTouchActive;
    }

    /// <summary>
    /// Where the current (or last) touch went down, in screen pixels.
    /// </summary>
    public Vector2 GetPressedLocation()
    {
        return mPressedLocation;
    }

    /// <summary>
    /// How far the touch moved this frame.
    /// </summary>
    public Vector2 GetAxisDelta()
    {
        return mAxisDelta;
    }

    /// <summary>
    /// How far the touch is from where it went down.
    /// </summary>
    public Vector2 GetAxisDeltaSincePressed()
    {
        return mLastLocation - mPressedLocation;
    }

    /// <summary>
    /// The device tilt: x left/right, y forward/back, each -1..1.
    /// </summary>
    public Vector2 GetAccel()
    {
        return mAccel;
    }

    public void Update(float dTime)
    {
        UpdateTilt();

        bool down = Input.touchCount > 0;
        Vector2 location = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        if (down && !mTouchActive)
        {
            mTouchActive = true;
            mTouchTime = 0.0f;
            mPressedLocation = location;
            mLastLocation = location;
            mAxisDelta = Vector2.zero;
        }
        else if (down)
        {
            mTouchTime += dTime;
            mAxisDelta = location - mLastLocation;
            mLastLocation = location;
        }
        else if (mTouchActive)
        {
            mTouchActive = false;
            mAxisDelta = Vector2.zero;
            Released(mLastLocation);
        }
        else
        {
            mAxisDelta = Vector2.zero;
        }
    }

    private void Released(Vector2 location)
    {
        Vector2 moved = location - mPressedLocation;

        if (mTouchTime <= k_TapMaxTime && moved.magnitude <= k_TapMaxDistance)
        {
            Dispatch(InputEventType.TAPPED, location);
        }
        else if (Mathf.Abs(moved.x) >= k_SwipeMinDistance && Mathf.Abs(moved.x) > Mathf.Abs(moved.y))
        {
            Dispatch(moved.x < 0.0f ? InputEventType.SWIPEDLEFT : InputEventType.SWIPEDRIGHT, location);
        }
    }

    private void UpdateTilt()
    {
        float x = 0.0f;
        if (Input.GetKey(KeyCode.LeftArrow))
            x -= k_KeyTilt;
        if (Input.GetKey(KeyCode.RightArrow))
            x += k_KeyTilt;
        Vector3 acceleration = Input.acceleration;
        mAccel = new Vector2(Mathf.Clamp(acceleration.x + x, -1.0f, 1.0f), Mathf.Clamp(acceleration.y, -1.0f, 1.0f));
    }

    private void Dispatch(InputEventType type, Vector2 location)
    {
        if (mHandlers == null)
            return;

        List<InputEventHandler> handlers;
        if (mHandlers.TryGetValue(type, out handlers))
        {
            // A handler may remove itself while being told.
            InputEventHandler[] copy = handlers.ToArray();
            for (int i = 0; i < copy.Length; i++)
                copy[i](location);
        }
    }
}
