// Stand-in for Unity's UnityEngine.Debug: prints to the console and raises
// Application.logMessageReceived, as the player's log does.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        /// <summary>
        /// The context object is ignored here; Unity uses it to highlight that object from the
        /// console entry.
        /// </summary>
        public static void Log(object message, Object context) { Write(message, LogType.Log); }
        public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args), LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogWarning(object message, Object context) { Write(message, LogType.Warning); }
        public static void LogWarningFormat(string format, params object[] args) { Write(string.Format(format, args), LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogError(object message, Object context) { Write(message, LogType.Error); }
        public static void LogErrorFormat(string format, params object[] args) { Write(string.Format(format, args), LogType.Error); }
        public static void LogException(Exception exception) { Write(exception, LogType.Exception); }
        /// <summary>
        /// Nothing is drawn here, unlike Unity, which shows these lines and rays in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, type == LogType.Exception ? message.ToString() : string.Empty, type);
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }
}
