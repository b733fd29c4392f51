/*
 * The game's log. Each call writes one line to the engine's log, formatted with string.Format only
 * when arguments are given, so a message holding braces is written as it is. The string
 * extensions let a format string log itself: "rows {0}".Debug(n).
 */
namespace Unity.Components.Logs
{
    public static class Log
    {
        public static void Debug(string format, params object[] args)
        {
            UnityEngine.Debug.Log(Format(format, args));
        }

        public static void Warning(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(Format(format, args));
        }

        public static void Error(string format, params object[] args)
        {
            UnityEngine.Debug.LogError(Format(format, args));
        }

        /// <summary>
        /// Reports data that the game cannot work with (a missing asset or setting).
        /// </summary>
        public static void DataAssert(string message)
        {
            UnityEngine.Debug.LogError("data: " + message);
        }

        static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
                return format;
            return string.Format(format, args);
        }
    }

    public static class LogExtensions
    {
        public static void Debug(this string format, params object[] args)
        {
            Log.Debug(format, args);
        }

        /// <summary>
        /// Same as Debug.
        /// </summary>
        public static void DebugS(this string format, params object[] args)
        {
            Log.Debug(format, args);
        }
    }
}
