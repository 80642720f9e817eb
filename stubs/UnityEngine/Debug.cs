// Stand-in for Unity: Debug, writing to standard output.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Every line logged, for a host that reads the log back (stand-in only).</summary>
        public static event Action<string, LogType> Logged;

        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception exception) => Write(exception, LogType.Exception);

        static void Write(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.WriteLine($"[{Time.time,8:F2}] {prefix}{text}");
            Logged?.Invoke(text, type);
        }
    }
}
