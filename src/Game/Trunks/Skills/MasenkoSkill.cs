/*
 * Configures a hand-fired charged beam for the shared beam charge base state. All behaviour comes
 * from the values in InitSkillValues. ChildCanFireBeam adds no extra condition, and the lifecycle
 * overrides only call through to the base.
 */
using NS_KingModUtilities;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using NS_KingModUtilities;
using static UnityEngine.UI.GridLayoutGroup;
using NS_KingModUtilities.CoreInfo;
using NS_KingModUtilities.BuffInfos;
using NS_KingModUtilities.FX;
using UnityEngine.PlayerLoop;

namespace NS_Trunks
{
    public class MasenkoSkill : BaseBeamChargeSkillState
	{
        public const string SkillName = "Masenko";

        /// <summary>
        /// BaseKiCost is a mutable static, unlike the const values in the other skills. The
        /// description formats it with no decimal places.
        /// </summary>
        public static float BaseKiCost = 70f;

        public const float beamBaseDamageMult = 18.5f;

        protected override void InitSkillValues()
        {
            m_beamChargeValues.addBSB = true;
            // While charging, the character gets extra armor and moves at half speed.
            m_beamChargeValues.bsb_baseArmorAdd = 25f;
            m_beamChargeValues.bsb_multMovementSpeed = 0.5f;

            // After 0.6 seconds the charge is long enough to fire.
            m_beamChargeValues.beamMinChargeTime = 0.6f;

            m_beamChargeValues.chargeAnimationStateName = "Masenko_Skill_0";
            m_beamChargeValues.chargeFX = TrunksAssets.MasenkoChargeFX;
            m_beamChargeValues.chargeEffectLocation = EChargeEffectLocation.Hand;

            m_beamChargeValues.beamChargeSoundEventID = TrunksSounds.trx_masenko_charge;

            m_beamFireValuesToSend.beamDuration = 1f;
            m_beamFireValuesToSend.beamBaseRange = 150f;
            m_beamFireValuesToSend.beamBaseRadius = 1f;
            m_beamFireValuesToSend.beamBaseDamageMult = beamBaseDamageMult;

            m_beamFireValuesToSend.fireAnimationStateName = "Masenko_Skill_1";
            m_beamFireValuesToSend.beamFX = TrunksAssets.MasenkoFX;
            m_beamFireValuesToSend.fireBeamLocation = EFireBeamLocation.HAND;

            m_beamFireValuesToSend.beamFireSoundID = BaseSounds.beam_fire_5;
            m_beamFireValuesToSend.beamFireVoiceSoundID = TrunksSounds.trx_masenko_voice;
            // These odds control how often the fire voice line plays alongside the fire sound.
            m_beamFireValuesToSend.beamFireVoiceSoundOdds = 50;
        }

        protected override bool ChildCanFireBeam()
        {
            // Returning true means firing depends only on the base state's own checks.
            return true;
        }

        public static string GetSkillDescription()
        {
            return
                string.Format(
                MainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0")) +
                "\n" +
                "Unleash the signature Masenko, " +
                "Dealing " + MainPlugin.CreateDamageDescription(GetDisplayBaseDamage()) + " per second whilst the blast is active!");
        }

        public static string GetDisplayBaseDamage()
        {
            // 18.5 × 100 gives "1850", the damage percent per second shown in the description.
            return (beamBaseDamageMult * 100f).ToString();
        }

        public override void OnEnter()
        {
            base.OnEnter();
        }


        public override void Update()
        {
            base.Update();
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
            // Only interrupts of Vehicle priority or higher can stop the skill.
            return EntityStates.InterruptPriority.Vehicle;
        }
    }
}
