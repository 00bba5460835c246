/*
 * Handles a short ranged explosion attack that fires once and then returns the character to its
 * main state. On entry it locks the character in place, changes the camera and records the
 * horizontal aim direction. The fixed-update loop triggers the blast once after 0.2 seconds and
 * ends the state after 1 second. The blast overlaps a sphere in front of the character, damages
 * each enemy body once, and spawns effects, sounds and camera shake. On exit the hip lock, gravity
 * counter and camera change from entry are undone.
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
    public class ChangeTheFutureSkill : CharacterModSkillState
	{
        public static string SkillName = "Change The Future";

        /// <summary>
        /// The state ends once fixedAge reaches SkillDuration, and the blast fires once fixedAge
        /// passes FireSkillTime, so FireSkillTime must stay below SkillDuration or the blast never
        /// fires.
        /// </summary>
        public float SkillDuration = 1f;
        public float FireSkillTime = 0.2f;

        /// <summary>
        /// The damage sphere has this radius and is centred m_skillForwardOffset units in front of
        /// the character.
        /// </summary>
        private float m_skillCollisionRadius = 10f;
        private float m_skillForwardOffset = 3f;
        private float m_skillCoeff = 1f;
        /// <summary>
        /// Each hit deals damageStat times this value, so a character with damageStat 12 deals 120
        /// per enemy.
        /// </summary>
        public const float SkillDamageMult = 10f;

        public const int BaseKiCost = 100;

        private string m_skillAnimationName = "ChangeTheFuture_Skill_0";

        /// <summary>
        /// This flag keeps FireBlast to a single call, because FixedUpdate keeps running after
        /// FireSkillTime has passed.
        /// </summary>
        private bool m_hasFired = false;
        /// <summary>
        /// This direction is taken once on entry, so the blast effect keeps its spawn offset even
        /// if the aim changes before the blast fires.
        /// </summary>
        private Vector3 m_startingDirection;

        public static string GetSkillDescription()
        {
            return
                string.Format(
                MainPlugin.CreateKiCostDescription(BaseKiCost.ToString()) +
                "\n" +
                "Quickly fire a large explosion! \n" +
                "Damaging all enemies in front, Dealing " +
                    MainPlugin.CreateDamageDescription(GetDisplayBaseDamage()) + "!\n");
        }

        public static string GetDisplayBaseDamage()
        {
            // 10 × 100 gives "1000", the damage percent shown in the description.
            const float basedamage = ChangeTheFutureSkill.SkillDamageMult * 100f;
            return basedamage.ToString();
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Setup runs only on the controlling instance, which is also the only instance that
            // fires the blast. The prepare sound below plays on every instance.
            if (isAuthority)
            {
                m_canBeStunned = false;

                PlaySkillAnimation(m_skillAnimationName, 0.1f, 0, true, true);
                StartAimMode(SkillDuration, true);

                // This lock is released in OnExit under the same authority check.
                m_characterModelSwap.SetLockHipPosition(true, new Vector3(0f, 1.1f, 0f), true);

                // OnExit removes this with a matching RemoveGravityDisableCounter call, so the
                // counter stays balanced.
                AddGravityDisableCounter();

                characterDirection.moveVector = GetAimRayDirection();

                MultiplyCameraPosition(1.75f);

                m_startingDirection = GetAimRayDirectionXZ();
            }

            MainPlugin.PlaySoundEvent(gameObject, BaseSounds.prepare_move_0, 100);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (isAuthority)
            {
                // Setting velocity to zero every tick holds the character in place while gravity
                // is disabled.
                characterMotor.velocity = Vector3.zero;

                // Because fixedAge > 0.2 is checked, the blast fires on the first fixed step after
                // 0.2 seconds.
                if (!m_hasFired && fixedAge > FireSkillTime)
                {
                    FireBlast();
                    m_hasFired = true;
                }

                // SetNextStateToMain ends the skill at 1 second, whether or not anything was hit.
                if (fixedAge >= SkillDuration)
                {
                    outer.SetNextStateToMain();
                }
            }
        }

        private void FireBlast()
        {
            ApplyDamage();

            // The visual is placed at the right hand, pushed 3 units along the stored horizontal
            // direction. This can differ from the damage sphere, which is centred on the
            // character's transform.
            Vector3 blastPosition = GetRightHandBonePosition() + (m_startingDirection * m_skillForwardOffset);

            GetNetworkHandler().SpawnFXNetworked(TrunksAssets.ChangeTheFuture_Explode_FX, blastPosition, Quaternion.identity, 1f, -1f, false);

            // A local instance is spawned here, alongside the networked one, so that its Xft
            // layers can be pointed along the current horizontal aim.
            var blastRef = MainPlugin.SpawnFX(TrunksAssets.ChangeTheFuture_Explode_FX,
                blastPosition,
                Quaternion.identity,
                1f);

            Xft.EffectLayer[] array = blastRef.GetComponentsInChildren<Xft.EffectLayer>();

            foreach (Xft.EffectLayer effectLayer in array)
            {
                effectLayer.OriVelocityAxis = GetAimRayDirectionXZ().normalized;
            }

            GetNetworkHandler().PlaySoundNetworked(gameObject, TrunksSounds.trx_changethefuture_fire, 100, false);
            GetNetworkHandler().PlaySoundNetworked(gameObject, TrunksSounds.trx_changethefuture_fire_voices, 70, true);
            MainPlugin.CreateCameraShake(base.transform.position, 0.75f, 50f, 2f, 180f, 0f, true);
        }

        public override void OnExit()
        {
            if (isAuthority)
            {
                PlaySkillAnimation("Idle", 0.15f, 0, true, true);

                RemoveGravityDisableCounter();

                m_characterModelSwap.SetLockHipPosition(false, default(Vector3), true);

                ResetCameraPosition();
            }

            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            // Only interrupts of Vehicle priority or higher can cut this state short.
            return EntityStates.InterruptPriority.Vehicle;
        }

        private void ApplyDamage()
        {
            // The sphere uses the entityPrecise layer, so it returns individual hurtbox colliders
            // rather than one collider per body.
            var collidedEnemies = CollectEnemies(m_skillCollisionRadius, transform.position + (characterDirection.forward * m_skillForwardOffset));

            // The large hit sound plays only when at least one target took damage.
            if(!ColliderDamage(collidedEnemies, SkillDamageMult, m_skillCoeff))
            {
                return;
            }

            GetNetworkHandler().PlaySoundNetworked(gameObject, BaseSounds.hits_large, 100, false);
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

                // An enemy with several hurtboxes shares one HurtBoxGroup. Skipping groups already
                // listed means each body is damaged at most once per call.
                bool foundHurtboxGroup = groups.Where(x => x == component.hurtBoxGroup).Count() > 0;

                if (foundHurtboxGroup)
                {
                    continue;
                }

                // This check skips hurtboxes that belong to the caster's own health component.
                if (!(component == null) && !(component.healthComponent == base.healthComponent))
                {
                    // Same-team targets are hit only when friendly fire is not Off.
                    if (component.teamIndex != teamComponent.teamIndex || FriendlyFireManager.friendlyFireMode != FriendlyFireManager.FriendlyFireMode.Off)
                    {
                        groups.Add(component.hurtBoxGroup);

                        DamageInfo info = new DamageInfo();
                        info.damage = damageStat * damageMulti;
                        info.attacker = gameObject;
                        info.procCoefficient = coeff;
                        info.position = component.transform.position;
                        info.crit = RollCrit();

                        GetNetworkHandler().ApplyDamageNetworked(info, component.healthComponent.gameObject);

                        // The hit effect appears at the point on the hurtbox collider closest to
                        // the caster.
                        Vector3 pos = component.collider.ClosestPoint(transform.position);
 
                        MainPlugin.SpawnFX(BaseAssets.HitFX, pos, Quaternion.identity, 1f);
                    }
                }
            }

            if (groups == null)
            {
                return false;
            }

            // Returns true if any body was damaged. ApplyDamage uses this to decide whether to
            // play the hit sound.
            return groups.Count() > 0;
        }
    }
}
