// Stand-in for UnityEngine.Debug: Log/LogWarning to standard output, LogError to standard error.
// Rich-text tags are printed as they are.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(Str(message)); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + Str(message)); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + Str(message)); }

        static string Str(object message) => message == null ? "Null" : message.ToString();
    }
}
