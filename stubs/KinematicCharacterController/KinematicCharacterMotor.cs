// Stand-in for the Kinematic Character Controller's motor under Risk of Rain 2's CharacterMotor: grounding and
// SetPosition (on flat ground at height 0).
using UnityEngine;

namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour
    {
        public bool IsStableOnGround = true;

        public void ForceUnground() => IsStableOnGround = false;

        public void SetPosition(Vector3 position, bool bringCharacterToGround = true)
        {
            if (bringCharacterToGround)
            {
                position.y = 0f;
                IsStableOnGround = true;
            }
            transform.position = position;
        }
    }
}
