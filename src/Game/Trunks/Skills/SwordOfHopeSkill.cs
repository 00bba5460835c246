/*
 * Handles a 3 second cutscene skill that summons a special sword. On entry every instance draws
 * the sword and locks the hip position. The controlling instance also turns off gravity, plays the
 * animation and sounds, and grants 4 seconds of Immune. FixedUpdate spawns a charge effect on the
 * held sword at 0.5 seconds and activates the sword's effect at 1.8 seconds on the controlling
 * instance. It returns to the main state after 3 seconds. On exit the sword is sheathed, and the
 * hip lock is released after a short delay.
 */
using BepInEx.Configuration;
using EntityStates;
using NS_KingModUtilities;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace NS_Trunks
{
    public class SwordOfHopeSkill : CharacterModSkillState
    {
        public const string SkillName = "Sword Of Hope";

        public const float BaseKiCost = 300f;

        /// <summary>
        /// After this time the controlling instance returns to the main state.
        /// </summary>
        private const float cutsceneTime = 3f;

        private float m_triggerTime = 1.8f;
        private float m_triggerChargeFXTime = 0.5f;

        private const string m_animState = "Sword_Of_Hope_Skill_0";

        private bool m_triggered = false;
        private bool m_triggeredChargeFX = false;

        private SwordHandler m_swordHandler;
        private LightSwordHandler m_lightSwordHandler;

        public static string GetSkillDescription()
        {
            return
                string.Format(
                MainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0")) + "\n" +
                "With an unwavering spirit, summon the Sword of Hope\n" +
                "Granting a bonus " + MainPlugin.ColorText(KingUtil.MultToPercent(LightSwordHandler.m_maxDamageMultBoost * LightSwordHandler.m_hopeSwordMult).ToString() + "% Damage", "#E5C962") + " and " + MainPlugin.ColorText((LightSwordHandler.m_maxCritBoost * LightSwordHandler.m_hopeSwordMult).ToString() + "% Critical Strike Chance", "#E5C962") + " while active." + "\n" +
                MainPlugin.ColorText("This skill requires ", "#03f4fc") + MainPlugin.ColorText("Light Charge ", "#097CFF") + MainPlugin.ColorText("to be full and consumes it over time", "#03f4fc")
                );
        }

        public override void OnEnter()
        {
            base.OnEnter();

            m_swordHandler = GetComponent<SwordHandler>();
            m_lightSwordHandler = GetComponent<LightSwordHandler>();

            // The sword is drawn and the hip lock is set on every instance, before the authority
            // check, so all clients see the pose.
            GetComponent<SwordHandler>().HoldSword();

            GetCharacterModelSwap().SetLockHipPosition(true, new Vector3(0f, 1.15f, 0f), true);

            if (!isAuthority)
            {
                return;
            }

            // Everything below runs only on the controlling instance. RemoveGravityDisableCounter
            // in OnExit is gated the same way, so the counter stays balanced.
            m_canBeStunned = false;

            AddGravityDisableCounter();

            PlaySkillAnimation(m_animState, 0.2f, 0, true, true);

            GetNetworkHandler().PlaySoundNetworked(gameObject, TrunksSounds.trx_swordofhope_charge, 100, false);
            GetNetworkHandler().PlaySoundNetworked(gameObject, TrunksSounds.trx_swordofhope_charge_voice, 100, true);

            // Immunity lasts 4 seconds, one second longer than the 3 second cutscene.
            GetNetworkHandler().ApplyBuffNetworked(gameObject, RoR2Content.Buffs.Immune.buffIndex, 4f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (fixedAge > cutsceneTime)
            {
                if (isAuthority)
                {
                    outer.SetNextStateToMain();
                }
            }
            else
            {
                // m_triggered is set on every instance, even though only the controlling one
                // activates the sword. This stops the check from repeating on any instance.
                if (!m_triggered && fixedAge > m_triggerTime)
                {
                    if (isAuthority)
                    {
                        GetComponent<LightSwordHandler>().ActivateSwordOfHope();
                    }
                    m_triggered = true;
                }

                // The charge effect is spawned on every instance once fixedAge passes 0.5 seconds.
                if(!m_triggeredChargeFX && fixedAge > m_triggerChargeFXTime)
                {
                    TriggerChargeFX();
                    m_triggeredChargeFX = true;
                }
            }

            if (isAuthority)
            {
                // Setting velocity to zero every tick holds the character in place for the whole
                // cutscene.
                characterMotor.velocity = Vector3.zero;
            }
        }

        private void TriggerChargeFX()
        {
            GameObject fxref = MainPlugin.SpawnFX(TrunksAssets.SwordOfHope_Charge_FX, m_swordHandler.GetHeldSwordGO().transform.position, Quaternion.identity, 4f);
            // Parenting with worldPositionStays true keeps the effect where it was spawned and
            // then lets it follow the sword as it moves.
            fxref.transform.SetParent(m_swordHandler.GetHeldSwordGO().transform, true);
        }


        public override void OnExit()
        {
            base.OnExit();
            GetComponent<SwordHandler>().SheatheSword();

            // Invoke calls ResetLockHipPosition by name after 0.2 seconds, so that method's name
            // must match this string.
            GetCharacterModelSwap().Invoke("ResetLockHipPosition", 0.2f);

            if (!isAuthority)
            {
                return;
            }

            RemoveGravityDisableCounter();

            ResetCameraPosition();
            PlaySkillAnimation("Idle", 0.2f, 0, true, true);
        }
    }
}
