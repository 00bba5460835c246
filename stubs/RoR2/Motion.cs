// Stand-in for Risk of Rain 2's InputBankTest, CharacterMotor (velocity moves the body), CharacterDirection,
// CameraTargetParams, Util, ShakeEmitter, survivors and stages.
using System.Collections.Generic;
using KinematicCharacterController;
using UnityEngine;

namespace RoR2
{
    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState
        {
            public bool down;
        }

        public ButtonState skill1, skill2, skill3, skill4;
        public Vector3 moveVector;
        public Vector3 aimDirection = Vector3.forward;
    }

    public class CharacterMotor : MonoBehaviour
    {
        public Vector3 velocity;
        public bool useGravity = true;

        public KinematicCharacterMotor Motor => GetComponent<KinematicCharacterMotor>();

        public bool isGrounded => Motor.IsStableOnGround;

        /// <summary>
        /// useGravity is never read here. The body moves by velocity alone, with no gravity and no
        /// collision, while the game's motor moves through its KinematicCharacterMotor.
        /// </summary>
        private void FixedUpdate() => transform.position += velocity * Time.fixedDeltaTime;
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;

        public Vector3 forward
        {
            get => transform.forward;
            set => transform.rotation = Quaternion.LookRotation(value);
        }

        private void Update()
        {
            moveVector.y = 0f;
            if (moveVector.sqrMagnitude > 0f)
            {
                forward = moveVector;
            }
        }
    }

    public class CharacterCameraParams
    {
        public Vector3 standardLocalCameraPos = new Vector3(0f, 0f, -10f);
    }

    public class CameraTargetParams : MonoBehaviour
    {
        public CharacterCameraParams cameraParams = new CharacterCameraParams();
        public Vector3 idealLocalCameraPos;

        private void Awake() => idealLocalCameraPos = cameraParams.standardLocalCameraPos;
    }

    public static class Util
    {
        /// <summary>
        /// effectOriginMaster is ignored in this stub, so luck never changes the roll as it does in
        /// the game.
        /// </summary>
        public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster = null) => UnityEngine.Random.value * 100f < percentChance;

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => forward == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(forward);
    }

    public struct Wave
    {
        public float amplitude, frequency, cycleOffset;
    }

    public class ShakeEmitter : MonoBehaviour
    {
        public Wave wave;
        public float duration, radius;
        public bool amplitudeTimeDecay;

        /// <summary>
        /// Nothing shakes in this stub. The emitter only logs and is destroyed after duration.
        /// </summary>
        public static ShakeEmitter CreateSimpleShakeEmitter(Vector3 position, Wave wave, float duration, float radius, bool amplitudeTimeDecay)
        {
            ShakeEmitter shake = new GameObject("ShakeEmitter").AddComponent<ShakeEmitter>();
            shake.transform.position = position;
            shake.wave = wave;
            shake.duration = duration;
            shake.radius = radius;
            shake.amplitudeTimeDecay = amplitudeTimeDecay;
            Debug.Log($"shake {wave.amplitude:0.##} at {wave.frequency:0.##} Hz for {duration:0.##}s within {radius:0.##}m");
            Destroy(shake.gameObject, duration);
            return shake;
        }
    }

    public class SurvivorDef
    {
        public string cachedName;
        public GameObject bodyPrefab, displayPrefab;
    }

    public static class SurvivorCatalog
    {
        public static readonly List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
    }

    public class SceneDef
    {
        public string baseSceneName;
    }

    public static class SceneCatalog
    {
        public static SceneDef mostRecentSceneDef;
    }
}
