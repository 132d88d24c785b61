// Stand-in for the rest of Unity's engine that the scripts use (not Unity itself): time, the console,
// JsonUtility, the platform, the pointer, an orthographic camera looking along +z, box colliders and
// raycasts, sprites, sounds that say on the console what they do, and the animator's triggers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; } = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public enum RuntimePlatform
    {
        Android = 11
    }

    // The stand-in is the Android player that the game ships on.
    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;
    }

    // Writes the public fields, never properties; a null string is written as "" and a null list or
    // class as an empty one; enums as numbers. It hands on to System.Text.Json.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
        };

        static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
            {
                JsonPropertyInfo property = info.Properties[i];
                Type type = property.PropertyType;
                if (!(property.AttributeProvider is FieldInfo))
                {
                    info.Properties.RemoveAt(i);
                }
                else if (type == typeof(string) || (type.IsClass && type.GetConstructor(Type.EmptyTypes) != null))
                {
                    Func<object, object> get = property.Get;
                    property.Get = obj => get(obj) ?? (type == typeof(string) ? "" : Activator.CreateInstance(type));
                }
            }
        }

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Input
    {
        static bool held;
        static bool wasHeld;
        static bool next;
        static Vector3 nextPosition;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
        public static bool GetMouseButton(int button) => button == 0 && held;

        // The host's side: where the pointer is, in screen pixels, and whether it is pressed from the next frame on.
        public static void SetPointer(Vector3 screenPosition, bool pressed)
        {
            nextPosition = screenPosition;
            next = pressed;
        }

        internal static void BeginFrame()
        {
            wasHeld = held;
            held = next;
            mousePosition = nextPosition;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect = (float)Screen.width / Screen.height;

        // The enabled camera on an object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.Walk())
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (go.tag == "MainCamera" && camera != null && camera.enabled) return camera;
                }
                return null;
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (viewport.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (viewport.y - 0.5f) * 2 * orthographicSize, p.z + viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            return ViewportToWorldPoint(new Vector3(screen.x / Screen.width, screen.y / Screen.height, screen.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 p = transform.position;
            return new Vector3(((world.x - p.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width, ((world.y - p.y) / (2 * orthographicSize) + 0.5f) * Screen.height, world.z - p.z);
        }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0)), Vector3.forward);
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;

        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        // Every enabled collider on an active object that the ray meets, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject go in Host.Walk())
            {
                Collider collider = go.GetComponent<Collider>();
                if (collider != null && collider.enabled && collider.bounds.IntersectRay(ray, out float distance))
                {
                    hits.Add(new RaycastHit { collider = collider, distance = distance });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }

    public struct Bounds
    {
        public Vector3 min;
        public Vector3 max;

        public Vector3 size => max - min;

        public bool IntersectRay(Ray ray, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (MathF.Abs(d) < 1e-8f)
                {
                    if (o < min[i] || o > max[i]) near = float.PositiveInfinity;
                    continue;
                }
                float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            distance = MathF.Max(near, 0);
            return far >= distance;
        }
    }

    public class Collider : Behaviour
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // The world box around the collider's corners.
        public Bounds bounds
        {
            get
            {
                Bounds box = new Bounds { min = Vector3.one * float.PositiveInfinity, max = Vector3.one * float.NegativeInfinity };
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                    Vector3 p = transform.TransformPoint(center + Vector3.Scale(corner, size));
                    box.min = new Vector3(MathF.Min(box.min.x, p.x), MathF.Min(box.min.y, p.y), MathF.Min(box.min.z, p.z));
                    box.max = new Vector3(MathF.Max(box.max.x, p.x), MathF.Max(box.max.y, p.y), MathF.Max(box.max.z, p.z));
                }
                return box;
            }
        }
    }

    public class Sprite : Object
    {
        // A blank placeholder sprite: a name and no pixels.
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("AudioSource " + name + ": Play");
        }

        public void Stop()
        {
            isPlaying = false;
            Debug.Log("AudioSource " + name + ": Stop");
        }
    }

    public class Animator : Behaviour
    {
        readonly HashSet<int> triggers = new HashSet<int>();

        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char c in name) hash = hash * 31 + c;
            return hash;
        }

        public void SetTrigger(int id)
        {
            triggers.Add(id);
            Debug.Log("Animator " + name + ": trigger " + id);
        }

        public bool GetBool(int id)
        {
            return triggers.Contains(id);
        }
    }
}
