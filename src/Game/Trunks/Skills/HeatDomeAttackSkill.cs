/*
 * Handles a charged beam skill that fires straight up. It fills the beam settings for a shared
 * charge-and-fire base state and adds a burning aura while charging. InitSkillValues supplies the
 * charge and fire values that the base state consumes. While charging, Update keeps the character
 * still, follows the character with the charge effect, widens the camera with charge, and deals
 * aura damage every 0.1 seconds. On entry an armor boost lasts for the minimum charge time, and on
 * exit a second boost lasts for the beam duration. The charge effect is kept until the beam has
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class HeatDomeAttackSkill : BaseBeamChargeSkillState
	{
        public const string SkillName = "Heat Dome Attack";

        public const float skillBaseDamageMult = 36f;

        /// <summary>
        /// This is the aura damage per second. It is split into ticks of m_auraDamageTimerMax
        /// seconds.
        /// </summary>
        public const float skillChargeAuraDamageMult = 3f;
        public const float skillChargeAuraRadius = 7f;
        /// <summary>
        /// Per the description, each second of charging adds damage and beam size. The actual
        /// scaling is applied by the base state through beamDamageChargeAddMult.
        /// </summary>
        public const float skillDamagePerChargeMult = 16f;

        public const float BaseKiCost = 100f;

        private GameObject m_chargeFX;
        private ShakeEmitter m_currentShake;

        /// <summary>
        /// The timer starts at 0, so the first aura tick happens on the first Update.
        /// </summary>
        private float m_auraDamageTimer;
        private const float m_auraDamageTimerMax = 0.1f;

        protected override void InitSkillValues()
        {
            m_beamChargeValues.chargeAnimationStateLayer = 0;
            m_beamChargeValues.chargeAnimationStateName = "HeatDomeAttack_Skill_0";

            // OnEnter applies an ArmorBoost buff for this same duration.
            m_beamChargeValues.beamMinChargeTime = 1.6f;

            m_beamChargeValues.addBSB = true;
            m_beamChargeValues.bsb_baseArmorAdd = 300f;

            m_beamChargeValues.beamChargeSoundEventID = TrunksSounds.trx_heatdomeattack_charge;
            m_beamChargeValues.chargeFX = null;

            // The description promises Ki use that rises the longer the skill charges. The base
            // state combines the base and added drain values to produce this.
            m_beamChargeValues.baseKiDrainPerSecond = 50f;
            m_beamChargeValues.addKiDrainPerSecond = 50f;

            // The character is held still during charging, and Update also sets velocity to zero
            // each frame.
            m_beamChargeValues.canMoveDuringCharge = false;
            m_beamChargeValues.canAimDuringCharge = false;

            // OnExit uses beamDuration both to keep the charge effect alive and to set the length
            // of the second ArmorBoost.
            m_beamFireValuesToSend.beamDuration = 3f;
            m_beamFireValuesToSend.beamBaseRange = 100f;
            m_beamFireValuesToSend.beamBaseRadius = 2.5f;
            m_beamFireValuesToSend.beamRadiusChargeAdd = 3.5f;
            m_beamFireValuesToSend.beamDamageChargeAddMult = skillDamagePerChargeMult;
            m_beamFireValuesToSend.beamBaseDamageMult = skillBaseDamageMult;
            m_beamFireValuesToSend.beamCoeff = 1f;
            m_beamFireValuesToSend.beamFX = TrunksAssets.HeatDomeAttackFX;

            m_beamFireValuesToSend.beamFireSoundID = BaseSounds.beam_fire_4;
            m_beamFireValuesToSend.beamFireVoiceSoundID = TrunksSounds.trx_heatdomeattack_fire_voices;

            m_beamFireValuesToSend.fireAnimationStateName = "HeatDomeAttack_Skill_1";

            // The beam always fires upward, whatever the aim.
            m_beamFireValuesToSend.forcedFireDirection = Vector3.up;
            m_beamFireValuesToSend.rotateChestToFiringDirection = false;
            m_beamFireValuesToSend.scaleBeamVisuals = true;
            
            m_beamFireValuesToSend.sendChargingCameraOffset = true;

            // TNSR is paired with customFireBeamLocation, which Update refreshes every frame.
            m_beamFireValuesToSend.fireBeamLocation = EFireBeamLocation.TNSR;
        }

        protected override bool ChildCanFireBeam()
        {
            // The beam cannot fire while the configured unique-skill key is held.
            return !Input.GetKey(MainPlugin.Config_UniqueSkillKey.Value);
        }

        public static string GetSkillDescription()
        {
            return
                string.Format(
                MainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0")) +
                "\n" +
                "Generate immense power to fire an energy wave upwards, " +
                "dealing " + MainPlugin.CreateDamageDescription(GetDisplayBaseDamage()) + " per second whilst the blast is active!" + "\n" +
                "Burn nearby enemies while charging, dealing " + MainPlugin.CreateDamageDescription(GetDisplayChargeAuraDamage()) + " per second!\n" +
                "Consume additional Ki and increase damage by " + MainPlugin.CreateDamageDescription(GetDisplayDamagePerCharge()) + " and size per second of charging!\n" +
                MainPlugin.ColorText("Ki consumption gradually increases the longer you charge!", "#03f4fc"));
        }

        public static string GetDisplayBaseDamage()
        {
            // 36 × 100 gives "3600". The aura value is 3 × 100 = 300 and the per-charge value is
            // 16 × 100 = 1600.
            float basedamage = skillBaseDamageMult * 100f;
            return basedamage.ToString();
        }

        public static string GetDisplayChargeAuraDamage()
        {
            float basedamage = skillChargeAuraDamageMult * 100f;
            return basedamage.ToString();
        }

        public static string GetDisplayDamagePerCharge()
        {
            float baseDamagePerCharge = skillDamagePerChargeMult * 100f;
            return baseDamagePerCharge.ToString();
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // The charge effect is spawned on every instance, because Update moves it and OnExit
            // destroys it everywhere.
            m_chargeFX = MainPlugin.SpawnFX(TrunksAssets.HeatDomeAttackChargeFX, transform.position, Quaternion.identity, -1f);

            if (isAuthority)
            {
                m_canBeStunned = false;

                GetNetworkHandler().PlaySoundNetworked(this.gameObject, BaseSounds.prepare_move_0, 100, false);

                // This records the camera position at the start of the charge so the fire step can
                // use it, since sendChargingCameraOffset is true.
                m_beamFireValuesToSend.chargingCameraOffset = GetCameraPosition();

                GetNetworkHandler().ApplyBuffNetworked(characterBody.gameObject, RoR2Content.Buffs.ArmorBoost.buffIndex, m_beamChargeValues.beamMinChargeTime);
            }

            MainPlugin.PlayVoiceSoundEvent(this.gameObject, TrunksSounds.trx_heatdomeattack_charge_voice, 50);

            // This shake is given a very long duration and is destroyed explicitly in OnExit.
            m_currentShake = MainPlugin.CreateCameraShake(this.transform.position, 999f, 100f, 0.2f, 180f, 0f, false);
        }


        public override void Update()
        {
            base.Update();

            // The charge effect is moved to the character every frame so it stays attached.
            if(m_chargeFX != null)
            {
                m_chargeFX.transform.position = transform.position;
            }

            if (isAuthority)
            {
                characterMotor.velocity = Vector3.zero;

                // The beam origin is kept half a unit below the character's transform.
                m_beamFireValuesToSend.customFireBeamLocation = transform.position - new Vector3(0f, 0.5f, 0f);

                // The camera position becomes the original times 2 plus 0.7 times the charge
                // multiplier. With a multiplier of 1 that is 2.7 times the original.
                SetCameraPosition(GetOriginalCameraPosition() * 2f + GetOriginalCameraPosition() * (0.7f * GetChargeMult()));

                // The timer counts down using Time.deltaTime, so the aura ticks at a fixed rate
                // whatever the frame rate. Clamping stops it going below 0 or above 0.1.
                m_auraDamageTimer -= Time.deltaTime;
                m_auraDamageTimer = Mathf.Clamp(m_auraDamageTimer, 0, m_auraDamageTimerMax);

                if(m_auraDamageTimer <= 0)
                {
                    m_auraDamageTimer = m_auraDamageTimerMax;

                    // Each tick applies 3 × 0.1 = 0.3 times damageStat. Ten ticks per second give
                    // the 300% per second shown in the description.
                    ApplyDamage(skillChargeAuraRadius, skillChargeAuraDamageMult * (m_auraDamageTimerMax), 0u);
                }
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        public override void OnExit()
        {
            base.OnExit();

            if (m_chargeFX != null)
            {
                // The effect lives for 3.07 seconds after exit, which covers the 3 second beam.
                UnityEngine.Object.Destroy(m_chargeFX, m_beamFireValuesToSend.beamDuration + 0.07f);
            }

            if (m_currentShake != null)
            {
                UnityEngine.Object.Destroy(m_currentShake);
            }

            if (isAuthority)
            {
                ResetCameraPosition();

                // A second ArmorBoost covers the 3 second firing phase that follows the charge.
                GetNetworkHandler().ApplyBuffNetworked(characterBody.gameObject, RoR2Content.Buffs.ArmorBoost.buffIndex, m_beamFireValuesToSend.beamDuration);
            }
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Vehicle;
        }

        private void ApplyDamage(float collisionRadius, float damageMult, uint hitSoundID)
        {
            // The aura sphere is centred on the character itself, not offset forward.
            var collidedEnemies = CollectEnemies(collisionRadius, transform.position);

            if (!ColliderDamage(collidedEnemies, damageMult, 1f))
            {
                return;
            }

            MainPlugin.PlaySoundEvent(characterBody.gameObject, hitSoundID, 100);
        }

        private Collider[] CollectEnemies(float radius, Vector3 position)
        {
            return (Physics.OverlapSphere(position, radius, LayerIndex.entityPrecise.mask));
        }

        private bool ColliderDamage(Collider[] array, float damageMulti, float coeff)
        {
            var enumerable = from x in array
                             where x.GetComponent<HurtBox>() != null
                             select x;

            List<HurtBoxGroup> groups = new List<HurtBoxGroup>();

            foreach (Collider collider in enumerable)
            {
                HurtBox component = collider.GetComponentInChildren<HurtBox>();

                // Each HurtBoxGroup is damaged at most once per tick, even if several of its
                // hurtboxes are inside the sphere.
                bool foundHurtboxGroup = groups.Where(x => x == component.hurtBoxGroup).Count() > 0;

                if (foundHurtboxGroup)
                {
                    continue;
                }

                // The caster is excluded, and allies are hit only when friendly fire is not Off.
                if (!(component == null) && !(component.healthComponent == base.healthComponent))
                {
                    if (component.teamIndex != teamComponent.teamIndex || FriendlyFireManager.friendlyFireMode != FriendlyFireManager.FriendlyFireMode.Off)
                    {
                        groups.Add(component.hurtBoxGroup);

                        DamageInfo info = new DamageInfo();
                        info.damage = damageStat * damageMulti;
                        info.attacker = gameObject;
                        info.procCoefficient = coeff;
                        info.position = component.transform.position;
                        info.crit = RollCrit();
                        // Aura hits set the target on fire and stun it for one second.
                        info.damageType = (DamageType.IgniteOnHit | DamageType.Stun1s);

                        GetNetworkHandler().ApplyDamageNetworked(info, component.healthComponent.gameObject);

                        Vector3 pos = component.collider.ClosestPoint(transform.position);

                        MainPlugin.SpawnFX(BaseAssets.HitFX, pos, Quaternion.identity, 1f);
                    }
                }
            }

            if (groups == null)
            {
                return false;
            }

            // Returns true if any body was hit, which decides whether ApplyDamage plays its hit
            // sound.
            return groups.Count() > 0;
        }
    }
}
