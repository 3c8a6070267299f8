// Stand-in for the engine's Debug, Screen, Cursor and Application: console logging and host-set device state.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// <summary>The host sets the screen size here.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
    }

    public static class Application
    {
        private static string _persistentDataPath;

        /// <summary>Host-settable; defaults to a folder under the temp directory.</summary>
        public static string persistentDataPath
        {
            get => _persistentDataPath ?? (_persistentDataPath = Path.Combine(Path.GetTempPath(), "engine-persistent"));
            set => _persistentDataPath = value;
        }

        /// <summary>Host-settable.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
        public static bool isPlaying => true;

        /// <summary>Set by Quit, so the host can see it was asked to close.</summary>
        public static bool QuitCalled { get; set; }
        /// <summary>Every url OpenURL was given, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void Quit() => QuitCalled = true;
        public static void OpenURL(string url) => OpenedUrls.Add(url);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Host.OnReset(() =>
        {
            QuitCalled = false;
            OpenedUrls.Clear();
            platform = RuntimePlatform.WindowsEditor;
            Screen.SetResolution(1920, 1080, true);
            Cursor.visible = true;
        });
    }
}
