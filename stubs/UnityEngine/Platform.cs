// Stand-in for Unity's platform services: Time, Input, Application, Screen, SystemInfo, PlayerPrefs,
// Debug, Resources, Random, the clipboard (GUIUtility) and the Android bridge type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class GUIUtility
    {
        /// <summary>The system clipboard: Engine.Clipboard.</summary>
        public static string systemCopyBuffer
        {
            get { return Engine.Clipboard; }
            set { Engine.Copy(value); }
        }
    }

    public sealed class Time
    {
        internal static double now;

        public static float deltaTime { get; internal set; }

        public static float time
        {
            get { return (float)now; }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
    }

    public sealed class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }
    }

    public enum SystemLanguage
    {
        English,
        French,
        German,
        Russian,
        Spanish,
    }

    public sealed class Application
    {
        public static void Quit()
        {
            // Only raises a flag for the host; in Unity a built player exits.
            Engine.QuitRequested = true;
        }

        public static string persistentDataPath
        {
            get { return Engine.DataPath; }
        }

        /// <summary>From the NARDI_LANGUAGE setting (a SystemLanguage name), English by default.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                return Enum.TryParse(Environment.GetEnvironmentVariable("NARDI_LANGUAGE"), true, out SystemLanguage l) ? l : SystemLanguage.English;
            }
        }

        /// <summary>Reachable unless the host turned it off (Engine.Reachable).</summary>
        public static NetworkReachability internetReachability
        {
            get { return Engine.Reachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public sealed class Screen
    {
        /// <summary>
        /// Settable here; in Unity, Screen.width and Screen.height are read-only and report the
        /// real window size.
        /// </summary>
        public static int width { get; set; } = 1280;

        public static int height { get; set; } = 720;

        public static int sleepTimeout { get; set; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public sealed class SystemInfo
    {
        public static string deviceModel
        {
            get { return string.IsNullOrEmpty(Environment.MachineName) ? "PC" : Environment.MachineName; }
        }
    }

    /// <summary>Kept in Engine.DataPath/playerprefs.json: read on first use, written by Save().</summary>
    public sealed class PlayerPrefs
    {
        sealed class Data
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Data data;

        static string FilePath
        {
            get { return Path.Combine(Engine.DataPath, "playerprefs.json"); }
        }

        static Data Prefs
        {
            get
            {
                return data ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath)) : new Data();
            }
        }

        internal static void Unload()
        {
            data = null;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Prefs.ints.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Prefs.strings.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            Prefs.ints[key] = value;
        }

        public static void SetString(string key, string value)
        {
            DeleteKey(key);
            Prefs.strings[key] = value;
        }

        public static void DeleteKey(string key)
        {
            Prefs.ints.Remove(key);
            Prefs.strings.Remove(key);
        }

        public static void DeleteAll()
        {
            data = new Data();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }
    }

    public sealed class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Out.WriteLine("ERROR: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Out.WriteLine("ERROR: " + exception);
        }
    }

    /// <summary>Returns what Engine.AddResource registered.</summary>
    public sealed class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return Engine.Load(path, systemTypeInstance);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded; in Unity this frees unreferenced assets in the background.
            return new AsyncOperation();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone
        {
            get { return true; }
        }
    }

    public sealed class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>An int from min (inclusive) to max (exclusive).</summary>
        public static int Range(int min, int max)
        {
            // Throws when min is greater than max, where Unity does not throw; equal bounds give
            // min in both.
            return random.Next(min, max);
        }
    }

    public class AndroidJavaObject
    {
    }
}
