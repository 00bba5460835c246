// Stand-in for the NS_KingModUtilities framework's body components: CharacterModComponent's life cycle, the network
// handler, ki, bonus stat bundles, the target tracker, the HUD's UIManager and the character model swap (skins, hair
// and eyebrows, hide-body counter, hip lock).
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_KingModUtilities
{
    public class NetworkComponent : NetworkBehaviour
    {
        public bool IsAuthority() => hasAuthority;

        public bool IsServer() => isServer;
    }

    // Init() once the model is in, InitUI() each frame until it returns true (the local player's body only),
    // InternalUpdate() every frame.
    public class CharacterModComponent : NetworkComponent
    {
        private bool m_initialized;
        private bool m_uiInitialized;

        public virtual void Init()
        {
        }

        protected virtual bool InitUI() => true;

        protected virtual void InternalUpdate()
        {
        }

        private void Update()
        {
            if (!m_initialized)
            {
                if (GetCharacterModelSwap().GetBodyModelTransform() == null)
                {
                    return;
                }
                m_initialized = true;
                Init();
            }
            if (!m_uiInitialized && GetComponent<CharacterBody>().isPlayerControlled)
            {
                m_uiInitialized = InitUI();
            }
            InternalUpdate();
        }

        public bool IsInMainState() => GetEntityStateMachine().state is CharacterModMainState;

        public bool IsInTransformingCutscene() => GetEntityStateMachine().state is TransformationCutsceneState;

        public EntityStateMachine GetEntityStateMachine() => GetComponent<EntityStateMachine>();

        public NetworkHandler GetNetworkHandler() => GetComponent<NetworkHandler>();

        public CharacterModelSwapBase GetCharacterModelSwap() => GetComponent<CharacterModelSwapBase>();
    }

    // Sounds, buffs, damage and animations for every player. SpawnFXNetworked shows an effect on the other players'
    // screens only (the caller spawns its own with MainPlugin.SpawnFX); the stand-in has no other screen.
    public class NetworkHandler : NetworkComponent
    {
        public void PlaySoundNetworked(GameObject gameObject, uint soundID, int odds = 100, bool keepOldPlaying = false, bool playOnDeath = true) =>
            MainPlugin.PlaySoundEvent(gameObject, soundID, odds);

        public void SpawnFXNetworked(GameObject fxPrefab, Vector3 position, Quaternion rotation, float lifetime, float scale = -1f, bool sendOverNetwork = true)
        {
        }

        public void ApplyBuffNetworked(GameObject target, BuffIndex buffIndex, float duration) => target.GetComponent<CharacterBody>().AddTimedBuff(buffIndex, duration);

        public void ApplyDamageNetworked(DamageInfo damageInfo, GameObject target) => target.GetComponent<HealthComponent>().TakeDamage(damageInfo);

        public void PlayAnimationNetworked(CharacterDirection characterDirection, string animationName, float fadeTime) => Debug.Log("anim " + animationName, characterDirection);
    }

    public class KiHandler : MonoBehaviour
    {
        private float m_maxKi = 100f;
        private float m_currentKi = 100f;
        private bool m_lockCurrentKi;

        public float GetMaxKi() => m_maxKi;

        public float GetCurrentKi() => m_currentKi;

        public void SetMaxKi(float maxKi) => m_maxKi = maxKi;

        public void SetCurrentKi(float ki) => m_currentKi = Mathf.Clamp(ki, 0f, m_maxKi);

        public void AddCurrentKi(float ki)
        {
            if (!m_lockCurrentKi)
            {
                SetCurrentKi(m_currentKi + ki);
            }
        }

        public void SetLockCurrentKi(bool locked)
        {
            m_lockCurrentKi = locked;
            Debug.Log(locked ? "ki locked" : "ki unlocked", this);
        }
    }

    // A stat of a bundle: the body's stat becomes base * (1 + the bundles' mults) + the bundles' adds.
    public struct BonusStat
    {
        public string m_statName;
        public float m_add;
        public float m_mult;

        public BonusStat(string statName, float add, float mult)
        {
            m_statName = statName;
            m_add = add;
            m_mult = mult;
        }

        public override string ToString() => m_statName + (m_mult != 0f ? $" x{1f + m_mult:0.##}" : "") + (m_add != 0f ? $" {m_add:+0.##;-0.##}" : "");
    }

    public class BonusStatBundle
    {
        public string m_name;
        public GameObject m_fx;
        public float m_lifetime;
        public List<BonusStat> m_bonusStats = new List<BonusStat>();

        public BonusStatBundle(string name, GameObject fx = null, float lifetime = 0f)
        {
            m_name = name;
            m_fx = fx;
            m_lifetime = lifetime;
        }

        public void AddBonusStat(ref BonusStat bonusStat) => m_bonusStats.Add(bonusStat);
    }

    public class BonusStatHandler : MonoBehaviour
    {
        private readonly List<(BonusStatBundle bundle, float end)> m_bundles = new List<(BonusStatBundle, float)>();

        // A bundle of the same name replaces the old one; one with a lifetime ends after it.
        public void AddBonusStatBundle(BonusStatBundle bundle)
        {
            m_bundles.RemoveAll(b => b.bundle.m_name == bundle.m_name);
            m_bundles.Add((bundle, bundle.m_lifetime > 0f ? Time.time + bundle.m_lifetime : float.MaxValue));
            if (bundle.m_fx != null)
            {
                MainPlugin.SpawnFX(bundle.m_fx, transform.position, Quaternion.identity, bundle.m_lifetime);
            }
            Debug.Log($"bonus {bundle.m_name}: {string.Join(", ", bundle.m_bonusStats)}" + (bundle.m_lifetime > 0f ? $" for {bundle.m_lifetime:0.##}s" : ""), this);
            ApplyBonusStats();
        }

        public void RemoveBonusStatBundle(ref string bundleName) => RemoveBonusStatBundle(bundleName);

        public void RemoveBonusStatBundle(string bundleName)
        {
            if (m_bundles.RemoveAll(b => b.bundle.m_name == bundleName) > 0)
            {
                Debug.Log($"bonus {bundleName} ended", this);
                ApplyBonusStats();
            }
        }

        private void FixedUpdate()
        {
            foreach (var expired in m_bundles.Where(b => b.end <= Time.time).ToList())
            {
                RemoveBonusStatBundle(expired.bundle.m_name);
            }
        }

        private void ApplyBonusStats()
        {
            var body = GetComponent<CharacterBody>();
            body.damage = GetStat("damage", body.baseDamage);
            body.crit = GetStat("crit", body.baseCrit);
            body.armor = GetStat("armor", body.baseArmor);
            body.regen = GetStat("regen", body.baseRegen);
            body.moveSpeed = GetStat("moveSpeed", body.baseMoveSpeed);
            body.attackSpeed = GetStat("attackSpeed", body.baseAttackSpeed);
        }

        private float GetStat(string statName, float baseValue)
        {
            List<BonusStat> stats = m_bundles.SelectMany(b => b.bundle.m_bonusStats).Where(s => s.m_statName == statName).ToList();
            return baseValue * (1f + stats.Sum(s => s.m_mult)) + stats.Sum(s => s.m_add);
        }
    }

    public class TargetTracker : MonoBehaviour
    {
        // The nearest living enemy within the distance and the angle of the aim.
        public HurtBox GetTrackingTarget(float maxDistance, float maxAngle)
        {
            TeamIndex team = GetComponent<TeamComponent>().teamIndex;
            Vector3 aim = GetComponent<InputBankTest>().aimDirection;
            return Physics.OverlapSphere(transform.position, maxDistance)
                .Select(c => c.GetComponent<HurtBox>())
                .Where(h => h != null && h.teamIndex != team && h.healthComponent.alive && Vector3.Angle(aim, h.transform.position - transform.position) <= maxAngle)
                .OrderBy(h => Vector3.Distance(h.transform.position, transform.position))
                .FirstOrDefault();
        }
    }

    public class HUDUIElement : MonoBehaviour
    {
    }

    public class UIManager
    {
        private static UIManager s_instance;
        private readonly List<HUDUIElement> m_hudElements = new List<HUDUIElement>();

        public static UIManager Get() => s_instance ?? (s_instance = new UIManager());

        public void AddHUDUIElement(Type elementType)
        {
            var hudElement = new GameObject(elementType.Name);
            UnityEngine.Object.DontDestroyOnLoad(hudElement);
            m_hudElements.Add((HUDUIElement)hudElement.AddComponent(elementType));
        }

        public HUDUIElement FindHUDUIElement(string elementName) => m_hudElements.Find(e => e.gameObject.name == elementName);
    }

    public class CharacterModelSwapBase : MonoBehaviour
    {
        public int m_currentSkinID;
        protected int m_skinCount = 1;
        protected Renderer m_faceRenderer;
        private Renderer m_hairRenderer;
        private Transform m_bodyModel;
        private CharacterNameData m_characterNameData;
        private int m_hideBodyCounter;
        private bool m_hipLocked;
        private Vector3 m_lockedHipPosition;
        private Vector3 m_chestTargetLookAt;

        protected virtual GameObject GetCharacterAssetPrefab() => null;

        protected virtual void OnDisplayModelEnter()
        {
        }

        protected virtual void InitAdditionalParts(Transform currentSkinTransform)
        {
        }

        protected virtual Material GetDefaultHairMaterial() => BaseAssets.COL_LightBlue;

        protected virtual void SetEyebrowMaterial(Material newMat)
        {
        }

        // The model goes in under the body (or the display object of the character select screen).
        protected void InitCharacterModel(CharacterNameData characterNameData)
        {
            m_characterNameData = characterNameData;
            GameObject model = Instantiate(GetCharacterAssetPrefab(), transform.position, transform.rotation);
            model.transform.SetParent(transform, true);
            m_bodyModel = model.transform;
            m_hairRenderer = MainPlugin.FindTransformRecursive(m_bodyModel, "Hair").GetComponent<Renderer>();
            m_faceRenderer = MainPlugin.FindTransformRecursive(m_bodyModel, "Face").GetComponent<Renderer>();
            InitAdditionalParts(m_bodyModel);
            Debug.Log($"model {GetCharacterAssetPrefab().name}, skin {GetCurrentSkinID()} of {m_skinCount}", this);
            SetHairMaterial(GetDefaultHairMaterial());
            if (GetComponent<CharacterBody>() == null)
            {
                OnDisplayModelEnter();
            }
        }

        public CharacterNameData GetCharacterNameData() => m_characterNameData;

        public Transform GetBodyModelTransform() => m_bodyModel;

        public int GetCurrentSkinID() => m_currentSkinID;

        public void SetHairMaterial(Material hairMaterial)
        {
            m_hairRenderer.material = hairMaterial;
            SetEyebrowMaterial(hairMaterial);
            Debug.Log($"hair {m_hairRenderer.material.name}, eyebrows {string.Join(", ", m_faceRenderer.materials.Select(m => m == null ? "none" : m.name))}", this);
        }

        public void ResetHairMaterial() => SetHairMaterial(GetDefaultHairMaterial());

        public void SetLockHipPosition(bool locked, Vector3 hipPosition, bool networked = true)
        {
            m_hipLocked = locked;
            m_lockedHipPosition = hipPosition;
        }

        public void ResetLockHipPosition() => SetLockHipPosition(false, Vector3.zero);

        public void SetChestTargetLookAt(Vector3 target) => m_chestTargetLookAt = target;

        public void AddHideBodyCounter()
        {
            if (m_hideBodyCounter++ == 0)
            {
                m_bodyModel.gameObject.SetActive(false);
                Debug.Log("body hidden", this);
            }
        }

        public void RemoveHideBodyCounter()
        {
            if (m_hideBodyCounter > 0 && --m_hideBodyCounter == 0)
            {
                m_bodyModel.gameObject.SetActive(true);
                Debug.Log("body shown", this);
            }
        }
    }
}
