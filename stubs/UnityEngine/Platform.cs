// Stand-in for UnityEngine's platform classes (not Unity's code): Debug (quiet unless UNITY_LOG=1),
// Random, Application, Screen, SystemInfo, Input (nothing pressed unless the host sets it), the attributes the
// scripts carry, and the enums they name.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly bool verbose = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";

        static void Write(LogType type, object message, string stack = "")
        {
            var text = message?.ToString() ?? "Null";
            Application.RaiseLog(text, stack, type);
            if (!verbose) return;
            var w = type == LogType.Log ? Console.Out : Console.Error;
            w.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace);
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>
        /// Never returns max, since NextDouble stays below 1, whereas Unity's float Range includes
        /// max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1, IPhonePlayer = 8, Android = 11
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Every Debug message (shown or not) and every exception caught in a script's message goes here.
        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string text, string stack, LogType type) => logMessageReceived?.Invoke(text, stack, type);

        /// <summary>
        /// Android by default and settable, whereas Unity's is read-only and reports the running
        /// platform.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.game.client";
        [Obsolete] public static string bundleIdentifier => identifier;
        public static int targetFrameRate { get; set; } = -1;

        [Obsolete] public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;

        /// <summary>
        /// Only prints the URL, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL " + url);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; } = -2;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed strings, not read from the machine as in Unity.
        /// </summary>
        public static string deviceModel => "PC";
        public static string operatingSystem => "Android OS 9";

        static string deviceId;

        // A stable id: taken from UNITY_DEVICE_ID, else made once and kept in the data folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId != null) return deviceId;
                deviceId = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
                if (!string.IsNullOrEmpty(deviceId)) return deviceId;
                var folder = Engine.DataFolder;
                var file = folder != null ? Path.Combine(folder, "device_id.txt") : null;
                if (file != null && File.Exists(file)) deviceId = File.ReadAllText(file).Trim();
                if (string.IsNullOrEmpty(deviceId))
                {
                    deviceId = Guid.NewGuid().ToString("N");
                    if (file != null)
                    {
                        Directory.CreateDirectory(folder);
                        File.WriteAllText(file, deviceId);
                    }
                }
                return deviceId;
            }
        }
    }

    // Nothing is pressed unless the host says so through the settable members.
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static bool anyKey { get; set; }
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<string> ButtonsDown = new HashSet<string>();

        /// <summary>
        /// True as long as the key stays in KeysDown, not only in the frame it went down as in
        /// Unity.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static bool GetButtonDown(string buttonName) => ButtonsDown.Contains(buttonName);
    }

    public enum KeyCode { Return = 13 }

    // ---- attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}
