// Stand-in for UnityEngine.Application: data folders under the run directory, log callbacks, OpenURL and Quit.
using System.IO;
using System.Threading;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static LogCallback s_LogCallback;
        private static Thread s_MainThread;

        static Application()
        {
            // As in Unity, the callback hears only what the main thread (the one that registered it) logs.
            Debug.LogMessage += (condition, stackTrace, type) => { if (Thread.CurrentThread == s_MainThread) s_LogCallback?.Invoke(condition, stackTrace, type); };
        }

        public static string dataPath { get { return Folder("Data"); } }
        public static string persistentDataPath { get { return Folder("PersistentData"); } }

        private static string Folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Directory.GetCurrentDirectory(), name)).FullName;
        }

        /// <summary>Makes the handler the one that receives the main thread's log messages (null removes it).</summary>
        public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; s_MainThread = Thread.CurrentThread; }

        public static void OpenURL(string url) { System.Console.WriteLine("OpenURL: " + url); }

        public static void Quit() { EngineLoop.QuitRequested = true; }
    }
}
