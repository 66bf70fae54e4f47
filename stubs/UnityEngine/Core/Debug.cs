// Stand-in for part of the Unity engine: UnityEngine.Debug, writing to standard error.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(ToText(message));
        }

        /// <summary>
        /// Unity records warnings and errors as log types; this stub only adds a text prefix on
        /// standard error.
        /// </summary>
        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + ToText(message));
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + ToText(message));
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }

        static string ToText(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
