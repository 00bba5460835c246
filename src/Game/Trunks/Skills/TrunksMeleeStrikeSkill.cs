/*
 * A sword melee combo built on MeleeStrikeSkill that overrides its hooks. On entering it holds the
 * sword, and on exiting it sheathes it. While the hope sword is active it doubles the base
 * collision radius, and each damage application boosts light charge. It also supplies animation
 * names, swing voice IDs, the hit sound and a five-entry attack table.
 */
using NS_KingModUtilities;
using UnityEngine;

namespace NS_Trunks {
    public class TrunksMeleeStrikeSkill : MeleeStrikeSkill {

        public const string SkillName = "Sword Strike";

        /// <summary>
        /// Used only to build the skill description text.
        /// </summary>
        private const float m_skillDamage = 3.2f;
        private const float m_collisionForwardOffsetMult = 2f;

        private SwordHandler m_swordSheatheHandler;
        private LightSwordHandler m_lightSwordHandler;

        public override void OnEnter() {
            // Both handlers are fetched before base.OnEnter, so they are already set when the base
            // class starts running.
            m_swordSheatheHandler = GetComponent<SwordHandler>();
            m_lightSwordHandler = GetComponent<LightSwordHandler>();

            if (m_swordSheatheHandler != null) {
                m_swordSheatheHandler.HoldSword();
            }

            base.OnEnter();
        }

        public override void OnExit() {
            if (m_swordSheatheHandler != null) {
                m_swordSheatheHandler.SheatheSword();
            }

            base.OnExit();
        }

        protected override float GetCollisionForwardOffsetMult() {
            return m_collisionForwardOffsetMult;
        }

        protected override float GetCollisionRadius() {
            float collisionRadius = base.GetCollisionRadius();
            // Doubles whatever radius the base class returns while the hope sword is active.
            if (m_lightSwordHandler.GetHopeSwordActive()) {
                collisionRadius *= 2f;
            }

            return collisionRadius;
        }

        protected override bool ShowSwingFX() {
            return false;
        }

        protected override void OnDamageApplied() {
            base.OnDamageApplied();

            if (m_lightSwordHandler != null) {
                m_lightSwordHandler.BoostLightCharge_Minor();
            }
        }

        public static string GetSkillDescription(bool displayAutoMove) {
            return CreateBaseSkillDescription(m_skillDamage, displayAutoMove);
        }

        protected override string ConstructMeleeAttackAnimName(int num) {
            // Zero-pads the number to three digits, so 4 gives ATC_004 and 12 gives ATC_012.
            // Numbers of 100 or more get four digits.
            if (num < 10) {
                return string.Format("TRX_BAS_BONE|TRX_BAS_BONE|TRX_ATC_00{0}|Base Layer", num);
            } else {
                return string.Format("TRX_BAS_BONE|TRX_BAS_BONE|TRX_ATC_0{0}|Base Layer", num);
            }
        }

        protected override uint GetSwingVoiceSoundID(int voiceIdx) {
            uint voiceSoundID = 0;
            // Indices outside 0 to 4 leave the ID at 0.
            switch (voiceIdx) {
                case 0: {
                        voiceSoundID = TrunksSounds.trx_primary_swing_0;
                        break;
                    }

                case 1: {
                        voiceSoundID = TrunksSounds.trx_primary_swing_1;
                        break;
                    }

                case 2: {
                        voiceSoundID = TrunksSounds.trx_primary_swing_2;
                        break;
                    }

                case 3: {
                        voiceSoundID = TrunksSounds.trx_primary_swing_3;
                        break;
                    }

                case 4: {
                        voiceSoundID = TrunksSounds.trx_primary_swing_4;
                        break;
                    }
            }

            return voiceSoundID;
        }

        protected override uint GetHitSound() {
            return TrunksSounds.trx_sword_hits;
        }

        protected override void InitMeleeAttackData() {
            // The table depends on m_lockedMovement, so that field must hold its final value
            // before the base class calls this.
            GenerateMeleeAttackData(m_lockedMovement);
        }

        private void GenerateMeleeAttackData(bool isLocked) {
            // There are five combo steps. Steps 1 and 3 reuse clip 5, and the third argument is 0
            // when movement is locked and 1 otherwise.
            m_meleeAttacks = new NewMeleeAttackData[] {
                new NewMeleeAttackData(ConstructMeleeAttackAnimStateName(0), ConstructMeleeAttackAnimName(4), isLocked?0:1, BaseSounds.primary_swing_0, 0, 0.19f, 0.15f, false),
                new NewMeleeAttackData(ConstructMeleeAttackAnimStateName(1), ConstructMeleeAttackAnimName(5), isLocked?0:1, BaseSounds.primary_swing_1, 1, 0.21f, 0.15f, true),
                new NewMeleeAttackData(ConstructMeleeAttackAnimStateName(2), ConstructMeleeAttackAnimName(2), isLocked?0:1, BaseSounds.primary_swing_0, 2, 0.33f, 0.15f, true),
                new NewMeleeAttackData(ConstructMeleeAttackAnimStateName(3), ConstructMeleeAttackAnimName(5), isLocked?0:1, BaseSounds.primary_swing_1, 3, 0.21f, 0.15f, false),
                new NewMeleeAttackData(ConstructMeleeAttackAnimStateName(4), ConstructMeleeAttackAnimName(8), isLocked?0:1, BaseSounds.primary_swing_0, 4, 0.14f, 0.15f, true)
            };
        }

        protected override void LockHipPosition() {
            GetCharacterModelSwap().SetLockHipPosition(true, new Vector3(0,1.15f,0), true);
        }

    }

}
