// Stand-in for the NS_KingModUtilities framework's entity states: the main state with the unique skill key, the skill
// states' helpers, the melee combo, ki charge, charged beams and the transformation cutscene. The placeholder model
// has no animations: an animation is a printed line and lasts 0.5 s.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2;
using UnityEngine;

namespace NS_KingModUtilities
{
    public class CharacterModMainState : GenericCharacterMain
    {
        public override void Update()
        {
            base.Update();
            if (isAuthority)
            {
                TryUniqueSkill(outer);
            }
        }

        // The unique skill key: the form's ID gives the skill's name, then the character's own check, then the ki cost.
        public static bool TryUniqueSkill(EntityStateMachine outer)
        {
            var transformationHandler = outer.GetComponent<TransformationHandler>();
            MainTransformationState form = transformationHandler.GetCurrentTransformation();
            if (!Input.GetKeyDown(MainPlugin.Config_UniqueSkillKey.Value) || form == null)
            {
                return false;
            }
            CharacterNameData data = outer.GetComponent<CharacterModelSwapBase>().GetCharacterNameData();
            string skillName = data.m_transformationData.GetTransformationSkillName(form.GetID());
            CharacterSkillData skill = data.FindUniqueSkill(skillName);
            var kiHandler = outer.GetComponent<KiHandler>();
            if (skill == null || !transformationHandler.AdditionalCheckForUniqueTransformationSkill(skillName) || kiHandler.GetCurrentKi() < skill.m_kiCost)
            {
                return false;
            }
            kiHandler.AddCurrentKi(-skill.m_kiCost);
            outer.SetNextState((EntityState)Activator.CreateInstance(skill.m_stateType));
            return true;
        }
    }

    public class CharacterModSkillState : BaseSkillState
    {
        private const float m_moveStopDistance = 1.5f;
        protected bool m_canBeStunned = true;
        protected bool m_allowHover;
        protected float m_animationSpeedMulti = 1f;
        protected float m_skillAttackSpeedCap = 10f;
        protected CharacterModelSwapBase m_characterModelSwap;
        private HurtBox m_moveTarget;

        public override void OnEnter()
        {
            base.OnEnter();
            m_characterModelSwap = GetCharacterModelSwap();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (m_moveTarget && Vector3.Distance(m_moveTarget.transform.position, transform.position) <= m_moveStopDistance)
            {
                m_moveTarget = null;
                characterMotor.velocity = Vector3.zero;
            }
        }

        protected void PlaySkillAnimation(string animationStateName, float fadeTime, int layer = 1, bool networked = true, bool resetAnimation = true) =>
            Debug.Log("anim " + animationStateName, gameObject);

        protected float GetAnimationTime(string animationClipName) => 0.5f / Mathf.Min(attackSpeedStat, m_skillAttackSpeedCap);

        protected void AddGravityDisableCounter() => characterMotor.useGravity = false;

        protected void RemoveGravityDisableCounter() => characterMotor.useGravity = true;

        // Moves towards the nearest enemy within the distance and angle of the aim, and stops beside it.
        protected bool TryMoveTowardsTarget(TargetTracker targetTracker, float maxDistance, float maxAngle, float speed, bool allowVertical)
        {
            m_moveTarget = targetTracker.GetTrackingTarget(maxDistance, maxAngle);
            Vector3 direction = m_moveTarget == null ? Vector3.zero : m_moveTarget.transform.position - transform.position;
            if (!allowVertical)
            {
                direction.y = 0f;
            }
            if (direction.magnitude <= m_moveStopDistance)
            {
                m_moveTarget = null;
                return false;
            }
            characterDirection.forward = direction;
            characterMotor.velocity = direction.normalized * speed;
            return true;
        }

        protected Vector3 GetAimRayDirection() => inputBank.aimDirection;

        protected Vector3 GetAimRayDirectionXZ()
        {
            Vector3 aim = inputBank.aimDirection;
            aim.y = 0f;
            return aim.normalized;
        }

        // The placeholder model has no bones: the hands are at chest height beside the body.
        protected Vector3 GetLeftHandBonePosition() => transform.position + Vector3.up - transform.right * 0.3f;

        protected Vector3 GetRightHandBonePosition() => transform.position + Vector3.up + transform.right * 0.3f;

        protected Vector3 GetCameraPosition() => cameraTargetParams.idealLocalCameraPos;

