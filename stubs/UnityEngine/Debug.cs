// Stand-in for the Unity engine (UnityEngine): Debug — log lines to stdout (warnings, errors and exceptions to stderr)
// and to the callback set with Application.RegisterLogCallback.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Assert = 1; this stub has no such value.
    /// </summary>
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static partial class Debug
    {
        /// <summary>
        /// The context object is accepted but never used, whereas Unity uses it to point at that
        /// object in the console.
        /// </summary>
        internal static void Write(LogType type, object message, Object context, string stack = null)
        {
            string text = message == null ? "Null" : message.ToString();
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, stack ?? "", type);
        }
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception?.GetType().Name + ": " + exception?.Message, context, exception?.StackTrace);
    }
}
