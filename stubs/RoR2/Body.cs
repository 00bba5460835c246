// Stand-in for Risk of Rain 2's bodies: CharacterBody stats and timed buffs, HealthComponent taking DamageInfo (crit,
// armor, no damage while Immune or HiddenInvincibility), teams, hurt boxes and friendly fire.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    public enum BuffIndex
    {
        None = -1
    }

    public class BuffDef
    {
        public string name;
        public BuffIndex buffIndex;
    }

    public static class BuffCatalog
    {
        internal static readonly List<BuffDef> s_buffDefs = new List<BuffDef>();

        public static BuffDef GetBuffDef(BuffIndex buffIndex) => s_buffDefs[(int)buffIndex];

        internal static BuffDef Add(string name)
        {
            var buffDef = new BuffDef { name = name, buffIndex = (BuffIndex)s_buffDefs.Count };
            s_buffDefs.Add(buffDef);
            return buffDef;
        }
    }

    public static class RoR2Content
    {
        public static class Buffs
        {
            public static readonly BuffDef Immune = BuffCatalog.Add("Immune");
            public static readonly BuffDef HiddenInvincibility = BuffCatalog.Add("HiddenInvincibility");
            public static readonly BuffDef ArmorBoost = BuffCatalog.Add("ArmorBoost");
        }
    }

    public class CharacterMaster : MonoBehaviour
    {
    }

    public class CharacterBody : MonoBehaviour
    {
        public float baseDamage = 12f, baseCrit = 1f, baseArmor, baseRegen = 1f, baseMoveSpeed = 7f, baseAttackSpeed = 1f;
        public float damage, crit, armor, regen, moveSpeed, attackSpeed;
        public bool isPlayerControlled;
        public CharacterMaster master;
        private readonly List<(BuffIndex buff, float end)> m_timedBuffs = new List<(BuffIndex, float)>();

        public IEnumerable<string> activeBuffNames => m_timedBuffs.Select(b => BuffCatalog.GetBuffDef(b.buff).name);

        /// <summary>
        /// Stats are copied once from the base values, with no level, items or buffs applied. The
        /// game's RecalculateStats recomputes them whenever those change.
        /// </summary>
        private void Awake()
        {
            damage = baseDamage;
            crit = baseCrit;
            armor = baseArmor;
            regen = baseRegen;
            moveSpeed = baseMoveSpeed;
            attackSpeed = baseAttackSpeed;
        }

        public void AddTimedBuff(BuffIndex buffIndex, float duration)
        {
            m_timedBuffs.RemoveAll(b => b.buff == buffIndex);
            m_timedBuffs.Add((buffIndex, Time.time + duration));
            Debug.Log($"buff {BuffCatalog.GetBuffDef(buffIndex).name} {duration:0.##}s", this);
        }

        public bool HasBuff(BuffDef buffDef) => m_timedBuffs.Any(b => b.buff == buffDef.buffIndex);

        private void FixedUpdate()
        {
            foreach (var buff in m_timedBuffs.Where(b => b.end <= Time.time).ToList())
            {
                m_timedBuffs.Remove(buff);
                Debug.Log($"buff {BuffCatalog.GetBuffDef(buff.buff).name} ended", this);
            }
        }
    }

    [Flags]
    public enum DamageType
    {
        Generic = 0,
        Stun1s = 1,
        IgniteOnHit = 2,
        Freeze2s = 4
    }

    public enum DamageColorIndex
    {
        Default
    }

    public class DamageInfo
    {
        public float damage, procCoefficient = 1f;
        public GameObject attacker;
        public Vector3 position;
        public bool crit;
        public DamageType damageType;
    }

    public class HealthComponent : MonoBehaviour
    {
        /// <summary>
        /// Settable fields here, defaulting to 110. In the game, fullHealth is a read-only value
        /// derived from the body's maximum health.
        /// </summary>
        public float fullHealth = 110f, health = 110f;

        public bool alive => health > 0f;

        public void TakeDamage(DamageInfo damageInfo)
        {
            var body = GetComponent<CharacterBody>();
            if (body.HasBuff(RoR2Content.Buffs.Immune) || body.HasBuff(RoR2Content.Buffs.HiddenInvincibility))
            {
                Debug.Log("immune to the hit", this);
                return;
            }
            float amount = damageInfo.damage * (damageInfo.crit ? 2f : 1f) * 100f / (100f + body.armor);
            health = Mathf.Max(0f, health - amount);
            Debug.Log($"takes {amount:0.0} damage{(damageInfo.crit ? " (crit)" : "")} from {damageInfo.attacker.name}", this);
            foreach (DamageType effect in new[] { DamageType.Stun1s, DamageType.IgniteOnHit, DamageType.Freeze2s }.Where(e => (damageInfo.damageType & e) != 0))
            {
                Debug.Log(effect == DamageType.Stun1s ? "stunned" : effect == DamageType.IgniteOnHit ? "ignited" : "frozen 2s", this);
            }
            if (!alive)
            {
                Debug.Log("dies", this);
                // The body is destroyed at once on death here, whereas the game hands death to its
                // death-state components.
                Destroy(gameObject);
            }
        }
    }

    public enum TeamIndex
    {
        None = -1,
        Neutral,
        Player,
        Monster
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex;
    }

    public class HurtBoxGroup : MonoBehaviour
    {
    }

    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
        public HurtBoxGroup hurtBoxGroup;

        public Collider collider => GetComponent<Collider>();

        public TeamIndex teamIndex => healthComponent.GetComponent<TeamComponent>().teamIndex;
    }

    public static class FriendlyFireManager
    {
        public enum FriendlyFireMode
        {
            Off,
            FriendlyFire,
            FreeForAll
        }

        public static FriendlyFireMode friendlyFireMode = FriendlyFireMode.Off;
    }

    public struct LayerIndex
    {
        public LayerMask mask;

        public static readonly LayerIndex entityPrecise = new LayerIndex { mask = new LayerMask { value = 1 << 13 } };
    }
}
