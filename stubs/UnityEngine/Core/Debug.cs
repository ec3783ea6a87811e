// Stand-in for UnityEngine.Debug (log lines written to the console): written from the callers in src/.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(System.Exception exception)
        {
            Engine.ReportException(exception);
        }
    }
}
