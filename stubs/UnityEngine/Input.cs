// Stand-in for UnityEngine.Input: the input devices. The stand-in has none: no key or button is ever
// down, there are no touches, the mouse rests at the lower left corner and the device lies still.
using System;

namespace UnityEngine
{
    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude => Quaternion.identity;
        public Vector3 rotationRate => Vector3.zero;
        public Vector3 rotationRateUnbiased => Vector3.zero;
        public Vector3 gravity => new Vector3(0f, -1f, 0f);
        public Vector3 userAcceleration => Vector3.zero;
        public float updateInterval { get; set; } = 0.0167f;
    }

    public enum DeviceOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        FaceUp = 5,
        FaceDown = 6,
    }

    public class Input
    {
        private static readonly Gyroscope sGyro = new Gyroscope();

        public static bool GetKey(KeyCode key) => false;
        /// <summary>
        /// An unknown key name gives false here, as do the other string overloads, where Unity
        /// throws an ArgumentException.
        /// </summary>
        public static bool GetKey(string name) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyDown(string name) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetKeyUp(string name) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;
        /// <summary>
        /// Any axis name gives 0 here, even one that is not set up (GetAxisRaw too), where Unity
        /// throws an ArgumentException.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;

        public static bool anyKey => false;
        public static bool anyKeyDown => false;
        public static string inputString => "";
        public static Vector3 mousePosition => Vector3.zero;
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static bool mousePresent => false;
        public static bool touchSupported => true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static Vector3 acceleration => new Vector3(0f, 0f, -1f);
        public static int accelerationEventCount => 0;
        public static Gyroscope gyro => sGyro;
        public static DeviceOrientation deviceOrientation => DeviceOrientation.LandscapeLeft;
        public static bool compensateSensors { get; set; } = true;
        public static string compositionString => "";
        public static Vector2 compositionCursorPos { get; set; }

        public static void ResetInputAxes() { }
    }
}
