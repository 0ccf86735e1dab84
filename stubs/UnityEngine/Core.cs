/*
 * Stand-in for the Unity engine, not the engine itself: the objects, components, assets and values
 * that src/ and the start call, so that the story engine runs here as a console program. Engine.cs
 * runs the frames and the screen, GUI.cs the immediate-mode GUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class Component : Object
    {
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// Its Awake, Start, Update and OnGUI are found by name and called by the engine's loop; a
    /// coroutine is found by its method's name and runs to its first yield at once.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Calls the method of that name where the component has one.</summary>
        internal object Call(string method)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m == null ? null : m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        public void StartCoroutine(string methodName)
        {
            Engine.Coroutine c = new Engine.Coroutine { owner = this, name = methodName, routine = (IEnumerator)Call(methodName) };
            Engine.coroutines.Add(c);
            Engine.Step(c);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.Stop(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.Stop(this, null);
        }
    }

    public class GameObject : Object
    {
        internal List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.Find(o => o.name == name);
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T c = new T { name = name };
            components.Add(c);
            Engine.components.Add(c);
            c.Call("Awake");
            return c;
        }

        public Component GetComponent(string type)
        {
            return components.Find(c => c.GetType().Name == type);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("ERROR " + message);
        }
    }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android }

    public enum SystemLanguage { English, Spanish, German, Japanese, French }

    public static class Application
    {
        static string persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "story-engine", "data");

        /// <summary>The folder that holds Resources/.</summary>
        public static string dataPath { get; set; } = AppContext.BaseDirectory.TrimEnd('/');

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistent); return persistent; }
            set { persistent = value; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>Read from LANG: es, de, ja and fr, else English.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch ((Environment.GetEnvironmentVariable("LANG") ?? string.Empty).Split('_', '.')[0])
                {
                    case "es": return SystemLanguage.Spanish;
                    case "de": return SystemLanguage.German;
                    case "ja": return SystemLanguage.Japanese;
                    case "fr": return SystemLanguage.French;
                    default: return SystemLanguage.English;
                }
            }
        }

        /// <summary>The program ends after this frame.</summary>
        public static void Quit()
        {
            Engine.quitting = true;
        }

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("open " + url);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// A TextAsset from Resources/path.txt or a Texture2D from Resources/path.png, named after
        /// the file; null when there is no such file.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path);
            string name = Path.GetFileName(path);
            if (systemTypeInstance == typeof(TextAsset) && File.Exists(file + ".txt"))
                return new TextAsset { name = name, text = File.ReadAllText(file + ".txt") };
            if (systemTypeInstance == typeof(Texture2D) && File.Exists(file + ".png"))
            {
                // The PNG header holds the width and height as big-endian numbers at bytes 16 and 20.
                byte[] head = new byte[24];
                using (FileStream s = File.OpenRead(file + ".png"))
                    s.ReadExactly(head);
                return new Texture2D(BigEndian(head, 16), BigEndian(head, 20)) { name = name };
            }
            return null;
        }

        static int BigEndian(byte[] b, int at)
        {
            return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
        }

        /// <summary>Nothing is held beside the object, so there is nothing to free.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }

    public class TextAsset : Object
    {
        public string text { get; set; }
    }

    public class Texture2D : Object
    {
        public int width, height;

        public static Texture2D blackTexture { get; } = new Texture2D(4, 4) { name = "black" };

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class Screen
    {
        public const int width = 1280, height = 800;
    }

    /// <summary>Any yield resumes on the next frame.</summary>
    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds)
        {
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }
    }

    public struct Vector2
    {
        public float x, y;
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 zero;
    }

    public struct Quaternion
    {
        public static Quaternion identity;
    }

    /// <summary>The screen is 1280 x 800, the size the GUI is laid out for, so no scale is held.</summary>
    public struct Matrix4x4
    {
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            return new Matrix4x4();
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1); } }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public enum ScaleMode { StretchToFill }
}
