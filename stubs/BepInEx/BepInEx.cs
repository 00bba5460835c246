// Stand-in for BepInEx: the plug-in attributes, BaseUnityPlugin with its config file, ConfigEntry, and the
// Chainloader that puts every [BepInPlugin] of the assemblies in a folder on a GameObject, dependencies first.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class BepInPlugin : System.Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : System.Attribute
    {
        public BepInDependency(string DependencyGUID)
        {
            this.DependencyGUID = DependencyGUID;
        }

        public string DependencyGUID { get; }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; } = new ConfigFile();
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }

    public class ConfigFile
    {
        /// <summary>
        /// Returns a new entry holding the default value and ignores section, key and description.
        /// Real BepInEx reads the value from the plugin's config file and saves it there.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) => new ConfigEntry<T> { Value = defaultValue };
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static readonly List<BepInPlugin> Plugins = new List<BepInPlugin>();

        public static void Start(string pluginDirectory)
        {
            Assembly bepInEx = typeof(BaseUnityPlugin).Assembly;
            List<System.Type> pluginTypes = Directory.GetFiles(pluginDirectory, "*.dll")
                .Select(path => Assembly.Load(AssemblyName.GetAssemblyName(path)))
                .Where(a => a == bepInEx || a.GetReferencedAssemblies().Any(r => r.Name == bepInEx.GetName().Name))
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsSubclassOf(typeof(BaseUnityPlugin)) && t.GetCustomAttribute<BepInPlugin>() != null)
                .ToList();
            var manager = new GameObject("BepInEx_Manager");
            Object.DontDestroyOnLoad(manager);
            while (pluginTypes.Count > 0)
            {
                // If a dependency never loads, First throws here. Real BepInEx instead skips that
                // plugin and logs an error.
                System.Type next = pluginTypes.First(t => t.GetCustomAttributes<BepInDependency>().All(d => Plugins.Any(p => p.GUID == d.DependencyGUID)));
                pluginTypes.Remove(next);
                Plugins.Add(next.GetCustomAttribute<BepInPlugin>());
                manager.AddComponent(next);
            }
        }
    }
}
