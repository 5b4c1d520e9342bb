// A stand-in for the Unity engine, so the project's code can run outside it: only the members
// that src/ and the host call, doing the plain work that Unity would do for them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            // Prints to standard output; Unity writes to its console and log file instead.
            // LogError below prints to standard error.
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class GameObject
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject()
        {
            AddComponent<Transform>();
        }

        public Transform transform => GetComponent<Transform>();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T found) return found;
            }
            return null;
        }
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class TextAsset
    {
        public string text { get; internal set; }
    }

    public class Texture2D
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Sprite
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot is ignored in this stub; Unity stores it in the sprite.
            return new Sprite() { texture = texture, rect = rect };
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
    }

    public static class Resources
    {
        /// <summary>
        /// Finds under dataPath/Resources the file whose path without extension is path (.meta
        /// files are not assets): a TextAsset gets its text, a Texture2D the size in its PNG header.
        /// </summary>
        public static object Load(string path, Type type)
        {
            string root = Path.Combine(Application.dataPath, "Resources");
            if (path == null || !Directory.Exists(root)) return null;
            foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                string relative = Path.GetRelativePath(root, file).Replace('\\', '/');
                if (Path.GetExtension(file) == ".meta" || Path.ChangeExtension(relative, null) != path) continue;
                // A file found under any other requested type gives null here, where Unity would
                // load it as that type.
                if (type == typeof(TextAsset)) return new TextAsset() { text = File.ReadAllText(file) };
                if (type == typeof(Texture2D))
                {
                    byte[] header = File.ReadAllBytes(file);
                    return new Texture2D() { width = BigEndian(header, 16), height = BigEndian(header, 20) };
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : class
        {
            return Load(path, typeof(T)) as T;
        }

        private static int BigEndian(byte[] bytes, int at)
        {
            return bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];
        }
    }

    public static class Application
    {
        public static bool isEditor { get; set; } = true;
        public static string dataPath { get; set; }
    }

    public static class Time
    {
        /// <summary>
        /// Settable here, and the host advances it; in Unity it is read-only and moved by the
        /// engine.
        /// </summary>
        public static float time { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 unless set; Unity reports the real screen size and does not allow
        /// setting it.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Input
    {
        /// <summary>The mouse button that went down this frame, set by the host; -1 for none.</summary>
        public static int MouseButtonDown { get; set; } = -1;

        public static bool GetMouseButtonDown(int button)
        {
            return button == MouseButtonDown;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Null until something sets it; Unity's read-only Camera.main finds the camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main { get; set; }
        public float orthographicSize { get; set; } = 5;

        /// <summary>
        /// An orthographic camera: its position plus the point's offset from the screen centre in
        /// world units.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The camera's rotation is ignored here, unlike in Unity.
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 origin = transform.position;
            return new Vector3(origin.x + (position.x - Screen.width / 2f) * unit,
                               origin.y + (position.y - Screen.height / 2f) * unit,
                               origin.z + position.z);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Rect
    {
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }
}
