/*
 * A held skill state that dashes toward a target, strikes repeatedly while the skill2 input is
 * held, and ends with a larger blast. Update moves through phases by fixedAge. During the first
 * m_dashTime seconds, other inputs may cancel the state. After that, the authority drives velocity
 * along the aim ray and runs a repeating damage timer, and Ki drains once m_minTimeExecuting has
 * also passed. Releasing the input or running out of Ki calls OnSkillFinish, which sets
 * m_shouldFinish and records m_timeFinished. From then on Update holds the character still, fires
 * OnFireFinalBlast 0.2s later, and returns to the main state at 0.8s. OnExit undoes the gravity
 * counter and the armor bundle added in OnEnter.
 */
using NS_KingModUtilities;
using RoR2;
using System.Collections.Generic;
using System.Linq;
using Unity;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace NS_Trunks {
    public class ShiningSwordAttackSkill : CharacterModSkillState {

        public static string SkillName = "Shining Sword Attack";
        /// <summary>
        /// Per-strike damage multiplier, applied to damageStat in ColliderDamage; the skill
        /// description multiplies it by 100 to show a percent.
        /// </summary>
        private static float m_damagePerHitPercent = KingUtil.PercentToMult(240);
        private static float m_finalBlastdamagePerHitPercent = KingUtil.PercentToMult(660);

        /// <summary>
        /// Fraction of maximum Ki drained per second while held, scaled by the slot's
        /// cooldownScale; for example, with 100 max Ki and a scale of 1 this drains 10 Ki per
        /// second.
        /// </summary>
        public static float m_kiCostPercentPerSecond = 0.1f;
        public static float BaseKiCost = 30f;

        /// <summary>
        /// Starts at 0, so the first strike lands on the first frame after the dash; after each
        /// strike it is reset to m_attackTimerMax.
        /// </summary>
        private float m_attackTimer;
        private float groundedForwardOffset = 1f;
        private float groundedRadius = 3f;
        private float fireBlastRadius = 6f;
        private float groundedMaxYDiff = 3f;
        /// <summary>
        /// Proc coefficient passed to every DamageInfo built by ColliderDamage.
        /// </summary>
        private float groundedCoef = 75f / 100f;
        private bool m_shouldFinish;
        private bool m_shouldEarlyFinish;
        private bool m_startSlashing;
        private float m_timeFinished;
        private bool m_fireFinalBlast;
        private float m_skillMovementSpeed = 12.5f;
        private float m_minTimeExecuting = 0.5f;
        private float m_dashTime = 0.25f;
        public const string m_bsbName = "ShiningSwordAttackBonus";
        /// <summary>
        /// Armor added through the bonus stat bundle named m_bsbName in OnEnter and removed by that
        /// name in OnExit.
        /// </summary>
        private const float m_baseArmorAdd = 40f;

        private string m_startAnimName = "ShiningSwordAttack_Dash";
        private string m_attackAnimName = "ShiningSwordAttack_0";
        private string m_attackAnimClipName = "ShiningSwordAttack_P1";
        private string m_endAnimName = "ShiningSwordAttack_1";

        private float m_attackTimerMax = 0.2f;

        private SwordHandler m_swordHandler;
        private LightSwordHandler m_lightSwordHandler;
        private Vector3 m_endingDirection;

        private float currentAnimDuration;

        private void ResetAttackTimer() {
            m_attackTimer = m_attackTimerMax;
        }

        /// <summary>
        /// Base strike radius is groundedRadius (3), doubled to 6 while the hope sword is active.
        /// </summary>
        protected float GetCollisionRadius() {
            float collisionRadius = groundedRadius;
            if (m_lightSwordHandler.GetHopeSwordActive()) {
                collisionRadius *= 2f;
            }

            return collisionRadius;
        }

        public override void OnEnter() {
            base.OnEnter();
            m_swordHandler = GetComponent<SwordHandler>();
            m_lightSwordHandler = GetComponent<LightSwordHandler>();
            m_animationSpeedMulti = 1f;
            m_skillAttackSpeedCap = 3f;

            // Only the authority plays animations, moves, grants the buff and adds the bonus
            // stats; OnExit undoes the gravity counter and the bundle under the same check.
            if (isAuthority) {
                //Get new attack speed for this new anim
                GetAnimationTime(m_attackAnimClipName);

                PlaySkillAnimation(m_startAnimName, 0, 0);

                AddGravityDisableCounter();

                TryMoveTowardsTarget(GetComponent<TargetTracker>(), 60, 55, 24, false);
                
                // Immunity lasts exactly the dash window, which is the period in which Update
                // still allows other inputs to cancel.
                GetNetworkHandler().ApplyBuffNetworked(characterBody.gameObject, RoR2Content.Buffs.Immune.buffIndex, m_dashTime);

                BonusStatBundle bonusStatBundle = new BonusStatBundle(m_bsbName, null, 0f);
                BonusStat bonusStat = new BonusStat("armor", m_baseArmorAdd, 0f);
                bonusStatBundle.AddBonusStat(ref bonusStat);
                GetBonusStatHandler().AddBonusStatBundle(bonusStatBundle);
            }
            else {
                // Non-authority copies hold the sword at once, while the authority holds it when
                // slashing begins in OnStartSlashing.
                if (m_swordHandler != null) {
                    m_swordHandler.HoldSword();
                }
            }

            MainPlugin.PlaySoundEvent(gameObject, BaseSounds.movement_dash, 100);
            MainPlugin.PlayVoiceSoundEvent(gameObject, TrunksSounds.trx_shiningswordslash_voices, 40);
            GetCharacterModelSwap().SetLockHipPosition(true, new Vector3(0, 1.15f, 0), true);

        }

        private float GetAttackSpeedScale() {
            // Only half of the bonus attack speed counts. At attackSpeed 2 this returns 1.5, so
            // the 0.2s strike timer elapses in about 0.133s.
            return (1f + ((characterBody.attackSpeed - 1f)*0.5f));
        }

        private void OnStartSlashing() {
            if (isAuthority) {
                //Get new attack speed for this new anim
                GetAnimationTime(m_attackAnimClipName);

                PlaySkillAnimation(m_attackAnimName, 0.1f, 0);
            }

            if (m_swordHandler != null) {
                m_swordHandler.HoldSword();
            }
        }


        public override void Update() {

            base.Update();

            if (!m_shouldFinish) {
                
                // After the dash window, control falls into the movement, slashing and damage
                // branch. Before it, only the input-cancel branch below can run.
                if (fixedAge > m_dashTime) { //dash for a duration

                    //update move speed
                    if (isAuthority) {
                        // Speed is the larger of 12.5 and moveSpeed, but it drops to 0 when
                        // ShouldStopMoving finds an enemy hurtbox within 1 unit of the character.
                        characterMotor.velocity = GetAimRayDirection() * (ShouldStopMoving() ? 0 : Mathf.Max(m_skillMovementSpeed, characterBody.moveSpeed));
                    }

                    //check for player release of input to cancel entirely. Do this first so we can cancel out before starting
                    if (!m_startSlashing) {
                        // Checked only until slashing starts. Since slashing starts on the first
                        // post-dash frame where the input is held, a release before then ends the
                        // state without any strikes.
                        if (!inputBank.skill2.down) {
                            if (!m_shouldEarlyFinish) {

                                //force to plop back in place and immediately reset state
                                if (isAuthority) {
                                    //force finish
                                    m_shouldEarlyFinish = true;
                                    outer.SetNextStateToMain();
                                }
                            }
                        } else {

                            m_startSlashing = true;
                            OnStartSlashing();
                        }
                    }

                    //fire attacks during individual timers
                    if (isAuthority && !m_shouldEarlyFinish) {
                        // Hits are paced by real frame time scaled by GetAttackSpeedScale. Light
                        // charge is boosted only when a strike actually damages something.
                        if (m_attackTimer > 0f) {
                            m_attackTimer -= Time.deltaTime * GetAttackSpeedScale();
                        } else {
                            if (ApplyDamage(GetCollisionRadius(), m_damagePerHitPercent, TrunksSounds.trx_sword_hits, false)) {
                                m_lightSwordHandler.BoostLightCharge_Minor();
                            }

                            ResetAttackTimer();

                            //play a nice sound to indicate attack occured
                            GetNetworkHandler().PlaySoundNetworked(gameObject, BaseSounds.swings, 100, false);
                        }

                    }
                }
                //perform inputs (cancel out)
                else if (isAuthority && fixedAge > 0.1f) {
                    // When the helper reports it has switched to another state, Update returns so
                    // that nothing below acts on this state.
                    if (MainPlugin.MainStatePerformInputs_Hack(inputBank, skillLocator, outer, isAuthority, true, false, true, true, true)) {
                        return;
                    }
                }

                //we aim in the direction we are dashing, or where we are looking once not dashing

                if (isAuthority) {

                    StartAimMode(1f, true);

                    if (characterMotor.isGrounded) {
                        // Forced ungrounding every frame keeps the motor airborne while gravity is
                        // disabled by the counter taken in OnEnter.
                        characterMotor.Motor.ForceUnground();
                    }

                    
                    if (!m_shouldEarlyFinish) {

                        // Ki drains only after the dash plus the minimum execution time, which is
                        // 0.75s into the state.
                        if (fixedAge >= m_dashTime + m_minTimeExecuting) {
                            float kiCost = GetKiHandler().GetMaxKi() * m_kiCostPercentPerSecond * activatorSkillSlot.cooldownScale * Time.deltaTime;
                            GetKiHandler().AddCurrentKi(-kiCost);
                        }

                        // Running out of Ki ends the strikes at any time. A release ends them only
                        // after 0.75s, so a release during slashing before that point still
                        // finishes at 0.75s.
                        if (GetKiHandler().GetCurrentKi() <= 0f || (!inputBank.skill2.down && fixedAge >= m_dashTime + m_minTimeExecuting)) {
                            OnSkillFinish();
                        }
                    }
                }
            } else {
                //end of skill
                if (isAuthority) {

                    float additionalTime = 0.8f;

                    //fire blast at this point in time
                    if (Time.time > m_timeFinished + 0.2f && !m_fireFinalBlast) {
                        m_fireFinalBlast = true;
                        OnFireFinalBlast();
                    }

                    //freeze us in place during this time
                    characterMotor.velocity = Vector3.zero;

                    // Total wind-down is 0.8s after OnSkillFinish, with velocity zeroed on every
                    // frame until then.
                    if (Time.time > m_timeFinished + additionalTime) {
                        outer.SetNextStateToMain();
                    }
                }
            }
        }

        private void OnFireFinalBlast() {
            // The blast is centred two units ahead of the left hand, along the flat direction
            // captured in OnSkillFinish.
            Vector3 origin = GetLeftHandBonePosition() + (m_endingDirection * 2);

            GetNetworkHandler().SpawnFXNetworked(TrunksAssets.ShiningSwordAttack_Explode_FX, origin, Quaternion.identity, 1f, -1, false);

            // Besides the networked effect, a local copy is spawned and its effect layers are
            // pointed along the current aim direction.
            var effectComponents = MainPlugin.SpawnFX(TrunksAssets.ShiningSwordAttack_Explode_FX, origin, Quaternion.identity, 1f).GetComponentsInChildren<Xft.EffectLayer>();

            foreach (var effectComponent in effectComponents) {
                effectComponent.OriVelocityAxis = GetAimRayDirection().normalized;
            }

            //make everyone shake
            MainPlugin.CreateCameraShake(transform.position, 0.4f, 100f, 1.25f, 180f, 0f, true);

            //apply main damage
            ApplyDamage(fireBlastRadius, m_finalBlastdamagePerHitPercent, BaseSounds.hits_medium, false);

            GetNetworkHandler().PlaySoundNetworked(gameObject, TrunksSounds.trx_shiningswordslash_fireblast, 100, false);
        }

        public static string GetDisplayBaseDamage() {
            return (m_damagePerHitPercent * 100f).ToString();
        }

        public static string GetSkillDescription() {
            return MainPlugin.CreateKiCostDescription(BaseKiCost.ToString()) + "\n" + "Dash towards a target and rapidly unleash a barrage of sword strikes! \nDealing " + MainPlugin.CreateDamageDescription((m_damagePerHitPercent * 100f).ToString()) + " for each one!\n" + MainPlugin.ColorText("Holding this skill drains ", "#03f4fc") + MainPlugin.ColorText(KingUtil.MultToPercent(m_kiCostPercentPerSecond) + "% Ki ", "#03bcff") + MainPlugin.ColorText("per second.", "#03f4fc") + "\nOnce released, unleash an additional energy blast, dealing " + MainPlugin.CreateDamageDescription((m_finalBlastdamagePerHitPercent*100f).ToString()) + "!";
        }

        /// <summary>
        /// Sets the finish flags and time read by Update's end branch, and stores the horizontal
        /// aim direction used by the final blast.
        /// </summary>
        private void OnSkillFinish() {
            if (m_swordHandler != null) {
                m_swordHandler.SheatheSword();
            }

            m_shouldFinish = true;
            m_timeFinished = Time.time;

            //halt current movement
            StartAimMode(0, true);

            m_endingDirection = GetAimRayDirectionXZ();

            characterDirection.moveVector = m_endingDirection;

            PlaySkillAnimation(m_endAnimName, 0, 0);
        }

        /// <summary>
        /// Uses a 1-unit sphere at the character's own position with the usual vertical limit. Any
        /// hurtbox on another team counts as an enemy, and friendly fire is not considered here.
        /// </summary>
        private bool ShouldStopMoving() {
            var list = CollectEnemies(1f, transform.position, groundedMaxYDiff).Where(x => x.GetComponent<HurtBox>() != null);
            return list.Where(x => x.GetComponent<HurtBox>().teamIndex != teamComponent.teamIndex).Count() > 0;
        }

        /// <summary>
        /// Strikes are centred groundedForwardOffset units ahead of the facing direction. The
        /// return value is true only when ColliderDamage damaged at least one target, and only then
        /// is the hit sound played.
        /// </summary>
        private bool ApplyDamage(float collisionRadius, float damageMult, uint hitSoundID, bool showSwingFX) {
            var damageApplied = false;

            //of you want to spawn a little swing fx
            if (showSwingFX) {
                Vector3 aimDir = GetAimRayDirection();
                aimDir.y = 0f;

                Vector3 origin = transform.position;
                Quaternion quaternion = Quaternion.LookRotation(aimDir, Vector3.up) * Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));

                var swingFX = MainPlugin.SpawnFX(BaseAssets.PrimaryAttackFX, origin, quaternion, 2f);
                swingFX.transform.SetParent(transform);
            }

            //collect and deal damage
            var array = CollectEnemies(collisionRadius, transform.position + (characterDirection.forward * groundedForwardOffset), groundedMaxYDiff);

            if (ColliderDamage(array, damageMult, groundedCoef)) {
                MainPlugin.PlaySoundEvent(characterBody.gameObject, hitSoundID, 100);
                damageApplied = true;
            }

            return damageApplied;
        }

        private Collider[] CollectEnemies(float radius, Vector3 position, float maxYDiff) {
            // The vertical filter measures from the character's position rather than from the
            // sphere centre, and it keeps a collider only if its nearest point is within maxYDiff
            // in height.
            return Physics.OverlapSphere(position, radius, LayerIndex.entityPrecise.mask).Where(x => Mathf.Abs((x.ClosestPoint(transform.position).y - transform.position.y)) <= maxYDiff).ToArray();
        }

        private bool ColliderDamage(Collider[] array, float damageMulti, float coeff) {
            // Each hurtbox group is damaged at most once per call, so a body with several
            // colliders in range takes a single hit. The character's own health component is
            // skipped.
            var hurtBoxes = array.Where(x => x.GetComponent<HurtBox>() != null);

            List<HurtBoxGroup> list = new List<HurtBoxGroup>();
            foreach (Collider collider in hurtBoxes) {
                HurtBox hurtBox = collider.GetComponentInChildren<HurtBox>();
                if (hurtBox == null || hurtBox.healthComponent == healthComponent) {
                    continue;
                }

                if (list.Where(x => x == hurtBox.hurtBoxGroup).Count() <= 0) {
                    // Allies are damaged only when friendly fire is not Off.
                    if (hurtBox.teamIndex != base.teamComponent.teamIndex || FriendlyFireManager.friendlyFireMode != FriendlyFireManager.FriendlyFireMode.Off) {
                        HealthComponent healthComponent = hurtBox.healthComponent;
                        list.Add(hurtBox.hurtBoxGroup);
                        DamageInfo damageInfo = new DamageInfo();
                        // Damage is damageStat times the multiplier, with crit rolled separately
                        // for each target.
                        damageInfo.damage = this.damageStat * damageMulti;
                        damageInfo.attacker = base.gameObject;
                        damageInfo.procCoefficient = coeff;
                        damageInfo.position = hurtBox.transform.position;
                        damageInfo.crit = RollCrit();

                        GetNetworkHandler().ApplyDamageNetworked(damageInfo, healthComponent.gameObject);

                        //effect at collide point
                        Vector3 origin = hurtBox.collider.ClosestPoint(transform.position);
                        MainPlugin.SpawnFX(BaseAssets.HitFX, origin, Quaternion.identity, 1f);
                    }


                }
            }

            if (list == null) {
                return false;
            }

            return list.Count() > 0;
        }

        public override void OnExit() {
            if (isAuthority) {
                //play ending anim
                PlaySkillAnimation("Idle", 0.15f, 0);
                RemoveGravityDisableCounter();
                string bsbName = m_bsbName;
                GetBonusStatHandler().RemoveBonusStatBundle(ref bsbName);
            }

            // The hip lock release is delayed 0.15s, the same length as the crossfade to Idle
            // above.
            GetCharacterModelSwap().Invoke("ResetLockHipPosition", 0.15f);

            m_swordHandler.SheatheSword();

            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority() {
            // Any interrupt priority can replace this state.
            return EntityStates.InterruptPriority.Any;
        }
    }

}
