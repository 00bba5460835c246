/*
 * Handles this character's transformation events. It plays first-time and start voice lines and
 * runs a longer scripted cutscene for "Super Saiyan Rage". It also adds a meter-based condition on
 * when the sword of hope skill may be used. The cutscene schedules timed steps with Invoke and
 * unlocks ki when its state exits.
 */
using NS_KingModUtilities;
using RoR2;
using UnityEngine;

namespace NS_Trunks
{
    public class TrunksTransformationHandler : TransformationHandler
    {
        private LightSwordHandler m_lightSwordHandler;


        protected override void Start()
        {
            // Cached for AdditionalCheckForUniqueTransformationSkill, which reads the light charge
            // state.
            m_lightSwordHandler = GetComponent<LightSwordHandler>();
            return;
        }

        protected override void OnTransformedFirstTime(MainTransformationState mTState)
        {
            if (mTState != null)
            {
                uint soundEvent = 0;
                // Matches on the display name. Names not listed leave soundEvent at 0, and that
                // value is still passed to PlaySoundNetworked.
                switch (mTState.GetName())
                {
                    case "Super Saiyan":
                        soundEvent = TrunksSounds.trx_first_ssj_voice;
                        break;
                    case "Ascended Super Saiyan":
                        soundEvent = TrunksSounds.trx_first_assj_voice;
                        break;
                    case "Ultra Super Saiyan":
                        soundEvent = TrunksSounds.trx_first_ussj_voice;
                        break;
                    case "Super Saiyan 2":
                        soundEvent = TrunksSounds.trx_first_ssj2_voice;
                        break;
                    default:
                        break;
                }

                GetNetworkHandler().PlaySoundNetworked(gameObject, soundEvent, 100, true);
            }
            return;
        }

        protected override void OnStartTransforming(MainTransformationState mTState)
        {
            GetNetworkHandler().PlaySoundNetworked(gameObject, TrunksSounds.trx_transformation_voices, 100, true);
            return;
        }

        protected override void TriggerCutsceneTransformation(MainTransformationState mTState, int nextETransformationStateIdx)
        {
            if (mTState.GetName() == "Super Saiyan Rage")
            {
                TriggerSuperSaiyanRageCutscene(mTState, nextETransformationStateIdx);
            }
            else
            {
                base.TriggerCutsceneTransformation(mTState, nextETransformationStateIdx);
            }
            return;
        }


        /// <summary>
        /// Timeline with cutsceneTime 7.5 and transformTime 4.5: at 0 ki is locked and immunity is
        /// applied for 9.5 seconds. At 2 seconds the visual changes to Super Saiyan. At 4.5 seconds
        /// the transformation sound and DelayedCutsceneTransformInto run. The shake lasts 6.85
        /// seconds, and the cutscene state ends at 7.5 seconds.
        /// </summary>
        private void TriggerSuperSaiyanRageCutscene(MainTransformationState mTState, int tIndex)
        {

            float cutsceneTime = 7.5f;
            float transformTime = 4.5f;

            if (mTState != null)
            {
                GetKiHandler().SetLockCurrentKi(true);
                ResetTransformations();
                // Stored before the delayed call is scheduled, so the target index is already set
                // when DelayedCutsceneTransformInto runs.
                m_delayedTransformationStateIdx = tIndex;
                if(mTState.GetCutsceneStartAura() != null)
                {
                    CreateStartAura(mTState.GetCutsceneStartAura());
                    GetNetworkHandler().SpawnFXNetworked(mTState.GetCutsceneStartAura(), transform.position, Quaternion.identity, 10f);
                }
                GetNetworkHandler().PlaySoundNetworked(gameObject, BaseSounds.prepare_move_0);
                GetNetworkHandler().PlaySoundNetworked(gameObject, TrunksSounds.trx_transformation_ssrg_cutscene);
                GetNetworkHandler().ApplyBuffNetworked(GetCharacterBody().gameObject, RoR2Content.Buffs.Immune.buffIndex, cutsceneTime + 2f);
                GetNetworkHandler().PlaySoundNetworked(gameObject, BaseSounds.rumble);
                // Invoke looks methods up by string, so renaming these methods stops the steps
                // from running without a compile error.
                Invoke("FakeTransformToSuperSaiyan", 2f);
                Invoke("FakeTransformationSound", transformTime);
                Invoke("DelayedCutsceneTransformInto", transformTime);
            }
            Wave wave = new Wave
            {
                amplitude = 0.1f,
                frequency = 180f,
                cycleOffset = 0f
            };
            ShakeEmitter.CreateSimpleShakeEmitter(transform.position, wave, cutsceneTime - 0.65f, 200f, false);
            if (GetCharacterDirection() != null)
            {
                GetNetworkHandler().PlayAnimationNetworked(GetCharacterDirection(), "SuperSaiyanRage_Transform", 0.15f);
            }
            TransformationCutsceneState cutsceneState = new TransformationCutsceneState();
            cutsceneState.cutsceneTime = cutsceneTime;
            cutsceneState.forceToGround = true;
            // Ki is unlocked when the cutscene state exits, which pairs with the lock above.
            cutsceneState.OnExit_Delegate += OnSuperSaiyanRageCutsceneEnd;
            GetEntityStateMachine().SetState(cutsceneState);
            return;
        }
        private void OnSuperSaiyanRageCutsceneEnd()
        {
            GetKiHandler().SetLockCurrentKi(false);
            return;
        }
        private void FakeTransformationSound()
        {
            GetNetworkHandler().PlaySoundNetworked(gameObject, BaseSounds.transformation);
            return;
        }

        private void FakeTransformToSuperSaiyan()
        {
            TransformInto_Visual(TransformationBank.FindLoadedTransformation("Super Saiyan"));
            return;
        }

        /// <summary>
        /// The sword of hope skill is blocked if it is already active. It is also blocked if the
        /// meter is not full and either the light sword is off or the ratio is 0.33 or less. For
        /// example, off at 100 is allowed, active at 50 is allowed, active at 30 is blocked, and
        /// off at 80 is blocked. Every other skill passes.
        /// </summary>
        public override bool AdditionalCheckForUniqueTransformationSkill(string skillName)
        {
            if(skillName == SwordOfHopeSkill.SkillName)
            {
                if(m_lightSwordHandler.GetHopeSwordActive() ||
                    (!m_lightSwordHandler.IsLightChargeFull() &&
                    ((m_lightSwordHandler.GetLightSwordActive() == false) ||
                    (m_lightSwordHandler.GetLightChargeRatio() <= 0.33f))))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
