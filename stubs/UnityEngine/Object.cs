// Stand-in for Unity's UnityEngine.Object, GameObject and Component: objects with components,
// Instantiate (a copy of the hierarchy and of the components' serialized fields), Destroy and
// Unity's "a destroyed object equals null".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject tree in three passes. It first builds the copied objects and component
    /// instances for every node, recording each original against its copy. It then fills the
    /// copies' serialized fields, so that references into the tree point at copies. Only after that
    /// does it send Awake to behaviours in active objects. Equality treats a destroyed object like
    /// null, as Unity does.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        private string m_name;
        internal bool m_destroyed;

        public virtual string name
        {
            get => m_name;
            set => m_name = value;
        }

        public static implicit operator bool(Object o) => !(o is null) && !o.m_destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject root = CopyTree(original, copies);
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (pair.Key is Component component && !(component is Transform))
                {
                    CopyFields(component, (Component)pair.Value, copies);
                }
            }
            root.name = original.name + "(Clone)";
            foreach (Object copy in copies.Values.ToList())
            {
                if (copy is MonoBehaviour behaviour && behaviour.gameObject.activeInHierarchy)
                {
                    Engine.SendMessage(behaviour, "Awake");
                }
            }
            return root;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Instantiate(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name) { layer = source.layer };
            copy.SetActive(source.activeSelf);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.m_components.Where(c => !(c is Transform)))
            {
                var componentCopy = (Component)Activator.CreateInstance(component.GetType());
                componentCopy.gameObject = copy;
                copy.m_components.Add(componentCopy);
                copies[component] = componentCopy;
            }
            foreach (Transform child in source.transform.m_children)
            {
                CopyTree(child.gameObject, copies).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        // Unity copies what it serializes: public fields and [SerializeField] ones; references into the copied
        // hierarchy point at the copies.
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> copies)
        {
            object Map(object value) => value is Object o && copies.TryGetValue(o, out Object copy) ? copy : value;
            for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)))
                    {
                        continue;
                    }
                    object value = field.GetValue(from);
                    if (value is Array array)
                    {
                        array = (Array)array.Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            array.SetValue(Map(array.GetValue(i)), i);
                        }
                        value = array;
                    }
                    // Only arrays are cloned, so a List or other reference held in a field is
                    // shared by original and copy; Unity serializes a List and gives the copy its
                    // own. Fields of types Unity can't serialize, and public ones marked
                    // NonSerialized, are copied here too.
                    field.SetValue(to, Map(value));
                }
            }
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t) => Engine.s_destroys.Add((obj, Time.time + t));

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        /// <summary>
        /// A component passed here throws an invalid cast, while Unity takes a component and keeps
        /// its GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).m_persistent = true;

        public static T[] FindObjectsOfType<T>() => Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.m_components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_persistent;
        private bool m_activeSelf = true;
        public int layer;
        // The world this object is simulated in: 0 is this machine; the game stand-in's network copies live in others.
        public int world;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            world = Engine.CurrentWorld;
            transform = new Transform { gameObject = this };
            m_components.Add(transform);
            Engine.s_objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy => m_activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => m_activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            m_components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                Engine.SendMessage(behaviour, "Awake");
            }
            return component;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => m_components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => m_components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => m_components.OfType<T>().Concat(transform.m_children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => gameObject.GetComponent(type);

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;

        public void Invoke(string methodName, float time) => Engine.s_invokes.Add((this, methodName, Time.time + time));

        public void CancelInvoke(string methodName) => Engine.s_invokes.RemoveAll(i => i.target == this && i.method == methodName);
    }
}