        protected void SetCameraPosition(Vector3 position) => cameraTargetParams.idealLocalCameraPos = position;

        protected void MultiplyCameraPosition(float mult) => SetCameraPosition(GetCameraPosition() * mult);

        protected void ResetCameraPosition() => SetCameraPosition(cameraTargetParams.cameraParams.standardLocalCameraPos);

        protected void ProcessMainStateMovement(bool allowSprint = false)
        {
            characterMotor.velocity = inputBank.moveVector * characterBody.moveSpeed;
            characterDirection.moveVector = inputBank.moveVector;
        }

        protected void ResetMainStateMovement() => characterMotor.velocity = Vector3.zero;

        protected void EnableCollisions(bool value)
        {
            foreach (Collider collider in gameObject.GetComponentsInChildren<Collider>())
            {
                collider.enabled = value;
            }
        }

        protected NetworkHandler GetNetworkHandler() => GetComponent<NetworkHandler>();

        protected KiHandler GetKiHandler() => GetComponent<KiHandler>();

        protected BonusStatHandler GetBonusStatHandler() => GetComponent<BonusStatHandler>();

        protected CharacterModelSwapBase GetCharacterModelSwap() => GetComponent<CharacterModelSwapBase>();

        protected TransformationHandler GetTransformationHandler() => GetComponent<TransformationHandler>();

        // The living hurt boxes of the other teams (of any team with friendly fire on), one a body.
        protected List<HurtBox> FindEnemies(IEnumerable<HurtBox> hurtBoxes) => hurtBoxes
            .Where(h => h != null && h.healthComponent != healthComponent && h.healthComponent.alive
                && (h.teamIndex != teamComponent.teamIndex || FriendlyFireManager.friendlyFireMode != FriendlyFireManager.FriendlyFireMode.Off))
            .GroupBy(h => h.hurtBoxGroup).Select(g => g.First()).ToList();

        protected void DealDamage(HurtBox hurtBox, float damageMult, DamageType damageType = DamageType.Generic) =>
            GetNetworkHandler().ApplyDamageNetworked(new DamageInfo { damage = damageStat * damageMult, attacker = gameObject, position = hurtBox.transform.position, crit = RollCrit(), damageType = damageType }, hurtBox.healthComponent.gameObject);
    }

    public class NewMeleeAttackData
    {
        public string m_animationStateName, m_animationClipName;
        public int m_movementType;
        public uint m_swingSoundID;
        public int m_voiceIdx;
        public float m_hitTime, m_fadeTime;
        public bool m_playVoice;

        // movementType 0 moves the body to the target (auto-move), 1 leaves it to the player's movement.
        public NewMeleeAttackData(string animationStateName, string animationClipName, int movementType, uint swingSoundID, int voiceIdx, float hitTime, float fadeTime, bool playVoice)
        {
            m_animationStateName = animationStateName;
            m_animationClipName = animationClipName;
            m_movementType = movementType;
            m_swingSoundID = swingSoundID;
            m_voiceIdx = voiceIdx;
            m_hitTime = hitTime;
            m_fadeTime = fadeTime;
            m_playVoice = playVoice;
        }
    }

    // The melee combo: one attack after the other while the primary is held, each hitting once at its hit time.
    public abstract class MeleeStrikeSkill : CharacterModSkillState
    {
        private const float m_attackDuration = 0.5f;
        protected float m_damageCoefficient = 3.2f;
        protected bool m_lockedMovement = true;
        protected NewMeleeAttackData[] m_meleeAttacks;
        private int m_attackIndex;
        private float m_attackStartTime;
        private bool m_hitApplied;

        protected abstract void InitMeleeAttackData();

        protected virtual float GetCollisionRadius() => 2.5f;

        protected virtual float GetCollisionForwardOffsetMult() => 1f;

        protected virtual bool ShowSwingFX() => true;

        protected virtual void OnDamageApplied()
        {
        }

        protected virtual uint GetSwingVoiceSoundID(int voiceIdx) => 0;

        protected virtual uint GetHitSound() => BaseSounds.hits_medium;

        protected virtual void LockHipPosition()
        {
        }

        protected virtual string ConstructMeleeAttackAnimName(int num) => "Attack_" + num;

        protected string ConstructMeleeAttackAnimStateName(int num) => "MeleeAttack_" + num;

