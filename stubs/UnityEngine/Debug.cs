// Stand-in for UnityEngine.Debug: log messages go to the console (errors and exceptions to stderr).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>The stand-in is a release player: debug-only buttons and cheats stay hidden.</summary>
        public static bool isDebugBuild
        {
            // Fixed false in this stub; Unity returns true in the editor and in development
            // builds.
            get { return false; }
        }

        public static void Log(object message) { Write(Console.Out, "", message); }
        /// <summary>
        /// The context is dropped here; Unity uses it to highlight that object from the console in
        /// the editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { LogFormat(format, args); }

        public static void LogWarning(object message) { Write(Console.Out, "Warning: ", message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarningFormat(format, args); }

        public static void LogError(object message) { Write(Console.Error, "Error: ", message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogErrorFormat(format, args); }

        public static void LogException(Exception exception) { Write(Console.Error, "Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        /// <summary>
        /// Failures are logged as plain errors here; Unity logs them with its Assert log type and
        /// strips these calls from builds without UNITY_ASSERTIONS.
        /// </summary>
        public static void Assert(bool condition)
        {
            if (!condition) LogError("Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) LogError("Assertion failed: " + message);
        }

        public static void AssertFormat(bool condition, string format, params object[] args)
        {
            if (!condition) LogError("Assertion failed: " + string.Format(format, args));
        }

        // Nothing is drawn in the stand-in.
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        private static void Write(System.IO.TextWriter to, string prefix, object message)
        {
            lock (typeof(Debug))
            {
                to.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
            }
        }
    }
}
