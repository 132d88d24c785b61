// Stand-in for Unity's player loop (not Unity itself): what the engine does for a built game, for the
// start to call. It steps frames (Start, fixed steps, Update, coroutines, end-of-frame destroys),
// calls each behaviour's Awake/OnEnable/Start/Update/OnDestroy by name, deep-copies objects for
// Instantiate, and draws the text picture of the visible objects (the renderer's stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.UI;
using TMPro;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static float fixedTime;

        // Destroys every object and sets the clock back, for a new scene in the same process.
        public static void Reset()
        {
            foreach (Transform root in roots.ToArray()) Object.Destroy(root.gameObject);
            ProcessDestroys();
            coroutines.Clear();
            Time.time = Time.deltaTime = fixedTime = 0;
            Time.frameCount = 0;
            Input.SetPointer(Vector3.zero, false);
            Input.BeginFrame();
        }

        public static void Step(float deltaTime)
        {
            ProcessDestroys();
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.BeginFrame();
            while (fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                fixedTime += Time.fixedDeltaTime;
                // Unlike Unity, which calls FixedUpdate on every live behaviour at each fixed
                // step, this stub calls no FixedUpdate and only resumes coroutines that yielded
                // WaitForFixedUpdate.
                Resume(c => c.wait is WaitForFixedUpdate && c.frame < Time.frameCount);
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (Live(behaviour) && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                // Unlike Unity, no LateUpdate follows Update in this stub.
                if (Live(behaviour) && behaviour.started) Call(behaviour, "Update");
            }
            Resume(c => c.frame < Time.frameCount && (c.wait is WaitForSeconds ? Time.time >= c.resumeAt : !(c.wait is WaitForEndOfFrame || c.wait is WaitForFixedUpdate)));
            ProcessDestroys();
            foreach (GameObject go in Walk())
            {
                ScrollRect scroll = go.GetComponent<ScrollRect>();
                if (scroll != null) scroll.Layout();
            }
            Resume(c => c.wait is WaitForEndOfFrame);
            ProcessDestroys();
        }

        static bool Live(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        // Every active object, parents before children.
        internal static IEnumerable<GameObject> Walk()
        {
            Stack<Transform> open = new Stack<Transform>();
            for (int i = roots.Count - 1; i >= 0; i--) open.Push(roots[i]);
            while (open.Count > 0)
            {
                Transform t = open.Pop();
                if (!t.gameObject.activeSelf) continue;
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) open.Push(t.children[i]);
            }
        }

        static void Call(MonoBehaviour behaviour, string message)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        internal static void Awaken(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.destroyed) Call(behaviour, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (go.activeInHierarchy && !was) Activate(go);
            if (!go.activeInHierarchy && was) Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour) Awaken(behaviour);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Activate(child.gameObject);
            }
        }

        /// <summary>
        /// Deactivating stops coroutines, as in Unity, but unlike Unity this stub never calls
        /// OnDisable, neither here nor before OnDestroy.
        /// </summary>
        static void Deactivate(GameObject go)
        {
            foreach (Component component in go.components)
            {
                if (component is MonoBehaviour behaviour) StopCoroutines(behaviour);
            }
            foreach (Transform child in go.transform.children)
            {
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in coroutines)
            {
                if (ReferenceEquals(coroutine.owner, owner)) coroutine.stopped = true;
            }
        }

        // A coroutine stopped while it runs ends at its next yield; one that throws is logged and ends.
        internal static void Advance(Coroutine coroutine)
        {
            bool running = false;
            try
            {
                running = !coroutine.stopped && coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            if (!running || coroutine.stopped)
            {
                coroutine.stopped = true;
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.wait = coroutine.routine.Current;
            coroutine.frame = Time.frameCount;
            if (coroutine.wait is WaitForSeconds seconds) coroutine.resumeAt = Time.time + seconds.seconds;
        }

        static void Resume(Predicate<Coroutine> due)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.stopped && due(coroutine)) Advance(coroutine);
            }
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] due = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object obj in due) Kill(obj);
            }
            coroutines.RemoveAll(c => c.stopped);
        }

        static void Kill(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                Deactivate(go);
                go.transform.Detach();
                MarkDestroyed(go);
            }
            else if (obj is Component component && !(obj is Transform))
            {
                component.gameObject.components.Remove(component);
                EndComponent(component);
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component component in go.components.ToArray()) EndComponent(component);
            foreach (Transform child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
        }

        static void EndComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                StopCoroutines(behaviour);
                behaviours.Remove(behaviour);
                if (behaviour.awoken) Call(behaviour, "OnDestroy");
            }
            component.destroyed = true;
        }

        internal static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name + "(Clone)", false) { tag = source.tag };
            copy.SetActiveRaw(source.activeSelf);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components)
            {
                if (component is Transform) continue;
                Component made = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(made);
                map[component] = made;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = Clone(child.gameObject, map);
                childCopy.name = child.gameObject.name;
                childCopy.transform.Attach(copy.transform);
            }
            return copy;
        }

        // Copies what Unity serializes: every field of the engine's own components, and the public or
        // [SerializeField] fields of scripts. Other fields keep the values that the constructor gave.
        internal static void CopyFields(Dictionary<Object, Object> map)
        {
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component) || pair.Key is Transform) continue;
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    if (t == typeof(MonoBehaviour)) continue;
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool serialized = engine || ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly);
                        if (serialized) field.SetValue(pair.Value, MapValue(field.GetValue(pair.Key), map));
                    }
                }
            }
        }

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj) return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            // Only generic lists get a new copy here: arrays and plain [Serializable] class
            // objects stay shared by reference between original and clone, whereas Unity's
            // Instantiate gives the clone its own copies.
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(MapValue(item, map));
                return copy;
            }
            return value;
        }

        // One line a visible object, back to front among siblings: its name, x and y, what label gives
        // it, then its sprite and texts.
        public static string Picture(Func<GameObject, string> label)
        {
            StringBuilder picture = new StringBuilder();
            Draw(roots, 0, label, picture);
            return picture.ToString();
        }

        static void Draw(List<Transform> level, int depth, Func<GameObject, string> label, StringBuilder picture)
        {
            foreach (Transform t in level.OrderByDescending(t => t.position.z).ToArray())
            {
                GameObject go = t.gameObject;
                if (!go.activeSelf) continue;
                string seen = label(go);
                SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
                if (sprite != null && sprite.enabled && sprite.sprite != null) seen += " [" + sprite.sprite.name + "]";
                Text text = go.GetComponent<Text>();
                if (text != null) seen += " \"" + text.text + "\"";
                TMP_Text tmpText = go.GetComponent<TMP_Text>();
                if (tmpText != null) seen += " \"" + tmpText.text + "\"";
                if (seen.Length > 0)
                {
                    picture.Append(' ', depth * 2).Append(go.name)
                        .Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.00}, {1:0.00})", t.position.x, t.position.y))
                        .Append(seen).Append('\n');
                }
                Draw(t.children, depth + 1, label, picture);
            }
        }
    }
}