        protected static string CreateBaseSkillDescription(float damageMult, bool displayAutoMove) =>
            "Strike with a melee combo, dealing " + MainPlugin.CreateDamageDescription((damageMult * 100f).ToString()) + " per hit!\n" + (displayAutoMove ? MainPlugin.ColorText("Auto-Moves towards targets.", "#03f4fc") + "\n" : "");

        public override void OnEnter()
        {
            base.OnEnter();
            InitMeleeAttackData();
            LockHipPosition();
            StartAttack(0);
        }

        private void StartAttack(int attackIndex)
        {
            m_attackIndex = attackIndex % m_meleeAttacks.Length;
            m_attackStartTime = fixedAge;
            m_hitApplied = false;
            NewMeleeAttackData attack = m_meleeAttacks[m_attackIndex];
            StartAimMode(m_attackDuration, true);
            PlaySkillAnimation(attack.m_animationStateName, attack.m_fadeTime);
            MainPlugin.PlaySoundEvent(gameObject, attack.m_swingSoundID);
            if (attack.m_playVoice)
            {
                MainPlugin.PlayVoiceSoundEvent(gameObject, GetSwingVoiceSoundID(attack.m_voiceIdx));
            }
            if (ShowSwingFX())
            {
                MainPlugin.SpawnFX(BaseAssets.PrimaryAttackFX, transform.position, transform.rotation, 1f);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority)
            {
                return;
            }
            NewMeleeAttackData attack = m_meleeAttacks[m_attackIndex];
            float attackTime = (fixedAge - m_attackStartTime) * attackSpeedStat;
            if (attack.m_movementType == 1)
            {
                ProcessMainStateMovement();
            }
            else if (m_hitApplied || !TryMoveTowardsTarget(GetComponent<TargetTracker>(), 12f, 60f, 12f, false))
            {
                ResetMainStateMovement();
            }
            if (!m_hitApplied && attackTime >= attack.m_hitTime)
            {
                m_hitApplied = true;
                ApplyHit();
            }
            if (attackTime >= m_attackDuration)
            {
                if (inputBank.skill1.down)
                {
                    StartAttack(m_attackIndex + 1);
                }
                else
                {
                    outer.SetNextStateToMain();
                }
            }
        }

        private void ApplyHit()
        {
            Vector3 center = transform.position + characterDirection.forward * GetCollisionForwardOffsetMult();
            List<HurtBox> enemies = FindEnemies(Physics.OverlapSphere(center, GetCollisionRadius()).Select(c => c.GetComponent<HurtBox>()));
            foreach (HurtBox hurtBox in enemies)
            {
                DealDamage(hurtBox, m_damageCoefficient);
            }
            if (enemies.Count > 0)
            {
                MainPlugin.PlaySoundEvent(gameObject, GetHitSound());
                OnDamageApplied();
            }
        }

        public override void OnExit()
        {
            ResetMainStateMovement();
            GetCharacterModelSwap().ResetLockHipPosition();
            base.OnExit();
        }
    }

    public class KichargeSkill : CharacterModSkillState
    {
        public static string SkillName = "Kicharge";
        protected uint m_chargeVoiceSoundID;
        protected bool m_playChargeAnim = true;

        public static string GetSkillDescription() => "Charge your Ki while holding this skill, restoring " + MainPlugin.ColorText("20% Ki", "#03bcff") + " per second.";

        public virtual float GetKiPercentIncreasePerSecond() => 0.2f;

        protected virtual bool CanContinueCharging() => inputBank.skill3.down;

        public override void OnEnter()
        {
            base.OnEnter();
            MainPlugin.PlayVoiceSoundEvent(gameObject, m_chargeVoiceSoundID);
            if (m_playChargeAnim)
            {
                PlaySkillAnimation("Kicharge", 0.1f);
            }
        }

        public override void Update()
        {
            base.Update();
            if (!isAuthority)
            {
                return;
            }
            characterMotor.velocity = Vector3.zero;
            if (!CanContinueCharging())
            {
                outer.SetNextStateToMain();
                return;
            }
            GetKiHandler().AddCurrentKi(GetKiHandler().GetMaxKi() * GetKiPercentIncreasePerSecond() * Time.deltaTime);
        }
    }

    public enum EChargeEffectLocation
    {
        Body,
        Hand
    }

    public enum EFireBeamLocation
    {
        HAND,
        TNSR
    }

