// Stand-in for UnityEngine's static services (Time, Input, Debug, Application, Cursor, Screen,
// QualitySettings, PlayerPrefs, RenderSettings), its attributes and AnimationCurve, written from
// Unity's documented behaviour.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponentAttribute : Attribute
    {
        internal readonly Type[] types;
        /// <summary>
        /// Only one required type can be given here, while Unity's attribute also has constructors
        /// that take two or three types.
        /// </summary>
        public RequireComponentAttribute(Type type) { types = new[] { type }; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeFieldAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName; }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }

    public static class Time
    {
        internal const float frameTime = 1f / 60f;
        internal static bool inFixedStep;
        private static float scaledDelta;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }

        /// <summary>
        /// Every frame lasts exactly 1/60 s of unscaled time, unlike Unity, which measures the real
        /// frame time. With timeScale 0.5, deltaTime is 1/120 and time gains that much each frame.
        /// </summary>
        internal static void BeginFrame()
        {
            unscaledDeltaTime = frameTime;
            scaledDelta = frameTime * timeScale;
            time += scaledDelta;
            timeSinceLevelLoad += scaledDelta;
            frameCount++;
        }

        internal static void ResetClock()
        {
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            scaledDelta = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            timeSinceLevelLoad = 0f;
            frameCount = 0;
        }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pendingDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pendingUp = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool anyKey { get { return held.Count > 0; } }
        public static bool anyKeyDown { get { return down.Count > 0; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        /// <summary>
        /// The value the host set comes back unsmoothed, and an unknown axis gives 0. Unity instead
        /// applies the Input Manager's sensitivity and gravity, and throws for an axis that is not
        /// set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            return axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        internal static void Press(KeyCode key)
        {
            if (held.Add(key)) pendingDown.Add(key);
        }

        internal static void Release(KeyCode key)
        {
            if (held.Remove(key)) pendingUp.Add(key);
        }

        internal static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            down.UnionWith(pendingDown);
            up.UnionWith(pendingUp);
            pendingDown.Clear();
            pendingUp.Clear();
        }

        internal static void ResetAll()
        {
            held.Clear();
            pendingDown.Clear();
            pendingUp.Clear();
            down.Clear();
            up.Clear();
            axes.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.log(Convert.ToString(message, CultureInfo.InvariantCulture)); }
        public static void LogWarning(object message) { Host.log("Warning: " + message); }
        public static void LogError(object message) { Host.log("Error: " + message); }
        public static void LogException(Exception exception) { Host.log("Exception: " + exception); }
    }

    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        internal static string dataPathOverride;

        public static string persistentDataPath
        {
            // This is the host's override or a folder under the system temp path, not Unity's
            // folder built from the company and product names.
            get { return dataPathOverride ?? Path.Combine(Path.GetTempPath(), "game-data"); }
        }

        /// <summary>The OS culture's language; the invariant culture counts as English.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only twelve language codes are recognised and any other culture gives Unknown,
                // whereas Unity names many more languages.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "en": case "iv": return SystemLanguage.English;
                    case "de": return SystemLanguage.German;
                    case "fr": return SystemLanguage.French;
                    case "es": return SystemLanguage.Spanish;
                    case "it": return SystemLanguage.Italian;
                    case "nl": return SystemLanguage.Dutch;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "ja": return SystemLanguage.Japanese;
                    case "zh": return SystemLanguage.Chinese;
                    case "pl": return SystemLanguage.Polish;
                    case "sv": return SystemLanguage.Swedish;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>
        /// Quit only sets a flag, which stops Host.Run before its next frame, and OpenURL only logs
        /// the address instead of opening it.
        /// </summary>
        public static void Quit() { Host.quitRequested = true; }
        public static void OpenURL(string url) { Host.log("OpenURL: " + url); }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState = CursorLockMode.None;
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public static class Screen
    {
        /// <summary>The display modes the monitor offers; the host may replace them.</summary>
        public static Resolution[] resolutions;
        public static Resolution currentResolution;
        public static bool fullScreen;
        public static int width { get; private set; }
        public static int height { get; private set; }

        static Screen() { ResetScreen(); }

        internal static void ResetScreen()
        {
            resolutions = new[]
            {
                Mode(1280, 720, 60), Mode(1280, 720, 144), Mode(1920, 1080, 60), Mode(1920, 1080, 144), Mode(2560, 1440, 60)
            };
            currentResolution = Mode(1920, 1080, 60);
            fullScreen = false;
            width = 640;
            height = 480;
        }

        private static Resolution Mode(int w, int h, int rate) { return new Resolution { width = w, height = h, refreshRate = rate }; }

        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }
        /// <summary>
        /// The new size applies at once, while Unity applies a resolution change at the end of the
        /// current frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
            if (fullscreen)
            {
                currentResolution = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : currentResolution.refreshRate };
            }
            else if (preferredRefreshRate > 0)
            {
                currentResolution.refreshRate = preferredRefreshRate;
            }
        }
    }

    public static class QualitySettings
    {
        public static string[] names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private static int level = 5;

        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        /// <summary>
        /// applyExpensiveChanges is ignored; only the clamped index is stored.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
    }

    public static class RenderSettings
    {
        public static float fogDensity = 0.01f;
    }

    /// <summary>Kept as "key=type:value" lines in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        internal static void Reload() { values = null; }

        private static Dictionary<string, string> Values()
        {
            if (values != null && loadedFrom == FilePath) return values;
            values = new Dictionary<string, string>();
            loadedFrom = FilePath;
            if (File.Exists(FilePath))
            {
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0) values[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
                }
            }
            return values;
        }

        private static void Set(string key, string value)
        {
            Values()[key] = value;
            // Every set writes the whole file at once, whereas Unity keeps changes in memory until
            // Save or quit.
            Save();
        }

        private static string Get(string key, string type)
        {
            string v;
            if (Values().TryGetValue(key, out v) && v.StartsWith(type + ":")) return v.Substring(type.Length + 1);
            return null;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var lines = new List<string>();
            foreach (var e in Values()) lines.Add(Uri.EscapeDataString(e.Key) + "=" + Uri.EscapeDataString(e.Value));
            File.WriteAllLines(FilePath, lines);
        }

        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
        public static int GetInt(string key, int defaultValue) { string v = Get(key, "i"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>A curve through its keys, linear between them and flat beyond the ends.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = (Keyframe[])keys.Clone();
            Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>
        /// Keys are joined by straight lines and tangents are ignored, unlike Unity's Hermite
        /// curves. For example, keys (0,0) and (2,4) give 1 at time 0.5, and the end values hold
        /// outside the key range.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1];
                    Keyframe b = keys[i];
                    float span = b.time - a.time;
                    return span <= 0f ? b.value : Mathf.Lerp(a.value, b.value, (time - a.time) / span);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Host.RequestScene(sceneBuildIndex); }
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
        /// <summary>
        /// The mode is ignored, so every load replaces the current scene.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Host.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Host.SceneName(Host.activeSceneIndex) }; }
    }
}
