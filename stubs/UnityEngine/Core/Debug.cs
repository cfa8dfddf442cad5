// Stand-in for UnityEngine (the Unity engine): Debug logging to standard output.
using System;
using System.Reflection;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static ILogger logger { get; } = new Logger();

        public static void Log(object message)
        {
            if (logger.logEnabled)
                Console.WriteLine(Text(message));
        }

        public static void LogWarning(object message)
        {
            if (logger.logEnabled)
                Console.WriteLine("Warning: " + Text(message));
        }

        /// <summary>
        /// Printed even when logEnabled is false, whereas Unity's logger then drops errors too.
        /// </summary>
        public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }

        /// <summary>
        /// Prints no stack trace, unlike Unity.
        /// </summary>
        public static void LogException(Exception exception)
        {
            MethodBase site = exception.TargetSite;
            Console.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message
                + (site == null ? "" : " (in " + site.DeclaringType?.Name + "." + site.Name + ")"));
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
