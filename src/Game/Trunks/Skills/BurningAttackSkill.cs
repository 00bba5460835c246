/*
 * Drives a timed charge-and-fire attack state. On entry the owning client plays the windup
 * animation and sounds, locks the hip and enters aim mode. Each fixed tick the chest tracks the
 * aim until the 1.5 second mark, when one damaging projectile and nine zero-damage companions
 * launch from the right hand. The character then stands still facing the aim until 2.25 seconds,
 * when the state returns to the main state. Two static setup methods clone a stock projectile
 * prefab and register both projectile kinds under the name constants that the firing code looks up
 * later.
 */
using System;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace NS_Trunks
{
    public class BurningAttackSkill : NS_KingModUtilities.CharacterModSkillState
    {
        /// <summary>
        /// Hides the base SkillName with this skill's own display name.
        /// </summary>
        public new static string SkillName = "Burning Attack";
        public const string ProjectileName = "BurningAttackProjectile";
        public const string ProjectileNameInvisibleBurn = "BurningAttackProjectileInvisibleBurn";
        public const float ProjectileCollisionRadius = 0.9f;
        public const float ProjectileExplosionCollisionRadius = 10f;

        /// <summary>
        /// Passed as the speed override to every projectile this state fires, both the damaging and
        /// the invisible kind.
        /// </summary>
        public new float kiblastProjectileSpeed = 140f;

        /// <summary>
        /// Multiplier on damageStat for the visible projectile. The description shows it as a
        /// percentage, so 17 becomes "1700".
        /// </summary>
        public const float kiblastBaseDamageMult = 17f;

        public new float kiblastCoeff = 1;

        /// <summary>
        /// Seconds from entry until the state hands control back to the main state. Firing happens
        /// earlier, at FireSkillTime, which leaves 0.75 seconds of recovery.
        /// </summary>
        public float SkillDuration = 2.25f;

        public float FireSkillTime = 1.5f;

        public const int BaseKiCost = 50;

        private string m_skillAnimationName = "BurningAttack_Skill_0";

        /// <summary>
        /// Set once the volley has gone, so it fires only once. It also switches FixedUpdate from
        /// aiming to standing still.
        /// </summary>
        private bool m_hasFired = false;

        /// <summary>
        /// One-shot flag for the ready cue. Unlike firing, this check runs on every instance, not
        /// just the authority.
        /// </summary>
        private bool m_hasTriggeredVoice = false;

        public static string GetSkillDescription()
        {
            return NS_KingModUtilities.MainPlugin.CreateKiCostDescription(BaseKiCost.ToString()) + "\nPerform a series of rapid arm movements, firing a flaming explosive ball of energy! \nExplodes on hit, Dealing " + NS_KingModUtilities.MainPlugin.CreateDamageDescription(GetDisplayBaseDamage()) + "!\n";
        }

        public static string GetDisplayBaseDamage()
        {
            return kiblastBaseDamageMult * 100f + "";
        }

        /// <summary>
        /// Setup runs only on the authority, and the sounds reach other clients through the network
        /// handler. Stun immunity and hover are granted for the whole state.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            if (base.isAuthority)
            {
                m_canBeStunned = false;
                m_allowHover = true;
                PlaySkillAnimation(m_skillAnimationName, 0.1f);
                StartAimMode(SkillDuration);
                m_characterModelSwap.SetLockHipPosition(locked: true, new Vector3(0f, 1.1f, 0f));
                GetNetworkHandler().PlaySoundNetworked(gameObject, TrunksSounds.trx_burningattack_start, 100);
                GetNetworkHandler().PlaySoundNetworked(gameObject, TrunksSounds.trx_burningattack_start_voice, 40, keepOldPlaying: true);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The ready cue plays 0.5 seconds before the volley, at the first tick past a fixedAge
            // of 1.0.
            if (!m_hasTriggeredVoice && fixedAge > FireSkillTime - 0.5f)
            {
                m_hasTriggeredVoice = true;
                GetNetworkHandler().PlaySoundNetworked(gameObject, TrunksSounds.trx_burningattack_ready, 100);
                GetNetworkHandler().PlaySoundNetworked(gameObject, TrunksSounds.trx_burningattack_voices, 50, keepOldPlaying: true);
            }
            if (base.isAuthority)
            {
                if (!m_hasFired)
                {
                    Vector3 aimRayDirection = GetAimRayDirection();
                    // The aim direction is passed through a 180° yaw about the origin before it
                    // becomes a chest look-at point 10 units from the body.
                    aimRayDirection = NS_KingModUtilities.MainPlugin.RotateAroundPoint(Vector3.zero, aimRayDirection, Quaternion.Euler(new Vector3(0f, 180f, 0f)));
                    m_characterModelSwap.SetChestTargetLookAt(base.transform.position + aimRayDirection * 10f);
                    // Uses a strict greater-than on fixedAge, so the volley happens on the first
                    // fixed tick past 1.5 seconds. Movement processing still runs on that same
                    // tick.
                    if (fixedAge > FireSkillTime)
                    {
                        FireProjectile();
                        m_hasFired = true;
                    }
                    ProcessMainStateMovement();
                }
                else
                {
                    // After firing, the character turns to the aim and its velocity is zeroed
                    // every tick, pinning it in place until the state ends.
                    base.characterDirection.moveVector = GetAimRayDirection();
                    base.characterMotor.velocity = Vector3.zero;
                }
                // The state ends on elapsed time alone, whether or not the volley fired.
                if (fixedAge >= SkillDuration)
                {
                    outer.SetNextStateToMain();
                }
            }
        }

        /// <summary>
        /// Plays the blast sound and one camera shake. It then fires the damaging projectile at
        /// damageStat × 17, followed by nine projectiles with zero damage, zero force and no crit,
        /// all from the same hand position and aim.
        /// </summary>
        private void FireProjectile()
        {
            GetNetworkHandler().PlaySoundNetworked(gameObject, TrunksSounds.trx_shiningswordslash_fireblast, 100);
            NS_KingModUtilities.MainPlugin.CreateCameraShake(base.transform.position, 0.25f, 50f, 1f, 180f, 0f, shakeDamp: true);
            FireProjectile(ProjectileName, damageStat * kiblastBaseDamageMult);
            for (int i = 0; i < 9; i++)
            {
                FireProjectile(ProjectileNameInvisibleBurn, 0f, 0f, canCrit: false);
            }
        }

        /// <summary>
        /// Resolves the prefab by name through the projectile catalog on each call, and skips the
        /// shot if the result is null. Crit is rolled from critStat only when canCrit is true.
        /// </summary>
        private void FireProjectile(string projectileName, float damage, float force = 1f, bool canCrit = true)
        {
            Vector3 position = GetRightHandBonePosition();
            Quaternion rotation = Util.QuaternionSafeLookRotation(GetAimRayDirection());
            GameObject projectilePrefab = ProjectileCatalog.GetProjectilePrefab(ProjectileCatalog.FindProjectileIndex(projectileName));
            if (projectilePrefab != null)
            {
                ProjectileManager.instance.FireProjectile(projectilePrefab, position, rotation, base.gameObject, damage, force, (canCrit && Util.CheckRoll(critStat, base.characterBody.master)), DamageColorIndex.Default, null, kiblastProjectileSpeed);
            }
        }

        /// <summary>
        /// Reverses the authority-side changes from OnEnter and FixedUpdate: the upper body goes
        /// back to idle, the chest look-at is cleared to the zero vector and the hip lock is
        /// released.
        /// </summary>
        public override void OnExit()
        {
            if (base.isAuthority)
            {
                PlaySkillAnimation("UpperIdle", 0.1f);
                m_characterModelSwap.SetChestTargetLookAt(Vector3.zero);
                m_characterModelSwap.SetLockHipPosition(locked: false, new Vector3());
            }
            base.OnExit();
        }

        /// <summary>
        /// Only interrupts at Vehicle priority or higher can replace this state, so ordinary
        /// skill-priority interrupts cannot cancel it.
        /// </summary>
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Vehicle;
        }

        /// <summary>
        /// Clones the stock mage lightning bomb prefab under ProjectileName. It adds a destroy
        /// component with a camera shake (1.1 s, radius 150, amplitude 2, frequency 180, decaying),
        /// an explosion sound and an explosion effect. It sets a 0.9 hit radius and a 10 blast
        /// radius, then registers the prefab with the Freeze2s damage type, passing
        /// BurningAttackProjectileGO and BlankGO as the remaining assets.
        /// </summary>
        public static void SetupBurningAttackProjectile()
        {
            GameObject gameObject = EnigmaticThunder.Modules.Prefabs.InstantiateClone(Resources.Load<GameObject>("prefabs/projectiles/MageLightningBombProjectile"), ProjectileName);
            NS_KingModUtilities.OnProjectileDestroyComponent onProjectileDestroyComponent = gameObject.AddComponent<NS_KingModUtilities.OnProjectileDestroyComponent>();
            onProjectileDestroyComponent.cameraShakeOnDestroy = true;
            onProjectileDestroyComponent.shakeDuration = 1.1f;
            onProjectileDestroyComponent.shakeRadius = 150f;
            onProjectileDestroyComponent.shakeAmplitude = 2f;
            onProjectileDestroyComponent.shakeDecayAmplitude = true;
            onProjectileDestroyComponent.shakeFrequency = 180f;
            onProjectileDestroyComponent.SoundIDToPlayOnDestroy = NS_KingModUtilities.BaseSounds.explosion_0;
            onProjectileDestroyComponent.ExplosionFX = TrunksAssets.BurningAttackExplosionFX;
            NS_KingModUtilities.MainPlugin.s_projectileRegistrationManager.InitProjectileImpactData(ref gameObject, fuseOnStick: false, ProjectileCollisionRadius, ProjectileExplosionCollisionRadius);
            NS_KingModUtilities.MainPlugin.s_projectileRegistrationManager.CreateNewProjectile(ProjectileName, DamageType.Freeze2s, gameObject, TrunksAssets.BurningAttackProjectileGO, NS_KingModUtilities.BaseAssets.BlankGO);
        }

        /// <summary>
        /// Uses the same clone and radii as the visible projectile. The destroy component is
        /// configured with no shake, sound ID 0 and no explosion effect, and BlankGO is passed for
        /// both asset slots.
        /// </summary>
        public static void SetupBurningAttackProjectile_InvisibleBurn()
        {
            GameObject gameObject = EnigmaticThunder.Modules.Prefabs.InstantiateClone(Resources.Load<GameObject>("prefabs/projectiles/MageLightningBombProjectile"), ProjectileNameInvisibleBurn);
            NS_KingModUtilities.OnProjectileDestroyComponent onProjectileDestroyComponent = gameObject.AddComponent<NS_KingModUtilities.OnProjectileDestroyComponent>();
            onProjectileDestroyComponent.cameraShakeOnDestroy = false;
            onProjectileDestroyComponent.SoundIDToPlayOnDestroy = 0u;
            onProjectileDestroyComponent.ExplosionFX = null;
            NS_KingModUtilities.MainPlugin.s_projectileRegistrationManager.InitProjectileImpactData(ref gameObject, fuseOnStick: false, ProjectileCollisionRadius, ProjectileExplosionCollisionRadius);
            NS_KingModUtilities.MainPlugin.s_projectileRegistrationManager.CreateNewProjectile(ProjectileNameInvisibleBurn, DamageType.Freeze2s, gameObject, NS_KingModUtilities.BaseAssets.BlankGO, NS_KingModUtilities.BaseAssets.BlankGO);
        }
    }
}
