// Stand-in for Unity's engine (UnityEngine), not Unity itself: objects, components, the transform
// hierarchy and coroutines, with only the members that the game's scripts and the start call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (!(obj is null)) Host.destroyQueue.Add(obj);
        }

        // The components of type T on active objects, in hierarchy order.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            // GetComponent keeps only the first T on each object here, whereas Unity's
            // FindObjectsOfType returns every matching component.
            foreach (GameObject go in Host.Walk())
            {
                T component = go.GetComponent<T>();
                if (component != null) found.Add(component);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        // A deep copy of the original's object and children; references into that hierarchy point into the copy.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Host.Clone(source, map);
            copy.transform.Attach(parent);
            Host.CopyFields(map);
            if (copy.activeInHierarchy) Host.Activate(copy);
            return (T)map[original];
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        /// <summary>
        /// A plain field in this stub, so any string is accepted, whereas Unity's tag property
        /// throws when the tag is not defined.
        /// </summary>
        public string tag = "Untagged";

        public Transform transform { get; }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool root)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            if (root) Host.roots.Add(transform);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parentTransform is null || transform.parentTransform.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            Host.ActiveChanged(this, was);
        }

        internal void SetActiveRaw(bool value)
        {
            active = value;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) Host.behaviours.Add(behaviour);
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy) Host.Awaken(behaviour);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found) return found;
            }
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub, so setting it never calls OnEnable or OnDisable, unlike
        /// Unity's enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        // Runs the routine at once up to its first yield; it belongs to this behaviour.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            Host.coroutines.Add(coroutine);
            Host.Advance(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            Host.StopCoroutines(this);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal float resumeAt;
        internal bool stopped;
    }

    public class WaitForEndOfFrame
    {
    }

    public class WaitForFixedUpdate
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        // Setting the parent keeps the world position, rotation and scale.
        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            Attach(newParent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = newParent is null ? worldScale : Divide(worldScale, newParent.lossyScale);
            }
            Host.ActiveChanged(gameObject, was);
        }

        internal void Detach()
        {
            (parentTransform is null ? Host.roots : parentTransform.children).Remove(this);
            parentTransform = null;
        }

        internal void Attach(Transform newParent)
        {
            Detach();
            parentTransform = newParent;
            (newParent is null ? Host.roots : newParent.children).Add(this);
        }

        public Vector3 position
        {
            get { return parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform is null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; !(t is null); t = t.parentTransform)
            {
                if (ReferenceEquals(t, other)) return true;
            }
            return false;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return parentTransform is null ? inParent : parentTransform.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentTransform is null ? point : parentTransform.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRotation) * (inParent - localPosition), localScale);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
        }
    }
}
