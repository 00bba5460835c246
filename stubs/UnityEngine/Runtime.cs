// Stand-in for Unity's Time, Input (the keys the game stand-in holds), Physics.OverlapSphere over live sphere
// colliders, Material, Renderer, Resources (the game's content), AssetBundle (reads the placeholder bundle) and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keys and OverlapSphere read Engine.CurrentWorld, so the same call can answer differently
    /// while another world is simulated.
    /// </summary>
    public static class Time
    {
        public static float time { get; internal set; }

        /// <summary>
        /// Always one sixtieth of a second, unlike Unity, where it is the time the last frame took.
        /// </summary>
        public static float deltaTime => 1f / 60f;

        public static float fixedDeltaTime => 1f / 60f;
    }

    public enum KeyCode
    {
        None, Space, Return, Escape, Tab, LeftShift, LeftControl, LeftAlt,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, Mouse0, Mouse1, Mouse2
    }

    // The keyboard is this machine's: objects simulated in another world see no key held.
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_heldLastFrame = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => Engine.CurrentWorld == 0 && s_held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => GetKey(key) && !s_heldLastFrame.Contains(key);

        public static void SetKeyHeld(KeyCode key, bool held)
        {
            if (held)
            {
                s_held.Add(key);
            }
            else
            {
                s_held.Remove(key);
            }
        }

        internal static void EndFrame() => s_heldLastFrame = new HashSet<KeyCode>(s_held);

        internal static void Reset()
        {
            s_held.Clear();
            s_heldLastFrame.Clear();
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;

        public abstract Vector3 ClosestPoint(Vector3 position);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return offset.magnitude <= radius ? position : transform.position + offset.normalized * radius;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The layerMask is ignored here, unlike Unity, which only returns colliders on layers in
        /// the mask; only sphere colliders count.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) =>
            Engine.Objects.Where(o => o.world == Engine.CurrentWorld && o.activeInHierarchy)
                .SelectMany(o => o.GetComponents<SphereCollider>())
                .Where(c => c.enabled && Vector3.Distance(c.transform.position, position) <= radius + c.radius)
                .ToArray<Collider>();
    }

    public class Material : Object
    {
        public Material(string name)
        {
            this.name = name;
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        private Material[] m_materials = new Material[1];

        public Material[] materials
        {
            get => (Material[])m_materials.Clone();
            set => m_materials = (Material[])value.Clone();
        }

        public Material material
        {
            // Gives the shared slot itself, while Unity's material getter gives the renderer its
            // own copy of the material the first time it is read.
            get => m_materials[0];
            set => m_materials[0] = value;
        }

        public void SetMaterials(Material[] materials, int count) => Array.Copy(materials, m_materials, count);
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_content = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static T Load<T>(string path) where T : Object => s_content.TryGetValue(path, out Object asset) ? asset as T : null;

        // The game stand-in puts its content here.
        public static void Add(string path, Object asset) => s_content[path] = asset;
    }

    // The placeholder bundle is text: one asset a line, children indented by two spaces under their parent; after the
    // name, "material" makes it a material, "inactive" leaves it inactive, "renderer=N" gives it a renderer with N
    // material slots, any other word names a component type to add.
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            var parents = new List<Transform>();
            foreach (string line in File.ReadAllLines(path).Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#")))
            {
                int depth = (line.Length - line.TrimStart().Length) / 2;
                string[] words = line.Trim().Split(' ');
                if (words.Contains("material"))
                {
                    bundle.m_assets[words[0]] = new Material(words[0]);
                    continue;
                }
                GameObject asset = depth == 0 ? Engine.NewPrefab(words[0]) : new GameObject(words[0]);
                if (depth == 0)
                {
                    bundle.m_assets[asset.name] = asset;
                }
                else
                {
                    asset.transform.SetParent(parents[depth - 1], false);
                }
                foreach (string word in words.Skip(1))
                {
                    if (word == "inactive")
                    {
                        asset.SetActive(false);
                    }
                    else if (word.StartsWith("renderer="))
                    {
                        asset.AddComponent<Renderer>().materials = new Material[int.Parse(word.Substring("renderer=".Length))];
                    }
                    else
                    {
                        asset.AddComponent(Type.GetType(word, true));
                    }
                }
                parents.RemoveRange(depth, parents.Count - depth);
                parents.Add(asset.transform);
            }
            return bundle;
        }

        /// <summary>
        /// A name not in the bundle throws KeyNotFoundException and an asset of another type throws
        /// InvalidCastException, while Unity's LoadAsset returns null for both.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object => (T)m_assets[name];
    }

    // Each line is what a player would see or hear: the time, whose it is, what happened.
    public static class Debug
    {
        public static void Log(object message) => Log(message, null);

        public static void Log(object message, Object context)
        {
            GameObject who = context is Component component ? component.gameObject : context as GameObject;
            while (who != null && who.transform.parent != null)
            {
                who = who.transform.parent.gameObject;
            }
            Console.WriteLine($"[{Time.time:0.00}] " + (who == null ? "" : who.name + ": ") + message);
        }

        public static void LogError(object message) => Log("error: " + message);
    }
}