    public class BeamChargeValues
    {
        public int chargeAnimationStateLayer = 1;
        public string chargeAnimationStateName;
        public float beamMinChargeTime;
        public bool addBSB;
        public float bsb_baseArmorAdd;
        public float bsb_multMovementSpeed = 1f;
        public uint beamChargeSoundEventID;
        public GameObject chargeFX;
        public EChargeEffectLocation chargeEffectLocation;
        public float baseKiDrainPerSecond, addKiDrainPerSecond;
        public bool canMoveDuringCharge = true, canAimDuringCharge = true;
    }

    public class BeamFireValues
    {
        public float beamDuration, beamBaseRange, beamBaseRadius, beamRadiusChargeAdd, beamBaseDamageMult, beamDamageChargeAddMult, beamCoeff = 1f;
        public GameObject beamFX;
        public uint beamFireSoundID, beamFireVoiceSoundID;
        public int beamFireVoiceSoundOdds = 100;
        public string fireAnimationStateName;
        public Vector3 forcedFireDirection, chargingCameraOffset, customFireBeamLocation;
        public bool rotateChestToFiringDirection = true, scaleBeamVisuals, sendChargingCameraOffset;
        // HAND fires from the hand; TNSR from customFireBeamLocation.
        public EFireBeamLocation fireBeamLocation;
    }

    // Charges (with its bonus stats, sound, effect and ki drain) until the minimum charge time is reached and the skill
    // allows it, then fires a beam that damages the enemies near its line each second of its duration. Every second
    // charged past the minimum adds the charge adds to the beam's damage and radius.
    public abstract class BaseBeamChargeSkillState : CharacterModSkillState
    {
        private const string m_bsbName = "BeamChargeBonus";
        protected BeamChargeValues m_beamChargeValues = new BeamChargeValues();
        protected BeamFireValues m_beamFireValuesToSend = new BeamFireValues();
        private float m_chargeTime;
        private Vector3 m_originalCameraPosition;
        private GameObject m_chargeFXInstance;

        protected abstract void InitSkillValues();

        protected abstract bool ChildCanFireBeam();

        protected float GetChargeMult() => Mathf.Max(0f, m_chargeTime - m_beamChargeValues.beamMinChargeTime);

        protected Vector3 GetOriginalCameraPosition() => m_originalCameraPosition;

        public override void OnEnter()
        {
            base.OnEnter();
            InitSkillValues();
            m_originalCameraPosition = GetCameraPosition();
            PlaySkillAnimation(m_beamChargeValues.chargeAnimationStateName, 0.1f, m_beamChargeValues.chargeAnimationStateLayer);
            MainPlugin.PlaySoundEvent(gameObject, m_beamChargeValues.beamChargeSoundEventID);
            if (m_beamChargeValues.chargeFX != null)
            {
                Vector3 position = m_beamChargeValues.chargeEffectLocation == EChargeEffectLocation.Hand ? GetRightHandBonePosition() : transform.position;
                m_chargeFXInstance = MainPlugin.SpawnFX(m_beamChargeValues.chargeFX, position, Quaternion.identity, -1f);
            }
            if (isAuthority && m_beamChargeValues.addBSB)
            {
                var bundle = new BonusStatBundle(m_bsbName);
                var armor = new BonusStat("armor", m_beamChargeValues.bsb_baseArmorAdd, 0f);
                bundle.AddBonusStat(ref armor);
                if (m_beamChargeValues.bsb_multMovementSpeed != 1f)
                {
                    var moveSpeed = new BonusStat("moveSpeed", 0f, m_beamChargeValues.bsb_multMovementSpeed - 1f);
                    bundle.AddBonusStat(ref moveSpeed);
                }
                GetBonusStatHandler().AddBonusStatBundle(bundle);
            }
        }

        public override void Update()
        {
            base.Update();
            if (!isAuthority)
            {
                return;
            }
            m_chargeTime += Time.deltaTime;
            GetKiHandler().AddCurrentKi(-(m_beamChargeValues.baseKiDrainPerSecond + m_beamChargeValues.addKiDrainPerSecond * GetChargeMult()) * Time.deltaTime);
            if (m_beamChargeValues.canMoveDuringCharge)
            {
                ProcessMainStateMovement();
            }
            else
            {
                ResetMainStateMovement();
            }
            if (m_chargeTime >= m_beamChargeValues.beamMinChargeTime && ChildCanFireBeam())
            {
                FireBeam();
                outer.SetNextStateToMain();
            }
        }

