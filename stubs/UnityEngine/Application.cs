// Stand-in for Unity: Application, PlayerPrefs (kept in a file under persistentDataPath), Screen, QualitySettings,
// Social (no platform is signed in), WWW (no network: fails at once) and the scene manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20
    }

    public enum SystemLanguage { English = 10 }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "SpaceDogs");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string version => "1.0";
        public static string bundleIdentifier => "com.spacedogs.game";
        /// <summary>The device's network state: none here unless the host says so (nothing goes to the network either way).</summary>
        public static NetworkReachability internetReachability { get; internal set; }
    }

    public static partial class EngineHost
    {
        /// <summary>Sets the device's network state that Application.internetReachability reports.</summary>
        public static void SetInternetReachability(NetworkReachability state) => Application.internetReachability = state;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => int.TryParse(GetString(key, null), out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static float GetFloat(string key, float defaultValue = 0f) =>
            float.TryParse(GetString(key, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        public static void Save() =>
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));

        /// <summary>Forgets what is in memory; the file is read again on next use.</summary>
        internal static void Reset() => values = null;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class QualitySettings
    {
        static int level = 2;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
    }

    /// <summary>Game-service reports: no platform is signed in here, so each report answers failure.</summary>
    public static class Social
    {
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
        public static void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
    }

    /// <summary>A web request: nothing goes to the network here, so it is done at once with an error.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
            Debug.LogWarning("WWW: no network, request failed: " + url);
        }
        public string url { get; }
        public string error => "Cannot connect to destination host (no network)";
        public string text => "";
        public override bool keepWaiting => false;
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        internal Scene(string name, int buildIndex, int handle) { this.name = name; this.buildIndex = buildIndex; this.handle = handle; }
        public string name { get; }
        public int buildIndex { get; }
        public int handle { get; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => EngineHost.ActiveScene;
        /// <summary>The scene is switched at the end of this frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) => EngineHost.RequestScene(sceneName);
        internal static void RaiseSceneLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>A game-service platform; the scripts only import this namespace.</summary>
    public interface ISocialPlatform { }
}

namespace UnityEngine.Assertions
{
    /// <summary>Unity's assertions; the scripts only import this namespace.</summary>
    public static class Assert { }
}
