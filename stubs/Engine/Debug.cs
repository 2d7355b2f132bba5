// Stand-in for UnityEngine.Debug: Log/LogWarning to standard output, LogError/LogException to standard error.
// Rich-text tags are printed as they are. Host-side: Muted = true silences everything.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Host-side switch: no output while true.</summary>
        public static bool Muted { get; set; }

        public static void Log(object message) { if (!Muted) Console.WriteLine(Str(message)); }
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) { if (!Muted) Console.WriteLine("Warning: " + Str(message)); }
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) { if (!Muted) Console.Error.WriteLine("Error: " + Str(message)); }
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) { if (!Muted) Console.Error.WriteLine("Exception: " + exception); }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }

        static string Str(object message) => message == null ? "Null" : message.ToString();
    }
}
