// Stands in for Unity's Time, Screen, Input, KeyCode, RuntimePlatform and Application.
using System;
using System.IO;
using UnityEngine.Host;

namespace UnityEngine
{
    // One engine clock: it moves only when the host runs a frame.
    public static class Time
    {
        public static float time { get { return (float)Engine.s_Time; } }
        public static float deltaTime { get { return Engine.s_Delta; } }
        public static float unscaledDeltaTime { get { return Engine.s_UnscaledDelta; } }
        public static float realtimeSinceStartup { get { return (float)Engine.s_RealTime; } }
        public static int frameCount { get { return Engine.s_Frame; } }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Screen
    {
        public static int width { get { return Engine.ScreenWidth; } }
        public static int height { get { return Engine.ScreenHeight; } }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.s_KeysDown.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return Engine.s_MouseUp.Contains(button); }
    }

    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        /// <summary>
        /// Always Android and never the editor, whatever machine runs it.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/'); } }
        public static string persistentDataPath
        {
            get
            {
                // Uses GAME_DATA_DIR or a folder under the home directory, not Unity's per-app
                // location, and creates it on each read.
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static void OpenURL(string url) { Engine.Log.WriteLine("OpenURL: " + url); }
        public static void Quit() { Engine.s_QuitRequested = true; Engine.Log.WriteLine("Application.Quit"); }
    }
}
