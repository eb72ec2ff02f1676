// Stand-in for UnityEngine.Debug (engine host, not rebuilt): the console is standard output; errors
// are also kept in Stubs.Engine.Errors. This build counts as a development build.
using System;
using Stubs;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message)
        {
            Engine.Errors.Add(message + "");
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Engine.Errors.Add(exception.ToString());
            Console.WriteLine("Exception: " + exception);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
