// Stand-in for EnigmaticThunder's prefab module: a clone kept as a prefab, out of the running scene.
using UnityEngine;

namespace EnigmaticThunder.Modules
{
    public static class Prefabs
    {
        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork = true)
        {
            GameObject clone = Object.Instantiate(g);
            clone.name = nameToSet;
            clone.transform.SetParent(Engine.PrefabRoot, false);
            return clone;
        }
    }
}
