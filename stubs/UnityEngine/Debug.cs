// Stands in for UnityEngine.Debug: every message goes to Engine.Log.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
    public static class Debug
    {
        // The host runs the game as a development build, as the editor does.
        public static bool isDebugBuild { get { return true; } }
        static void Write(string kind, object message) { Engine.Log.WriteLine(kind + message); }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        // Pauses the editor in Unity; a player has nothing to pause.
        public static void DebugBreak() { }
        static void LogPlayerBuildError(string message, string file, int line, int column)
        {
            Write("Error: ", message + " (at " + file + ":" + line + ")");
        }
    }
}
