// Stand-in for the Xft particle effect layer in the mod's effects: only the velocity axis the mod sets.
using UnityEngine;

namespace Xft
{
    public class EffectLayer : MonoBehaviour
    {
        public Vector3 OriVelocityAxis;
    }
}
