// Stand-in for the Unity engine's player services: Time, Application, PlayerPrefs, Resources, Screen, Camera,
// Input, Debug, GUI, SceneManager and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            time = deltaTime = unscaledDeltaTime = unscaledTime = 0;
            frameCount = 0;
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string english = CultureInfo.CurrentUICulture.IsNeutralCulture || CultureInfo.CurrentUICulture.Parent == CultureInfo.InvariantCulture
                    ? CultureInfo.CurrentUICulture.EnglishName : CultureInfo.CurrentUICulture.Parent.EnglishName;
                if (english.StartsWith("Norwegian")) return SystemLanguage.Norwegian;
                return Enum.TryParse(english.Split(' ')[0], out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// Only records the URL in the host's list; Unity opens it in the browser or the app
        /// registered for it.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.OpenedUrls.Add(url);

        /// <summary>
        /// Only raises a flag for the host; Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        /// <summary>
        /// Each set or delete writes the whole file at once, whereas Unity keeps changes in memory
        /// until PlayerPrefs.Save or quit.
        /// </summary>
        static void Store(string key, string value)
        {
            Values[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        static string Read(string key, char kind) => Values.TryGetValue(key, out string v) && v[0] == kind ? v.Substring(2) : null;

        public static void SetInt(string key, int value) => Store(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        public static int GetInt(string key, int defaultValue = 0) => Read(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetString(string key, string value) => Store(key, "s:" + value);
        public static string GetString(string key, string defaultValue = "") => Read(key, 's') ?? defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        // Host side: forget the in-memory copy so the next read comes from the file, as after a restart.
        public static void Reload() => values = null;
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
            if (file == null) return null;
            byte[] bytes = File.ReadAllBytes(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Object asset;
            // Only png and jpg become textures, and every other file becomes a TextAsset, whereas
            // Unity returns the imported asset of whatever type it is.
            if (ext == ".png" || ext == ".jpg")
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(bytes);
                asset = texture;
            }
            else asset = new TextAsset(bytes);
            asset.name = Path.GetFileName(path);
            return asset;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class Screen
    {
        /// <summary>
        /// A 1080 by 1920 portrait screen that code may set, whereas Unity's width and height are
        /// read-only and report the real display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        /// <summary>
        /// Works as if every camera were orthographic and unrotated; Unity's version also handles
        /// perspective projection and the camera's rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float halfHeight = orthographicSize, halfWidth = orthographicSize * Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * halfWidth, c.y + (p.y / Screen.height * 2 - 1) * halfHeight, c.z + p.z);
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319
    }

    public static class Input
    {
        // A key the host presses goes down and comes up within one frame.
        public static bool GetKeyUp(KeyCode key) => EngineHost.keysThisFrame.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Write("" + message);
        public static void LogError(object message) => Write("Error: " + message);

        static void Write(string line)
        {
            EngineHost.Logs.Add(line);
            Console.Error.WriteLine(line);
        }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static int depth;
        // Host side: what OnGUI drew this frame.
        public static readonly List<(Rect rect, Texture texture, Color color, int depth)> drawn = new List<(Rect, Texture, Color, int)>();
        public static void DrawTexture(Rect position, Texture image) => drawn.Add((position, image, color, depth));
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    /// <summary>
    /// Discards min and max, while Unity's RangeAttribute keeps them in public fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(int buildIndex, string name) { this.buildIndex = buildIndex; this.name = name; }
        public int buildIndex { get; }
        public string name { get; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static Scene active = new Scene(-1, "");

        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => EngineHost.QueueLoad(sceneBuildIndex);

        public static AsyncOperation LoadSceneAsync(string sceneName) => EngineHost.QueueLoad(EngineHost.SceneIndex(sceneName));

        internal static void RaiseLoaded(Scene scene, Action<Action> guard)
        {
            if (sceneLoaded == null) return;
            foreach (Events.UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
                guard(() => handler(scene, LoadSceneMode.Single));
        }
    }
}
