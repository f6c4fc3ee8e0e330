// A stand-in for the Unity engine, written for this game: objects, components and transforms.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;

        public string name { get; set; }

        internal virtual bool IsAlive => !_destroyed;

        private static bool IsNull(Object o) => (object)o == null || !o.IsAlive;

        /// <summary>
        /// As in Unity, a destroyed object equals null.
        /// </summary>
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && (object)a == b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Unity's ToString gives the name followed by the type in brackets; this stub gives only
        /// the name, so Show prints a bare sprite name.
        /// </summary>
        public override string ToString() => name;

        /// <summary>
        /// A copy with its children and components at the scene root, active as the original was,
        /// its scripts not yet awake. References inside the copied tree point at the copies.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, copies);
            copy.name = original.name + "(Clone)";
            copy.transform.localPosition = original.transform.position;
            foreach (Object o in copies.Values)
            {
                if (o is Component component && !(o is Transform))
                {
                    for (Type type = o.GetType(); type != typeof(Object); type = type.BaseType)
                    {
                        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            field.SetValue(component, Remap(field.GetValue(component), copies));
                        }
                    }
                }
            }
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy._activeSelf = original._activeSelf;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original._components)
            {
                if (!(component is Transform))
                {
                    Component clone = (Component)component.MemberwiseClone();
                    if (clone is MonoBehaviour behaviour)
                    {
                        // Unity runs Awake on an active copy during Instantiate; here the copy's
                        // scripts wait until the next RunFrame.
                        behaviour._awake = behaviour._started = false;
                    }
                    copy._components.Add(clone);
                    copies[component] = clone;
                }
            }
            foreach (Transform child in original.transform._children)
            {
                CopyTree(child.gameObject, copies).transform.SetParent(copy.transform);
            }
            return copy;
        }

        private static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object o)
            {
                return copies.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is Array array)
            {
                Array clone = (Array)array.Clone();
                for (int i = 0; i < clone.Length; i++)
                {
                    clone.SetValue(Remap(clone.GetValue(i), copies), i);
                }
                return clone;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;

        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine._objects.Add(this);
        }

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Unity's SetActive also calls OnEnable or OnDisable on the object's scripts; this stub
        /// only sets the flag.
        /// </summary>
        public void SetActive(bool value) => _activeSelf = value;
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity runs Awake on a script added to an active object right away; here it waits
            // until the next RunFrame.
            T component = new T();
            component.gameObject = this;
            _components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in _components)
            {
                if (component is T found && !found._destroyed)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The first active object of the scene with that name.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject o in Engine._objects)
            {
                if (o.name == name && o.activeInHierarchy)
                {
                    return o;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        internal override bool IsAlive => !_destroyed && gameObject.IsAlive;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awake;
        internal bool _started;

        /// <summary>
        /// Calls the method of that name on this behaviour after the given seconds of play.
        /// </summary>
        public void Invoke(string methodName, float time) => Engine.Schedule(this, methodName, time);
    }

    /// <summary>
    /// Position and scale only; a parent's position and scale apply to its children.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;

        public Vector3 lossyScale => parent == null ? localScale : Scale(parent.lossyScale, localScale, false);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Scale(parent.lossyScale, localPosition, false);
            set => localPosition = parent == null ? value : Scale(parent.lossyScale, value - parent.position, true);
        }

        private static Vector3 Scale(Vector3 scale, Vector3 v, bool divide) => divide
            ? new Vector3(v.x / scale.x, v.y / scale.y, v.z / scale.z)
            : new Vector3(v.x * scale.x, v.y * scale.y, v.z * scale.z);

        /// <summary>
        /// Moves this under a new parent, keeping its local position and scale.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            // Unity's SetParent(parent) keeps the world position and changes the local one; this
            // stub keeps the local position instead.
            parent?._children.Remove(this);
            parent = newParent;
            newParent?._children.Add(this);
        }

        public Transform GetChild(int index) => _children[index];

        /// <summary>
        /// Finds a child, inactive ones included, by name or by a path such as "A/B".
        /// </summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string name in path.Split('/'))
            {
                current = current._children.Find(child => child.gameObject.name == name);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }
    }
}
