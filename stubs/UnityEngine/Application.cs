// Stand-in for Unity's Application: version, data folders, Quit (ends the host loop).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// Fixed here; Unity returns the version set in the project's Player Settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static bool isPlaying { get { return true; } }
        public static ThreadPriority backgroundLoadingPriority { get; set; }
        public static string dataPath { get { return Directory.GetCurrentDirectory(); } }

        public static string persistentDataPath
        {
            get
            {
                string path = Engine.dataFolder ?? Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() { Engine.quitRequested = true; }

        // No browser here: the address is printed.
        public static void OpenURL(string url) { Console.Out.WriteLine("Open URL: " + url); }
    }

    public enum ThreadPriority { Low, BelowNormal, Normal, High }
}
