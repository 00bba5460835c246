// Stand-in for the NS_KingModUtilities framework's plug-in and helpers: config keys, sounds with odds, effects,
// camera shake, description text, the main state's skill inputs, stages, projectile registration, and the framework's
// own sounds and assets (blank placeholders).
using System;
using BepInEx;
using BepInEx.Configuration;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace NS_KingModUtilities
{
    [BepInPlugin(GUID, "KingModUtilities", "1.0.0")]
    public class MainPlugin : BaseUnityPlugin
    {
        public const string GUID = "com.King.KingModUtilities";
        public static ConfigEntry<KeyCode> Config_TransformKey;
        public static ConfigEntry<KeyCode> Config_UniqueSkillKey;
        public static bool DEBUG_MODE;
        public static ProjectileRegistrationManager s_projectileRegistrationManager = new ProjectileRegistrationManager();

        private void Awake()
        {
            Config_TransformKey = Config.Bind("Keys", "Transform Key", KeyCode.F, "Transform; hold it for a character's transformation mechanic");
            Config_UniqueSkillKey = Config.Bind("Keys", "Unique Skill Key", KeyCode.Q, "Use the current form's unique skill");
        }

        public static void PlaySoundEvent(GameObject gameObject, uint soundID, int odds = 100)
        {
            if (UnityEngine.Random.Range(0, 100) < odds)
            {
                AkSoundEngine.PostEvent(soundID, gameObject);
            }
        }

        public static void PlayVoiceSoundEvent(GameObject gameObject, uint soundID, int odds = 100) => PlaySoundEvent(gameObject, soundID, odds);

        public static GameObject SpawnFX(GameObject fxPrefab, Vector3 position, Quaternion rotation, float lifetime)
        {
            GameObject fx = UnityEngine.Object.Instantiate(fxPrefab, position, rotation);
            if (lifetime > 0f)
            {
                UnityEngine.Object.Destroy(fx, lifetime);
            }
            Debug.Log("effect " + fxPrefab.name);
            return fx;
        }

        public static Transform FindTransformRecursive(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                Transform found = child.name == name ? child : FindTransformRecursive(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static string ColorText(string text, string color) => $"<color={color}>{text}</color>";

        public static string CreateKiCostDescription(string kiCost) => ColorText("Ki Cost: " + kiCost, "#03bcff");

        public static string CreateDamageDescription(string damagePercent) => ColorText(damagePercent + "% Damage", "#E5C962");

        public static ShakeEmitter CreateCameraShake(Vector3 position, float duration, float radius, float amplitude, float frequency, float cycleOffset, bool shakeDamp) =>
            ShakeEmitter.CreateSimpleShakeEmitter(position, new Wave { amplitude = amplitude, frequency = frequency, cycleOffset = cycleOffset }, duration, radius, shakeDamp);

        // The main state's inputs from inside a skill: the slots allowed, then the unique skill key.
        public static bool MainStatePerformInputs_Hack(InputBankTest inputBank, SkillLocator skillLocator, EntityStateMachine outer, bool isAuthority,
            bool primary, bool secondary, bool utility, bool special, bool uniqueSkill)
        {
            return isAuthority && ((primary && inputBank.skill1.down && skillLocator.primary.ExecuteIfReady())
                || (secondary && inputBank.skill2.down && skillLocator.secondary.ExecuteIfReady())
                || (utility && inputBank.skill3.down && skillLocator.utility.ExecuteIfReady())
                || (special && inputBank.skill4.down && skillLocator.special.ExecuteIfReady())
                || (uniqueSkill && CharacterModMainState.TryUniqueSkill(outer)));
        }

        public static Vector3 RotateAroundPoint(Vector3 pivot, Vector3 point, Quaternion rotation) => rotation * (point - pivot) + pivot;

        public static void DebugLog(string message)
        {
            if (DEBUG_MODE)
            {
                Debug.Log(message);
            }
        }

        public static bool IsInStage(string stageName) => SceneCatalog.mostRecentSceneDef.baseSceneName == stageName;
    }

    public class ProjectileRegistrationManager
    {
        public void InitProjectileImpactData(ref GameObject projectile, bool fuseOnStick, float collisionRadius, float blastRadius)
        {
            projectile.GetComponent<ProjectileController>().radius = collisionRadius;
            projectile.GetComponent<ProjectileImpactExplosion>().blastRadius = blastRadius;
        }

        public void CreateNewProjectile(string projectileName, DamageType damageType, GameObject projectile, GameObject ghostPrefab, GameObject impactEffect)
        {
            projectile.name = projectileName;
            projectile.GetComponent<ProjectileDamage>().damageType = damageType;
            projectile.GetComponent<ProjectileController>().ghostPrefab = ghostPrefab;
            projectile.GetComponent<ProjectileImpactExplosion>().impactEffect = impactEffect;
            ProjectileCatalog.AddProjectilePrefab(projectile);
        }
    }

    public class OnProjectileDestroyComponent : MonoBehaviour
    {
        public bool cameraShakeOnDestroy, shakeDecayAmplitude;
        public float shakeDuration, shakeRadius, shakeAmplitude, shakeFrequency;
        public uint SoundIDToPlayOnDestroy;
        public GameObject ExplosionFX;

        private void OnDestroy()
        {
            MainPlugin.PlaySoundEvent(gameObject, SoundIDToPlayOnDestroy);
            if (ExplosionFX != null)
            {
                MainPlugin.SpawnFX(ExplosionFX, transform.position, Quaternion.identity, 2f);
            }
            if (cameraShakeOnDestroy)
            {
                MainPlugin.CreateCameraShake(transform.position, shakeDuration, shakeRadius, shakeAmplitude, shakeFrequency, 0f, shakeDecayAmplitude);
            }
        }
    }

    public static class KingUtil
    {
        public static float PercentToMult(float percent) => percent / 100f;

        public static float MultToPercent(float mult) => mult * 100f;
    }

    public static class BaseSounds
    {
        public static readonly uint prepare_move_0 = AkSoundEngine.GetIDFromString(nameof(prepare_move_0));
        public static readonly uint rumble = AkSoundEngine.GetIDFromString(nameof(rumble));
        public static readonly uint transformation = AkSoundEngine.GetIDFromString(nameof(transformation));
        public static readonly uint movement_dash = AkSoundEngine.GetIDFromString(nameof(movement_dash));
        public static readonly uint swings = AkSoundEngine.GetIDFromString(nameof(swings));
        public static readonly uint hits_medium = AkSoundEngine.GetIDFromString(nameof(hits_medium));
        public static readonly uint hits_large = AkSoundEngine.GetIDFromString(nameof(hits_large));
        public static readonly uint primary_swing_0 = AkSoundEngine.GetIDFromString(nameof(primary_swing_0));
        public static readonly uint primary_swing_1 = AkSoundEngine.GetIDFromString(nameof(primary_swing_1));
        public static readonly uint explosion_0 = AkSoundEngine.GetIDFromString(nameof(explosion_0));
        public static readonly uint dodges = AkSoundEngine.GetIDFromString(nameof(dodges));
        public static readonly uint beam_fire_4 = AkSoundEngine.GetIDFromString(nameof(beam_fire_4));
        public static readonly uint beam_fire_5 = AkSoundEngine.GetIDFromString(nameof(beam_fire_5));
    }

    public static class BaseAssets
    {
        public static readonly GameObject BlankGO = Engine.NewPrefab(nameof(BlankGO));
        public static readonly GameObject HitFX = Engine.NewPrefab(nameof(HitFX));
        public static readonly GameObject PrimaryAttackFX = Engine.NewPrefab(nameof(PrimaryAttackFX));
        public static readonly GameObject TransformationStartAura = Engine.NewPrefab(nameof(TransformationStartAura));
        public static readonly GameObject GalickGunFX = Engine.NewPrefab(nameof(GalickGunFX));
        public static readonly Material COL_LightBlue = new Material(nameof(COL_LightBlue));
    }

    public class DynamicArray<T>
    {
        private T[] m_elements = new T[4];
        private int m_count;

        public int GetCount() => m_count;

        public ref T AccessElement(int index) => ref m_elements[index];

        public void AddElement(T element)
        {
            if (m_count == m_elements.Length)
            {
                Array.Resize(ref m_elements, m_count * 2);
            }
            m_elements[m_count++] = element;
        }

        public int FindFirstElementIndex(Predicate<T> match)
        {
            for (int i = 0; i < m_count; i++)
            {
                if (match(m_elements[i]))
                {
                    return i;
                }
            }
            return -1;
        }
    }

    public class Timer
    {
        private readonly float m_duration;
        private readonly Action m_action;
        private float m_elapsed;
        private bool m_running;

        public Timer(float duration, Action action)
        {
            m_duration = duration;
            m_action = action;
        }

        public void Restart()
        {
            m_elapsed = 0f;
            m_running = true;
        }

        public void Update(float deltaTime)
        {
            if (!m_running)
            {
                return;
            }
            m_elapsed += deltaTime;
            if (m_elapsed >= m_duration)
            {
                m_running = false;
                m_action();
            }
        }
    }
}

namespace NS_KingModUtilities.CoreInfo
{
    // Placeholder: the mod's files name this namespace in using lines and use nothing of it.
    public class Placeholder
    {
    }
}

namespace NS_KingModUtilities.BuffInfos
{
    // Placeholder: the mod's files name this namespace in using lines and use nothing of it.
    public class Placeholder
    {
    }
}

namespace NS_KingModUtilities.FX
{
    // Placeholder: the mod's files name this namespace in using lines and use nothing of it.
    public class Placeholder
    {
    }
}

namespace NS_KingModUtilities.BonusStats
{
    // Placeholder: the mod's files name this namespace in using lines and use nothing of it.
    public class Placeholder
    {
    }
}

namespace NS_KingModUtilities.ImprovedStates
{
    // Placeholder: the mod's files name this namespace in using lines and use nothing of it.
    public class Placeholder
    {
    }
}
