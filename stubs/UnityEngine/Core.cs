// Stand-in for the Unity engine, written for this project so that the game's scripts build and
// run without Unity: time, input, logging, storage, screen, camera and components that only hold
// state (renderers, animator, audio). There is no renderer and no sound: art and clips are blank.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
        Mouse0, Mouse1
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Here deltaTime is always 0.02 s times timeScale outside FixedUpdate, unlike Unity, where
        /// it is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => Engine.inFixedUpdate ? fixedDeltaTime : 0.02f * timeScale;
        public static float time => (float)Engine.time;
    }

    /// <summary>Input as the host sets it; a key or button press lasts one frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<string> buttonsDown = new HashSet<string>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta;

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetButtonDown(string button) => buttonsDown.Contains(button);
        public static float GetAxis(string axis) => axes.TryGetValue(axis, out float v) ? v : 0f;

        public static void PressKey(KeyCode key) => keysDown.Add(key);
        public static void PressButton(string button) => buttonsDown.Add(button);
        public static void SetAxis(string axis, float value) => axes[axis] = value;
        /// <summary>Ends the presses of the frame that ran.</summary>
        public static void Clear()
        {
            keysDown.Clear();
            buttonsDown.Clear();
            mouseScrollDelta = Vector2.zero;
        }
        public static void ClearAxes() => axes.Clear();
    }

    public static class Debug
    {
        /// <summary>Every line logged, for the host's and the tests' reading; also printed.</summary>
        public static event Action<string> Logged;
        private static void Write(string line)
        {
            Console.WriteLine(line);
            Logged?.Invoke(line);
        }
        public static void Log(object message) => Write(Text(message));
        public static void LogWarning(object message) => Write("Warning: " + Text(message));
        public static void LogError(object message) => Write("Error: " + Text(message));
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        private static string Text(object message) => message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message?.ToString() ?? "Null";
    }

    /// <summary>Editor-only drawing: nothing draws here.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Application
    {
        private static string dataPath = Path.Combine(Path.GetTempPath(), "dungeon-data");
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            // Unity's persistentDataPath is read-only; this setter, which also drops the cached
            // PlayerPrefs, exists only here.
            set { dataPath = value; PlayerPrefs.Forget(); }
        }
        public static bool isPlaying => true;
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Screen
    {
        public static bool fullScreen = true;
        /// <summary>
        /// The screen size is fixed here, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>Float settings kept in a file in the persistent-data folder.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, float> values;
        private static string File => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        internal static void Forget() => values = null;

        private static Dictionary<string, float> Values()
        {
            if (values != null) return values;
            values = new Dictionary<string, float>();
            if (System.IO.File.Exists(File))
                foreach (string line in System.IO.File.ReadAllLines(File))
                {
                    string[] parts = line.Split('=');
                    if (parts.Length == 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
                        values[parts[0]] = v;
                }
            return values;
        }

        public static float GetFloat(string key, float defaultValue = 0f) => Values().TryGetValue(key, out float v) ? v : defaultValue;
        public static void SetFloat(string key, float value) => Values()[key] = value;
        /// <summary>
        /// Values reach the file only when Save is called; Unity also writes PlayerPrefs when the
        /// application quits, which Application.Quit here does not.
        /// </summary>
        public static void Save() =>
            System.IO.File.WriteAllLines(File, Values().Select(p => p.Key + "=" + p.Value.ToString("R", CultureInfo.InvariantCulture)));
    }

    /// <summary>Assets the host registered under a path.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>>();
        internal static void Clear() => assets.Clear();
        public static void Register(string path, Object asset)
        {
            if (!assets.TryGetValue(path, out List<Object> list)) assets[path] = list = new List<Object>();
            list.Add(asset);
        }
        public static T[] LoadAll<T>(string path) where T : Object =>
            assets.TryGetValue(path, out List<Object> list) ? list.OfType<T>().ToArray() : new T[0];
    }

    public class Texture2D : Object
    {
        public int width, height;
        private Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect, pivot and pixelsPerUnit arguments are ignored here, unlike Unity, which uses
        /// them to cut and place the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite { texture = texture, isAsset = true };
        /// <summary>A blank placeholder sprite (no pixels) standing for missing art.</summary>
        public static Sprite Blank(string name) => new Sprite { name = name, isAsset = true };
    }

    public class AudioClip : Object
    {
        /// <summary>A blank placeholder clip (no samples) standing for missing sound.</summary>
        public static AudioClip Blank(string name) => new AudioClip { name = name, isAsset = true };
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Canvas : Behaviour { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>Screen pixels to world units for an orthographic camera on the 1920x1080 screen.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            Vector3 p = transform.position;
            return new Vector3(p.x + (screen.x - Screen.width / 2f) * unitsPerPixel, p.y + (screen.y - Screen.height / 2f) * unitsPerPixel, p.z + screen.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            float pixelsPerUnit = Screen.height / (2 * orthographicSize);
            Vector3 p = transform.position;
            // The z of the result is always 0 here, while Unity gives the distance from the
            // camera.
            return new Vector3(Screen.width / 2f + (world.x - p.x) * pixelsPerUnit, Screen.height / 2f + (world.y - p.y) * pixelsPerUnit, 0);
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public string State { get; private set; } = "";
        private readonly HashSet<string> triggers = new HashSet<string>();
        public IEnumerable<string> Triggers => triggers;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => State = stateName;
        public void CrossFade(string stateName, float normalizedTransitionDuration) => State = stateName;
        /// <summary>
        /// Triggers stay set until ResetTrigger because nothing here consumes them, unlike Unity's
        /// animator transitions.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>The clip of the last one-shot effect.</summary>
        public AudioClip LastOneShot { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, since no clip ever ends here, unlike Unity, where it
        /// turns false when a non-looping clip finishes.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip oneShot) => LastOneShot = oneShot;
    }
}
