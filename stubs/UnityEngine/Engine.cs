// Stand-in for Unity's player loop: one call runs a frame at a fixed 1/60 s (Start once, FixedUpdate, Update,
// due Invokes, due Destroys); message methods are found by name whatever their access, as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> s_invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(Object target, float time)> s_destroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private static Transform s_prefabRoot;

        public static int CurrentWorld;

        public static IReadOnlyList<GameObject> Objects => s_objects;

        // Prefabs and assets hang under an inactive root that no scene change destroys, so nothing on them runs.
        public static Transform PrefabRoot
        {
            get
            {
                if (s_prefabRoot is null)
                {
                    var root = new GameObject("Prefabs");
                    root.SetActive(false);
                    Object.DontDestroyOnLoad(root);
                    s_prefabRoot = root.transform;
                }
                return s_prefabRoot;
            }
        }

        public static GameObject NewPrefab(string name)
        {
            var prefab = new GameObject(name);
            prefab.transform.SetParent(PrefabRoot, false);
            return prefab;
        }

        /// <summary>
        /// Each frame sends exactly one FixedUpdate, then one Update, and no LateUpdate. Unity may
        /// run none or several FixedUpdates per frame.
        /// </summary>
        public static void RunFrame()
        {
            Time.time += Time.deltaTime;
            List<MonoBehaviour> live = s_objects.Where(o => o.activeInHierarchy).SelectMany(o => o.m_components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in live.Where(b => !b.m_started && b.enabled))
            {
                behaviour.m_started = true;
                SendMessage(behaviour, "Start");
            }
            foreach (string message in new[] { "FixedUpdate", "Update" })
            {
                foreach (MonoBehaviour behaviour in live.Where(b => b && b.enabled))
                {
                    SendMessage(behaviour, message);
                }
            }
            foreach (var invoke in s_invokes.Where(i => i.time <= Time.time).ToList())
            {
                s_invokes.Remove(invoke);
                SendMessage(invoke.target, invoke.method);
            }
            foreach (var destroy in s_destroys.Where(d => d.time <= Time.time).ToList())
            {
                s_destroys.Remove(destroy);
                DestroyNow(destroy.target);
            }
            Input.EndFrame();
        }

        // A new scene: what was not kept with DontDestroyOnLoad goes, the clock and the keys start again.
        public static void LoadScene()
        {
            foreach (GameObject gameObject in s_objects.Where(o => o.transform.parent is null && !o.m_persistent).ToList())
            {
                DestroyNow(gameObject);
            }
            s_invokes.Clear();
            s_destroys.Clear();
            Time.time = 0f;
            CurrentWorld = 0;
            Input.Reset();
        }

        public static void SendMessage(MonoBehaviour target, string methodName)
        {
            if (!target)
            {
                return;
            }
            MethodInfo method = FindMethod(target.GetType(), methodName);
            if (method != null)
            {
                int world = CurrentWorld;
                CurrentWorld = target.gameObject.world;
                ((Action)Delegate.CreateDelegate(typeof(Action), target, method))();
                CurrentWorld = world;
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (!s_methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_methods[(type, name)] = method;
            }
            return method;
        }

        internal static void DestroyNow(Object target)
        {
            if (!target)
            {
                return;
            }
            if (target is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.m_children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in gameObject.m_components.ToList())
                {
                    DestroyNow(component);
                }
                gameObject.transform.SetParent(null);
                gameObject.m_destroyed = true;
                s_objects.Remove(gameObject);
            }
            else
            {
                var component = (Component)target;
                if (component is MonoBehaviour behaviour)
                {
                    SendMessage(behaviour, "OnDestroy");
                }
                component.gameObject.m_components.Remove(component);
                component.m_destroyed = true;
            }
        }
    }
}
