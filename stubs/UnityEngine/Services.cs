// Stand-in for the rest of UnityEngine that these scripts call: logging, preferences, assets,
// input, screen, camera, media components and the Android bridge. Host-only members say so.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum SystemLanguage
    {
        Chinese,
        English
    }

    public enum KeyCode
    {
        None,
        Escape,
        Space,
        Return
    }

    public enum TextureFormat
    {
        RGB24,
        RGBA32
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message);
        }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            Application.Report(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string identifier { get; set; } = "com.princess.pony.dressup";
        public static string version { get; set; } = "1.0";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;

        internal static void Report(string message, LogType type)
        {
            // The stack trace passed is always empty, and LogException passes only the type name
            // and message. Unity hands listeners the trace of the call.
            logMessageReceived?.Invoke(message, "", type);
        }
    }

    public static class Screen
    {
        // Host: the screen size in pixels.
        public static int width { get; set; } = 750;
        public static int height { get; set; } = 1334;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            // NextDouble never reaches 1, so maxInclusive itself is never returned here, though
            // Unity can return it.
            return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for the life of the process, and there is no Save. Unity
        /// keeps them on the device between runs.
        /// </summary>
        static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.Ordinal);

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
        }

        // Host: every key with its value, to show what a step changed.
        public static IDictionary<string, object> All()
        {
            return new SortedDictionary<string, object>(values, StringComparer.Ordinal);
        }
    }

    public static class Resources
    {
        // Host: the asset loader: every asset at a path (a sheet gives several), or none.
        public static Func<string, Object[]> loader;

        public static T Load<T>(string path) where T : Object
        {
            return LoadAll<T>(path).FirstOrDefault();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] found = loader == null ? null : loader(path);
            return found == null ? new T[0] : found.OfType<T>().ToArray();
        }
    }

    public static class Input
    {
        static readonly bool[] down = new bool[3];
        static readonly bool[] up = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        // Host: where the pointer is this frame.
        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button)
        {
            return down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return up[button];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }

        // Host: the button pressed or released in this frame.
        public static void SetMouseButton(int button, bool pressed)
        {
            down[button] = pressed;
            up[button] = !pressed;
        }

        // Host: a key pressed in this frame.
        public static void PressKey(KeyCode key)
        {
            keys.Add(key);
        }

        internal static void EndFrame()
        {
            Array.Clear(down, 0, down.Length);
            Array.Clear(up, 0, up.Length);
            keys.Clear();
        }
    }

    public class Camera : Behaviour
    {
        static Camera _main;

        // The main camera looks along z from 100 in front of the canvas; one world unit is one pixel.
        public static Camera main
        {
            // Unity returns the first enabled camera tagged MainCamera, or null when there is
            // none. This stub makes one on first use and always returns it.
            get { return _main ?? (_main = new Camera()); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, position.z - 100);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x + Screen.width / 2f, position.y + Screen.height / 2f, position.z + 100);
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public class Texture2D : Object
    {
        Color[] pixels;

        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        // Nothing is rendered here, so what is read from the screen is blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            pixels = new Color[width * height];
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name ?? "" };
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        // Host: the clips played, in order.
        public readonly List<AudioClip> played = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip)
        {
            played.Add(clip);
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    // The Java side is a .NET type of the same full name (see stubs/Android).
    public class AndroidJavaObject : IDisposable
    {
        internal readonly object target;

        internal AndroidJavaObject(object target)
        {
            this.target = target;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return (T)Invoke(methodName, args);
        }

        object Invoke(string methodName, object[] args)
        {
            // The first public method with this name and argument count is taken, whatever the
            // argument types. Unity picks the Java method by a signature built from the argument
            // types.
            MethodInfo m = target.GetType().GetMethods().First(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            return m.Invoke(target, args);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindType(className))
        {
        }

        static Type FindType(string className)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).First(t => t != null);
        }

        public T GetStatic<T>(string fieldName)
        {
            object value = ((Type)target).GetField(fieldName).GetValue(null);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(value) : (T)value;
        }
    }
}