        private void FireBeam()
        {
            BeamFireValues values = m_beamFireValuesToSend;
            Vector3 origin = values.fireBeamLocation == EFireBeamLocation.HAND ? GetRightHandBonePosition() : values.customFireBeamLocation;
            Vector3 direction = values.forcedFireDirection != Vector3.zero ? values.forcedFireDirection : GetAimRayDirection();
            float chargeMult = GetChargeMult();
            PlaySkillAnimation(values.fireAnimationStateName, 0.1f, m_beamChargeValues.chargeAnimationStateLayer);
            MainPlugin.PlaySoundEvent(gameObject, values.beamFireSoundID);
            MainPlugin.PlayVoiceSoundEvent(gameObject, values.beamFireVoiceSoundID, values.beamFireVoiceSoundOdds);
            Beam.Fire(this, values.beamFX, origin, direction, values.beamBaseRange, values.beamBaseRadius + values.beamRadiusChargeAdd * chargeMult,
                values.beamBaseDamageMult + values.beamDamageChargeAddMult * chargeMult, values.beamDuration);
        }

        public override void OnExit()
        {
            if (m_chargeFXInstance != null)
            {
                UnityEngine.Object.Destroy(m_chargeFXInstance);
            }
            GetBonusStatHandler().RemoveBonusStatBundle(m_bsbName);
            base.OnExit();
        }
    }

    public class Beam : MonoBehaviour
    {
        private GameObject m_owner;
        private Vector3 m_origin, m_direction;
        private float m_range, m_radius, m_damagePerSecond;
        private bool m_crit;
        private int m_ticksLeft;
        private float m_nextTickTime;

        // damageMult is per second of the beam, dealt once at each second of its duration.
        public static void Fire(CharacterModSkillState skill, GameObject beamFX, Vector3 origin, Vector3 direction, float range, float radius, float damageMult, float duration)
        {
            Beam beam = new GameObject("Beam").AddComponent<Beam>();
            beam.m_owner = skill.gameObject;
            beam.m_origin = origin;
            beam.m_direction = direction.normalized;
            beam.m_range = range;
            beam.m_radius = radius;
            beam.m_damagePerSecond = skill.damageStat * damageMult;
            beam.m_crit = skill.RollCrit();
            beam.m_ticksLeft = Mathf.CeilToInt(duration);
            beam.m_nextTickTime = Time.time;
            if (beamFX != null)
            {
                MainPlugin.SpawnFX(beamFX, origin, Quaternion.LookRotation(direction), duration);
            }
            Debug.Log($"beam towards {beam.m_direction}, {duration:0.##}s, {radius:0.##}m wide, {damageMult * 100f:0}% a second", skill.gameObject);
            Destroy(beam.gameObject, duration);
        }

        private void FixedUpdate()
        {
            if (m_ticksLeft == 0 || Time.time < m_nextTickTime || !m_owner)
            {
                return;
            }
            m_ticksLeft--;
            m_nextTickTime += 1f;
            TeamIndex team = m_owner.GetComponent<TeamComponent>().teamIndex;
            foreach (HurtBox hurtBox in FindObjectsOfType<HurtBox>().Where(h => h.teamIndex != team && h.healthComponent.alive))
            {
                Vector3 offset = hurtBox.transform.position - m_origin;
                float along = Vector3.Dot(offset, m_direction);
                if (along >= 0f && along <= m_range && (offset - m_direction * along).magnitude <= m_radius)
                {
                    hurtBox.healthComponent.TakeDamage(new DamageInfo { damage = m_damagePerSecond, crit = m_crit, attacker = m_owner, position = hurtBox.transform.position });
                }
            }
        }
    }

    public class TransformationCutsceneState : CharacterModSkillState
    {
        public float cutsceneTime = 2f;
        public bool forceToGround;
        public Action OnExit_Delegate;

        public override void OnEnter()
        {
            base.OnEnter();
            if (forceToGround)
            {
                characterMotor.Motor.SetPosition(transform.position);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            characterMotor.velocity = Vector3.zero;
            if (isAuthority && fixedAge >= cutsceneTime)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            OnExit_Delegate?.Invoke();
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Vehicle;
    }
}
