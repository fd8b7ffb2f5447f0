// Stand-in for Unity: UnityEngine.Debug (prints to the console and raises Application.logMessageReceived).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild => true;

        /// <summary>
        /// Log and warning entries pass an empty stack trace to logMessageReceived, where Unity
        /// passes the calling stack.
        /// </summary>
        public static void Log(object message) => Write(LogType.Log, ToText(message), "");
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), "");
        public static void LogWarning(object message) => Write(LogType.Warning, ToText(message), "");
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), "");
        public static void LogError(object message) => Write(LogType.Error, ToText(message), Environment.StackTrace);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), Environment.StackTrace);
        /// <summary>
        /// The context object is ignored; Unity uses it to point at that object in the editor.
        /// </summary>
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogErrorFormat(format, args);

        public static void LogException(Exception exception) =>
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");

        static string ToText(object message) => message == null ? "Null" : message.ToString();

        static void Write(LogType type, string condition, string stackTrace)
        {
            if (type == LogType.Log) Console.Out.WriteLine(condition);
            else if (type == LogType.Warning) Console.Out.WriteLine("[Warning] " + condition);
            else Console.Error.WriteLine("[" + type + "] " + condition + (type == LogType.Exception ? "\n" + stackTrace : ""));
            Application.RaiseLog(condition, stackTrace, type);
        }
    }
}
