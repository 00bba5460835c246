/*
 * Runs a teleporting multi-strike attack state. After a 0.3 second startup it gathers living enemy
 * hurtboxes in a sphere ahead of the start point. If any are found, the character is hidden, made
 * invincible and loses collisions and gravity, then snaps to each target in turn at an interval
 * shortened by attack speed. Hits are recorded per enemy in m_damageRequests while the recorded
 * targets are stunned every 0.8 seconds. Holding the fourth skill when targets run out or time
 * expires gathers a new batch and adds a second of duration, draining Ki. The summed damage is
 * dealt only in OnExit, 0.6 seconds after the active phase ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace NS_Trunks
{
    public class SwiftMassacreSkill : NS_KingModUtilities.CharacterModSkillState
    {
        public const string SkillName = "Swift Massacre";

        /// <summary>
        /// Base damage multiplier per target. Each hit on the same enemy after the first adds
        /// SkillDamagePerExtraHitMult, so three hits deal damageStat × (14 + 2 × 1.2) = 16.4.
        /// </summary>
        public const float SkillDamageMult = 14f;

        public const float SkillDamagePerExtraHitMult = 1.2f;

        public const float SkillStartupTime = 0.3f;

        public const float SkillEndDuration = 0.6f;

        /// <summary>
        /// Used as the search sphere's radius and, halved, as how far ahead of the start point the
        /// sphere is centred.
        /// </summary>
        public const float SkillRange = 30f;

        /// <summary>
        /// Base strike window after startup. It is divided by the strike interval to cap the total
        /// number of strikes.
        /// </summary>
        private const float SkillDuration = 2f;

        /// <summary>
        /// Seconds added to the window each time a held fourth-skill input finds new targets.
        /// </summary>
        private const float BonusSkillDuration = 1f;

        public const float BaseKiCost = 100f;

        public const float KiDrainPerSecond = 80f;

        private string StartAnimationStateName = "Unsheathe";

        private string EndAnimationStateName = "Sheathe";

        /// <summary>
        /// Queue of targets still to strike. Index 0 is the current target, and it is removed once
        /// it has taken its share of strikes or is dead.
        /// </summary>
        private List<HurtBox> m_enemyList = new List<HurtBox>();

        private const float m_baseAttackTimerMax = 0.16f;

        /// <summary>
        /// Seconds between strikes, divided by attack speed on entry: attack speed 2 gives 0.08.
        /// </summary>
        private float m_attackTimerMax = m_baseAttackTimerMax;

        private float m_attackTimer = 0f;

        private bool m_attackingComplete = false;

        private Vector3 m_startingPosition = Vector3.zero;

        /// <summary>
        /// Set by OnSkillEnd. If the state exits without it, OnExit does the gravity and position
        /// restore itself.
        /// </summary>
        private bool m_successfulEnd = false;

        private float m_bonusDuration = 0f;

        private float m_timeCompleted = 0f;

        /// <summary>
        /// Countdown for the recurring stun pulse. It is reset to zero after every strike, so the
        /// next Update stuns immediately.
        /// </summary>
        private float m_stunTimer = 0f;

        private const float m_stunTimerMax = 0.8f;

        /// <summary>
        /// Counts target stints, rising on the first strike of each target. It serves as the loop
        /// bound over m_damageRequests for stuns and final damage.
        /// </summary>
        private int m_targetsHit = 0;

        /// <summary>
        /// Guards m_targetsHit so it rises once per target, not once per strike.
        /// </summary>
        private bool m_targetIncremented = false;

        /// <summary>
        /// Strike budget for the base window, floor(2 / interval): 12 at attack speed 1 and 25 at
        /// attack speed 2.
        /// </summary>
        private int m_maxNumberOfAttacks;

        private int m_numberOfAttacksPerTarget = 1;

        private int m_numberOfAttacksHit = 0;

        private bool m_attackingStarted = false;

        /// <summary>
        /// True only when the first search found targets. It gates hiding, invincibility, strikes
        /// and extensions.
        /// </summary>
        private bool m_successfulStart = false;

        private SwordHandler m_swordHandler;

        private LightSwordHandler m_lightSwordHandler;

        /// <summary>
        /// One entry per enemy, matched by hurtBoxGroup, counting how often it was struck before
        /// damage is applied at exit.
        /// </summary>
        private struct DamageRequest
        {
            public HurtBox hurtbox;

            public int timesHit;
        }

        private NS_KingModUtilities.DynamicArray<DamageRequest> m_damageRequests = new NS_KingModUtilities.DynamicArray<DamageRequest>();

        public static string GetSkillDescription()
        {
            return NS_KingModUtilities.MainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0")) + "\nVanish at light speed and swiftly strike nearby enemies in front dealing " + NS_KingModUtilities.MainPlugin.CreateDamageDescription(GetDisplayBaseDamage()) + "!\n" + NS_KingModUtilities.MainPlugin.ColorText("Additional Damage is dealt when the same target is hit more than once.", "#03f4fc") + "\n" + NS_KingModUtilities.MainPlugin.ColorText("Duration can be extended at the cost of ", "#03f4fc") + NS_KingModUtilities.MainPlugin.ColorText(KiDrainPerSecond.ToString("n0") + " Ki", "#03bcff") + NS_KingModUtilities.MainPlugin.ColorText(" per second!", "#03f4fc") + "\n" + NS_KingModUtilities.MainPlugin.ColorText("The number of strikes scales off attack speed.", "#999999");
        }

        public static string GetDisplayBaseDamage()
        {
            return SkillDamageMult * 100f + "";
        }

        private void FindMoreTargets()
        {
            m_enemyList.AddRange(CollectEnemies(SkillRange));
        }

        /// <summary>
        /// Every instance grabs the sword handlers and draws the sword. Non-authority instances
        /// hide the body through a zero-delay Invoke, which OnExit cancels. Only the authority
        /// computes the strike interval and budget from attack speed.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            m_swordHandler = GetComponent<SwordHandler>();
            m_lightSwordHandler = GetComponent<LightSwordHandler>();
            if (m_swordHandler)
            {
                m_swordHandler.HoldSword();
            }
            if (!base.isAuthority)
            {
                m_characterModelSwap.Invoke("AddHideBodyCounter", 0f);
            }
            if (!base.isAuthority)
            {
                return;
            }
            m_attackTimerMax /= base.characterBody.attackSpeed;
            m_maxNumberOfAttacks = Mathf.FloorToInt(SkillDuration / m_attackTimerMax);
            PlaySkillAnimation(StartAnimationStateName, 0.1f);
            m_canBeStunned = false;
        }

        /// <summary>
        /// Splits the strike budget over the current target list with integer division: 25 strikes
        /// over 4 targets gives 6 each. It is only called after a non-empty search, so Count is not
        /// zero here.
        /// </summary>
        private void CalculateNumberOfAttacksPerTarget()
        {
            m_numberOfAttacksPerTarget = Mathf.FloorToInt(m_maxNumberOfAttacks / m_enemyList.Count);
            NS_KingModUtilities.MainPlugin.DebugLog("CalculateNumberOfAttacksPerTarget(); m_numberOfAttacksPerTarget = " + m_numberOfAttacksPerTarget);
        }

        /// <summary>
        /// Startup plus base window plus any extensions: one extension gives 0.3 + 2 + 1 = 3.3
        /// seconds.
        /// </summary>
        private float GetTotalDuration()
        {
            return SkillStartupTime + SkillDuration + m_bonusDuration;
        }

        /// <summary>
        /// Runs on the authority only. Timers use Time.deltaTime because this runs per frame, while
        /// phase checks use fixedAge.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (!base.isAuthority)
            {
                return;
            }
            // Before completion the strike logic runs. Afterwards the state waits SkillEndDuration
            // past m_timeCompleted before returning to main.
            if (!m_attackingComplete)
            {
                UpdateAttackingActive();
            }
            else if (base.fixedAge > m_timeCompleted + SkillEndDuration)
            {
                outer.SetNextStateToMain();
            }
            // Re-stuns the first m_targetsHit recorded enemies every 0.8 s. The count check keeps
            // the index inside the record list.
            if (m_stunTimer <= 0f)
            {
                m_stunTimer = m_stunTimerMax;
                for (int i = 0; i < m_targetsHit; i++)
                {
                    if (i < m_damageRequests.GetCount())
                    {
                        StunEnemy(m_damageRequests.AccessElement(i).hurtbox);
                    }
                }
            }
            else
            {
                m_stunTimer -= Time.deltaTime;
            }
            // Normal movement is allowed during startup, after completion, or when no targets were
            // found. While strikes are active, velocity is held at zero.
            if (base.fixedAge < SkillStartupTime || m_attackingComplete || !m_successfulStart)
            {
                ProcessMainStateMovement();
            }
            else
            {
                base.characterMotor.velocity = Vector3.zero;
            }
        }

        /// <summary>
        /// Runs once, on the first Update past startup. The start position is captured before
        /// searching because CollectEnemies centres its sphere from it. On success it applies a
        /// camera multiplier of 3, hides the body, and disables collisions and gravity. It also
        /// applies 2.6 s of hidden invincibility.
        /// </summary>
        private void OnAttackAttemptStarted()
        {
            m_startingPosition = base.transform.position;
            FindMoreTargets();
            if (m_enemyList.Count > 0)
            {
                m_successfulStart = true;
                MultiplyCameraPosition(3f);
                CalculateNumberOfAttacksPerTarget();
                m_characterModelSwap.AddHideBodyCounter();
                EnableCollisions(value: false);
            }
            if (m_successfulStart)
            {
                GetNetworkHandler().ApplyBuffNetworked(base.characterBody.gameObject, RoR2Content.Buffs.HiddenInvincibility.buffIndex, 2.6f);
                AddGravityDisableCounter();
                ResetMainStateMovement();
            }
        }

        /// <summary>
        /// Strikes only between the end of startup and the total duration. Each strike waits for
        /// the timer to run down, then resets it to the interval.
        /// </summary>
        private void UpdateAttackingActive()
        {
            if (base.fixedAge >= SkillStartupTime && base.fixedAge < GetTotalDuration())
            {
                if (!m_attackingStarted)
                {
                    m_attackingStarted = true;
                    OnAttackAttemptStarted();
                }
                if (m_successfulStart)
                {
                    if (m_attackTimer <= 0f)
                    {
                        if (m_enemyList.Count > 0)
                        {
                            // A dead or destroyed head target is dropped without resetting the
                            // timer, so the next frame moves straight on to the following target.
                            HurtBox hurtBox = m_enemyList[0];
                            if (hurtBox && hurtBox.healthComponent.alive)
                            {
                                // Teleports onto the target. The second argument, bringing the
                                // character to the ground, is false only in the "bazaar" stage.
                                base.characterMotor.Motor.SetPosition(hurtBox.transform.position, !NS_KingModUtilities.MainPlugin.IsInStage("bazaar"));
                                Wave wave = default(Wave);
                                wave.amplitude = 0.1f;
                                wave.frequency = 50f;
                                wave.cycleOffset = 0f;
                                ShakeEmitter.CreateSimpleShakeEmitter(base.transform.position, wave, 0.1f, 50f, amplitudeTimeDecay: true);
                                GetNetworkHandler().SpawnFXNetworked(NS_KingModUtilities.BaseAssets.HitFX, hurtBox.transform.position, Quaternion.identity, 1f, -1f, sendOverNetwork: false);
                                NS_KingModUtilities.MainPlugin.SpawnFX(NS_KingModUtilities.BaseAssets.HitFX, hurtBox.transform.position, Quaternion.identity, 1f);
                                float randomAngle = UnityEngine.Random.Range(0, 360);
                                GetNetworkHandler().SpawnFXNetworked(NS_KingModUtilities.BaseAssets.PrimaryAttackFX, hurtBox.transform.position, Quaternion.Euler(randomAngle, randomAngle, randomAngle), 1f, -1f, sendOverNetwork: false);
                                NS_KingModUtilities.MainPlugin.SpawnFX(NS_KingModUtilities.BaseAssets.PrimaryAttackFX, hurtBox.transform.position, Quaternion.Euler(randomAngle, randomAngle, randomAngle), 1f);
                                GetNetworkHandler().PlaySoundNetworked(gameObject, TrunksSounds.trx_sword_hits, 100);
                                m_numberOfAttacksHit++;
                                if (m_damageRequests != null)
                                {
                                    // Matching by hurtBoxGroup merges different hurtboxes of the
                                    // same enemy into one record, including when that enemy is
                                    // found again after an extension.
                                    int requestIndex = m_damageRequests.FindFirstElementIndex((DamageRequest x) => x.hurtbox.hurtBoxGroup == hurtBox.hurtBoxGroup);
                                    if (requestIndex == -1)
                                    {
                                        DamageRequest damageRequest = default(DamageRequest);
                                        damageRequest.hurtbox = hurtBox;
                                        damageRequest.timesHit = 1;
                                        m_damageRequests.AddElement(damageRequest);
                                    }
                                    else
                                    {
                                        m_damageRequests.AccessElement(requestIndex).timesHit++;
                                    }
                                }
                                if (!m_targetIncremented)
                                {
                                    m_targetsHit++;
                                    m_targetIncremented = true;
                                    GetNetworkHandler().PlaySoundNetworked(gameObject, NS_KingModUtilities.BaseSounds.dodges, 100);
                                }
                                // After m_numberOfAttacksPerTarget strikes, the target is dequeued
                                // and the per-target counters reset. With 6 strikes each, the
                                // seventh strike goes to the next target.
                                if (m_numberOfAttacksHit >= m_numberOfAttacksPerTarget)
                                {
                                    m_enemyList.RemoveAt(0);
                                    m_numberOfAttacksHit = 0;
                                    m_targetIncremented = false;
                                }
                                if (m_lightSwordHandler)
                                {
                                    m_lightSwordHandler.BoostLightCharge_Minor();
                                }
                                m_attackTimer = m_attackTimerMax;
                                m_stunTimer = 0f;
                            }
                            else
                            {
                                m_enemyList.RemoveAt(0);
                                m_numberOfAttacksHit = 0;
                                m_targetIncremented = false;
                            }
                        }
                    }
                    else
                    {
                        m_attackTimer -= Time.deltaTime;
                    }
                }
            }
            // Runs every frame while the skill key is held, once the queue is empty or the window
            // has lapsed. A search that finds nothing leaves the duration unchanged, and the end
            // check below then finishes the state.
            if (m_successfulStart && base.inputBank.skill4.down && (m_enemyList.Count == 0 || base.fixedAge >= GetTotalDuration()))
            {
                FindMoreTargets();
                if (m_enemyList.Count > 0)
                {
                    m_bonusDuration += BonusSkillDuration;
                    CalculateNumberOfAttacksPerTarget();
                    GetNetworkHandler().ApplyBuffNetworked(base.characterBody.gameObject, RoR2Content.Buffs.HiddenInvincibility.buffIndex, BonusSkillDuration);
                }
            }
            // Once any extension has happened, Ki drains for the rest of the active phase at 80
            // per second scaled by frame time.
            if (m_bonusDuration > 0f)
            {
                GetKiHandler().AddCurrentKi(-KiDrainPerSecond * Time.deltaTime);
            }
            // Ends when time runs out, when the queue is empty past startup, when no target was
            // ever found, or when extended and Ki is exactly zero or the key is released.
            if (base.fixedAge > GetTotalDuration() || ((base.fixedAge > SkillStartupTime && (m_enemyList.Count == 0 || !m_successfulStart)) || (m_bonusDuration > 0f && (GetKiHandler().GetCurrentKi() == 0f || !base.inputBank.skill4.down))))
            {
                m_attackingComplete = true;
                OnSkillEnd();
            }
        }

        /// <summary>
        /// Every instance sheathes the sword and removes one hide-body count. The sword effect
        /// spawns on remote instances, and on the authority only after a successful start. Only the
        /// authority deals damage, restores position and gravity if OnSkillEnd never ran, and
        /// resets animation, camera and collisions.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            if (m_swordHandler)
            {
                if (!base.isAuthority || m_successfulStart)
                {
                    NS_KingModUtilities.MainPlugin.SpawnFX(TrunksAssets.LightSwordActivation, m_swordHandler.GetHeldSwordGO().transform.position, Quaternion.identity, 2f).transform.SetParent(m_swordHandler.GetSheathedSwordGO().transform, worldPositionStays: true);
                }
                m_swordHandler.SheatheSword();
            }
            m_characterModelSwap.CancelInvoke("AddHideBodyCounter");
            m_characterModelSwap.RemoveHideBodyCounter();
            if (!base.isAuthority)
            {
                return;
            }
            for (int i = 0; i < m_targetsHit; i++)
            {
                if (i < m_damageRequests.GetCount() && m_damageRequests.AccessElement(i).hurtbox)
                {
                    // A single hit gives 14 × damageStat; each further recorded hit adds 1.2 ×
                    // damageStat.
                    DamageEnemy(m_damageRequests.AccessElement(i).hurtbox, SkillDamageMult + (m_damageRequests.AccessElement(i).timesHit - 1) * SkillDamagePerExtraHitMult);
                }
            }
            if (!m_successfulEnd)
            {
                RemoveGravityDisableCounter();
                if (m_successfulStart)
                {
                    base.characterMotor.Motor.SetPosition(m_startingPosition, bringCharacterToGround: false);
                }
            }
            PlaySkillAnimation("UpperIdle", 0.15f);
            PlaySkillAnimation("Idle", 0.15f, 0);
            ResetCameraPosition();
            EnableCollisions(value: true);
        }

        /// <summary>
        /// Runs once, when the active phase ends, and records m_timeCompleted for the 0.6 s end
        /// delay. Outside the "bazaar" stage, a successful run moves the character back to the
        /// captured start point. Setting m_successfulEnd stops OnExit from repeating the gravity
        /// and position restore.
        /// </summary>
        private void OnSkillEnd()
        {
            m_characterModelSwap.CancelInvoke("AddHideBodyCounter");
            m_characterModelSwap.RemoveHideBodyCounter();
            if (base.isAuthority)
            {
                if (m_successfulStart && !NS_KingModUtilities.MainPlugin.IsInStage("bazaar"))
                {
                    base.characterMotor.Motor.SetPosition(m_startingPosition, bringCharacterToGround: false);
                }
                PlaySkillAnimation(EndAnimationStateName, 0.1f);
                m_timeCompleted = base.fixedAge;
                ResetCameraPosition();
                if (m_successfulStart)
                {
                    GetNetworkHandler().PlaySoundNetworked(gameObject, NS_KingModUtilities.BaseSounds.dodges, 100);
                    RemoveGravityDisableCounter();
                }
            }
            m_successfulEnd = true;
        }

        /// <summary>
        /// Centres the sphere half of SkillRange ahead of the start point along the aim, so a
        /// radius of 30 reaches 45 units forward and 15 behind. A collider needs a living HurtBox,
        /// and only the first hurtbox per hurtBoxGroup is kept. The character's own health
        /// component is skipped, and allies count only when friendly fire is not Off.
        /// </summary>
        private List<HurtBox> CollectEnemies(float radius)
        {
            List<HurtBox> list = new List<HurtBox>();
            Vector3 position = m_startingPosition + GetAimRayDirection() * SkillRange / 2f;
            List<HurtBoxGroup> hurtBoxGroups = new List<HurtBoxGroup>();
            foreach (Collider item in Physics.OverlapSphere(position, radius, LayerIndex.entityPrecise.mask).Where((Collider x) => x.GetComponent<HurtBox>() != null).Where((Collider x) => x.GetComponent<HurtBox>().healthComponent.alive))
            {
                HurtBox component = item.GetComponentInChildren<HurtBox>();
                if (component && !(component.healthComponent == base.healthComponent) && hurtBoxGroups.Where((HurtBoxGroup x) => x == component.hurtBoxGroup).Count() <= 0 && (component.teamIndex != base.teamComponent.teamIndex || FriendlyFireManager.friendlyFireMode != FriendlyFireManager.FriendlyFireMode.Off))
                {
                    hurtBoxGroups.Add(component.hurtBoxGroup);
                    list.Add(component);
                }
            }
            return list;
        }

        /// <summary>
        /// Sends a zero-damage, non-crit Stun1s hit through the network handler. Destroyed or dead
        /// targets are skipped.
        /// </summary>
        private void StunEnemy(HurtBox hurtBox)
        {
            if (hurtBox && hurtBox.healthComponent.alive)
            {
                DamageInfo damageInfo = new DamageInfo();
                damageInfo.damage = 0f;
                damageInfo.attacker = gameObject;
                damageInfo.procCoefficient = 1f;
                damageInfo.position = hurtBox.transform.position;
                damageInfo.crit = false;
                damageInfo.damageType = DamageType.Stun1s;
                GetNetworkHandler().ApplyDamageNetworked(damageInfo, hurtBox.healthComponent.gameObject);
            }
        }

        /// <summary>
        /// Deals damageStat × damageMulti with a rolled crit. It then spawns a hit effect on the
        /// target's collider at the point closest to the character.
        /// </summary>
        private void DamageEnemy(HurtBox hurtBox, float damageMulti, float coeff = 1f)
        {
            if (hurtBox && hurtBox.healthComponent.alive)
            {
                DamageInfo damageInfo = new DamageInfo();
                damageInfo.damage = damageStat * damageMulti;
                damageInfo.attacker = gameObject;
                damageInfo.procCoefficient = coeff;
                damageInfo.position = hurtBox.transform.position;
                damageInfo.crit = RollCrit();
                damageInfo.damageType = DamageType.Generic;
                GetNetworkHandler().ApplyDamageNetworked(damageInfo, hurtBox.healthComponent.gameObject);
                Vector3 position = hurtBox.collider.ClosestPoint(base.transform.position);
                NS_KingModUtilities.MainPlugin.SpawnFX(NS_KingModUtilities.BaseAssets.HitFX, position, Quaternion.identity, 1f);
            }
        }

        /// <summary>
        /// Only interrupts at Vehicle priority or higher can replace this state.
        /// </summary>
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Vehicle;
        }
    }
}
