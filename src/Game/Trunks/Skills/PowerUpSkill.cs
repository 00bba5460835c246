/*
 * Handles a short power-up built on the Ki charge state. It plays a fast transform animation
 * instead of the charge animation, and charging stops after 1.5 seconds with no Ki gained. At 0.8
 * seconds the controlling instance adds a bonus bundle of damage and health regen, together with
 * an aura effect. The bundle outlasts the skill.
 */
using BepInEx.Configuration;
using EntityStates;
using NS_KingModUtilities;
using NS_KingModUtilities.BonusStats;
using NS_KingModUtilities.CoreInfo;
using NS_KingModUtilities.FX;
using NS_KingModUtilities.ImprovedStates;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace NS_Trunks
{
    public class PowerUpSkill : KichargeSkill
    {
        public const string SkillName = "Inexperienced Power Up";
        private const string m_powerUpBSBName = "PowerUpBonus";

        private const float m_skillDuration = 1.5f;

        /// <summary>
        /// These values are converted from percentages with PercentToMult. The description converts
        /// them back with MultToPercent for display.
        /// </summary>
        public static float damageBoostMult = KingUtil.PercentToMult(30f);
        public static float healthRegenMult = KingUtil.PercentToMult(15f);
        /// <summary>
        /// With a value of zero, this charge state gives back no Ki while it runs.
        /// </summary>
        public const float kiPercentIncreasePerSecond = 0f;
        public const float bonusStatsLifeTime = 10f;

        public const float BaseKiCost = 50f;

        private const float m_timeToPowerUp = 0.8f;
        private bool m_powerUpGiven = false;

        public static string GetSkillDescription()
        {
            return
                MainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0")) +
                "\n" +
                "Channel your Saiyan strength, gaining " + MainPlugin.ColorText(KingUtil.MultToPercent(damageBoostMult).ToString() + "% Damage", "#E5C962") + " and " + MainPlugin.ColorText(KingUtil.MultToPercent(healthRegenMult).ToString() + "% Health Regen", "#00FF00") + " for " + bonusStatsLifeTime.ToString("n0") + " seconds!";
        }

        public override float GetKiPercentIncreasePerSecond()
        {
            return kiPercentIncreasePerSecond;
        }

        /// <summary>
        /// Charging continues only while fixedAge is under 1.5 seconds.
        /// </summary>
        protected override bool CanContinueCharging()
        {
            return fixedAge < m_skillDuration;
        }

        public override void OnEnter()
        {
            // This is set before base.OnEnter so the base state sees it during its own entry and
            // leaves out its charge animation.
            m_playChargeAnim = false;

            base.OnEnter();

            if (isAuthority)
            {
                PlaySkillAnimation("Generic_Transform_Fast", 0.1f, 0, true, true);
            }
        }

        public override void Update()
        {
            base.Update();

            // m_powerUpGiven makes sure the bundle is added only once. Only the controlling
            // instance adds it.
            if (isAuthority && !m_powerUpGiven && fixedAge > m_timeToPowerUp)
            {
                // The lifetime is 10 + 1.5 = 11.5 seconds, counted from 0.8 seconds into the
                // skill.
                BonusStatBundle bundle = new BonusStatBundle(m_powerUpBSBName, TrunksAssets.Aura_PowerUp_FX, bonusStatsLifeTime + m_skillDuration);

                BonusStat stat = new BonusStat("damage", 0f, damageBoostMult);
                // The same stat variable is reused for the regen entry after the damage entry has
                // been added.
                bundle.AddBonusStat(ref stat);

                stat = new BonusStat("regen", 0f, healthRegenMult);
                bundle.AddBonusStat(ref stat);

                GetBonusStatHandler().AddBonusStatBundle(bundle);

                MainPlugin.PlaySoundEvent(gameObject, BaseSounds.transformation, 100);

                m_powerUpGiven = true;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            // Only interrupts of Vehicle priority or higher can stop the power-up.
            return EntityStates.InterruptPriority.Vehicle;
        }
    }
}
