// Stand-in for Wwise's AkSoundEngine: posting an event prints its name. As a sound bank would, it knows the names
// of the events the loaded plug-ins declare: their static uint fields whose value is the Wwise ID of their name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class AkSoundEngine
{
    private static Dictionary<uint, string> s_eventNames;

    // The Wwise ID of a name: the 32-bit FNV-1 hash of its lower-case bytes.
    public static uint GetIDFromString(string name)
    {
        uint hash = 2166136261;
        foreach (byte b in Encoding.UTF8.GetBytes(name.ToLowerInvariant()))
        {
            hash *= 16777619;
            hash ^= b;
        }
        return hash;
    }

    public static uint PostEvent(uint eventID, GameObject gameObject)
    {
        if (s_eventNames == null)
        {
            Assembly stubs = typeof(AkSoundEngine).Assembly;
            s_eventNames = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))
                .SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(uint) && !t.ContainsGenericParameters))
                .Where(f => (uint)f.GetValue(null) == GetIDFromString(f.Name))
                .GroupBy(f => (uint)f.GetValue(null))
                .ToDictionary(g => g.Key, g => g.First().Name);
        }
        if (!s_eventNames.TryGetValue(eventID, out string eventName))
        {
            return 0;
        }
        Debug.Log("sound " + eventName, gameObject);
        return eventID;
    }
}
