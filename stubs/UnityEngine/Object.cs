// Stand-in for the Unity engine's scene objects: Object, GameObject, Component, Behaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            return IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        /// <summary>Destroyed at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
                Engine.DestroyLater(obj);
        }

        /// <summary>First live component of type T on an object active in the hierarchy.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Clones a GameObject (or a component's GameObject) with its children; fields are copied and
        /// references into the original hierarchy point at the clones.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                // A plain Object is copied field by field, so any reference inside it is shared
                // with the original and not copied.
                var copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            foreach (var o in go.Hierarchy())
            {
                map[o] = (Object)o.MemberwiseClone();
                foreach (var c in o.components)
                    map[c] = (Object)c.MemberwiseClone();
            }
            // Every instance field is copied, private and non-serialized ones included, and plain
            // references stay shared. Unity serializes only its serializable fields, resets the
            // rest, and deep-copies serializable plain classes.
            foreach (var clone in map.Values)
                for (var t = clone.GetType(); t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(clone, Remap(f.GetValue(clone), map));
            var root = (GameObject)map[go];
            root.name = go.name + "(Clone)";
            root.transform.DetachParent();
            foreach (var o in root.Hierarchy())
            {
                o.liveActive = false;
                Engine.objects.Add(o);
                foreach (var b in o.components.OfType<MonoBehaviour>())
                {
                    b.awoken = b.started = false;
                    Engine.behaviours.Add(b);
                }
            }
            root.RefreshActive();
            return original is Component ? map[original] : root;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o)
                return map.TryGetValue(o, out var c) ? c : o;
            if (v is UnityEngine.Events.UnityEventBase e)
                return e.Copy();
            var type = v?.GetType();
            if (v is Array a && typeof(Object).IsAssignableFrom(type.GetElementType()))
            {
                var n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++)
                    n.SetValue(Remap(n.GetValue(i), map), i);
                return n;
            }
            if (v is IList l && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                var n = (IList)Activator.CreateInstance(type);
                foreach (var x in l)
                    n.Add(Remap(x, map));
                return n;
            }
            return v;
        }

        public override string ToString()
        {
            // Only the name is returned; Unity adds the type in parentheses after it.
            return name;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool liveActive = true;
        bool active = true;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            RefreshActive();
        }

        /// <summary>Adds a component; a RectTransform replaces the Transform. Awake runs at once when the object is active.</summary>
        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            c.gameObject = this;
            if (c is Transform t)
            {
                t.TakeOver(transform);
                components[0] = transform = t;
                return c;
            }
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                Engine.behaviours.Add(b);
                if (activeInHierarchy)
                    b.Activate();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>Self first, then children depth first; only objects active in the hierarchy.</summary>
        public T GetComponentInChildren<T>()
        {
            return Hierarchy().Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }

        /// <summary>Calls the named parameterless method on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                b.Call(methodName);
        }

        /// <summary>An active object with that name, at any depth.</summary>
        public static GameObject Find(string name)
        {
            // The name is compared whole; Unity also takes a path with slashes.
            return Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        /// <summary>This object and its descendants, depth first.</summary>
        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var o in child.gameObject.Hierarchy())
                    yield return o;
        }

        /// <summary>Runs Awake/OnEnable on objects that became active in the hierarchy, stops coroutines on those that became inactive.</summary>
        internal void RefreshActive()
        {
            foreach (var o in Hierarchy().ToList())
            {
                bool now = o.activeInHierarchy;
                if (now == o.liveActive)
                    continue;
                o.liveActive = now;
                foreach (var b in o.components.OfType<MonoBehaviour>().ToList())
                {
                    if (now)
                        b.Activate();
                    else
                        Engine.StopCoroutines(c => c.owner == b);
                }
            }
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

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                bool was = isEnabled;
                isEnabled = value;
                // Only a change from false to true does anything: disabling calls no OnDisable,
                // unlike Unity.
                if (value && !was && this is MonoBehaviour b && b.awoken && gameObject.activeInHierarchy)
                    b.Call("OnEnable");
            }
        }
    }

    /// <summary>Position without rotation or scale: the world position is the parent's plus the local one.</summary>
    public class Transform : Component
    {
        Transform parentTransform;
        Vector3 local;
        internal List<Transform> children = new List<Transform>();

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var world = position;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
                position = world;
            gameObject.RefreshActive();
        }

        public Vector3 position
        {
            get { return parentTransform == null ? local : parentTransform.position + local; }
            set { local = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 localPosition
        {
            get { return local; }
            set { local = value; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void Rotate(Vector3 axis, float angle)
        {
            rotation = rotation * Quaternion.AngleAxis(angle, axis);
        }

        internal void DetachParent()
        {
            parentTransform = null;
        }

        internal void TakeOver(Transform old)
        {
            parentTransform = old.parentTransform;
            local = old.local;
            rotation = old.rotation;
            children = old.children;
            foreach (var c in children)
                c.parentTransform = this;
            if (parentTransform != null)
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
        }
    }
}
