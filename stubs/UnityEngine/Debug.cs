// Stand-in for UnityEngine.Debug: logs print to the console and reach the log callbacks.
namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>Where the engine hands every log line (Application's log callbacks).</summary>
        public static event System.Action<string, string, LogType> LogMessage;

        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args), LogType.Log); }
        public static void LogException(System.Exception exception) { Write(exception.ToString(), LogType.Exception); }

        private static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            // Log and Warning lines pass an empty stack trace to LogMessage; Unity's log callbacks
            // by default receive a script stack trace for these too.
            string stackTrace = type == LogType.Error || type == LogType.Exception ? System.Environment.StackTrace : "";
            (type == LogType.Log ? System.Console.Out : System.Console.Error).WriteLine(type == LogType.Log ? text : type + ": " + text);
            LogMessage?.Invoke(text, stackTrace, type);
        }
    }
}
