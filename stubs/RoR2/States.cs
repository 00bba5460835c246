// Stand-in for Risk of Rain 2's entity states: EntityStateMachine (a SetNextState takes effect at the next frame),
// EntityState/BaseState/BaseSkillState, the main state's skill buttons, and the skills: GenericSkill with its skill
// family's variants, SkillDef (virtual CanExecute/OnExecute), SkillLocator.
using System;
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class EntityStateMachine : MonoBehaviour
    {
        public string customName = "Body";
        public Type mainStateType = typeof(GenericCharacterMain);
        private EntityState m_nextState;

        public EntityState state { get; private set; }

        private void Start()
        {
            if (state == null)
            {
                SetState((EntityState)Activator.CreateInstance(mainStateType));
            }
        }

        public void SetNextState(EntityState newNextState) => m_nextState = newNextState;

        public void SetNextStateToMain() => SetNextState((EntityState)Activator.CreateInstance(mainStateType));

        public bool CanInterruptState(InterruptPriority interruptPriority) => (m_nextState ?? state).GetMinimumInterruptPriority() <= interruptPriority;

        public void SetState(EntityState newState)
        {
            m_nextState = null;
            newState.outer = this;
            state?.OnExit();
            state = newState;
            Debug.Log("state " + newState.GetType().Name, this);
            state.OnEnter();
        }

        private void FixedUpdate()
        {
            if (m_nextState != null)
            {
                SetState(m_nextState);
            }
            state.FixedUpdate();
        }

        private void Update() => state.Update();
    }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary, secondary, utility, special;
    }

    public class SkillFamily
    {
        public struct Variant
        {
            public SkillDef skillDef;
        }

        public Variant[] variants;
    }

    public class SkillDef
    {
        public string skillName, skillNameToken, skillDescriptionToken;
        public Type activationState;
        public InterruptPriority interruptPriority = InterruptPriority.Skill;

        /// <summary>
        /// Only the interrupt priority is checked here. The game's SkillDef also needs the slot to
        /// be ready (stock and cooldown) and no state already pending.
        /// </summary>
        public virtual bool CanExecute(GenericSkill skillSlot) => skillSlot.stateMachine.CanInterruptState(interruptPriority);

        /// <summary>
        /// No stock is spent and no cooldown starts in this stub, so a held button refires whenever
        /// the state machine allows. cooldownScale is never read.
        /// </summary>
        public virtual void OnExecute(GenericSkill skillSlot)
        {
            var state = (EntityState)Activator.CreateInstance(activationState);
            if (state is BaseSkillState skillState)
            {
                skillState.activatorSkillSlot = skillSlot;
            }
            skillSlot.stateMachine.SetNextState(state);
        }
    }

    public class GenericSkill : MonoBehaviour
    {
        public string skillName;
        public SkillFamily skillFamily;
        public SkillDef skillDef;
        public float cooldownScale = 1f;

        /// <summary>
        /// Takes the first EntityStateMachine on the object, whatever its customName, while the
        /// game uses the machine the SkillDef names.
        /// </summary>
        public EntityStateMachine stateMachine => GetComponent<EntityStateMachine>();

        public bool ExecuteIfReady()
        {
            if (!skillDef.CanExecute(this))
            {
                return false;
            }
            skillDef.OnExecute(this);
            return true;
        }
    }
}

namespace EntityStates
{

    public enum InterruptPriority
    {
        Any,
        Skill,
        PrioritySkill,
        Pain,
        Stun,
        Frozen,
        Vehicle,
        Death
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge, age;

        public GameObject gameObject => outer.gameObject;
        public Transform transform => outer.transform;
        public bool isAuthority => GetComponent<NetworkIdentity>().hasAuthority;
        public CharacterBody characterBody => GetComponent<CharacterBody>();
        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        public CharacterDirection characterDirection => GetComponent<CharacterDirection>();
        public InputBankTest inputBank => GetComponent<InputBankTest>();
        public SkillLocator skillLocator => GetComponent<SkillLocator>();
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public CameraTargetParams cameraTargetParams => GetComponent<CameraTargetParams>();

        public T GetComponent<T>() => outer.GetComponent<T>();

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;

        public virtual void Update() => age += Time.deltaTime;

        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
    }

    public class BaseState : EntityState
    {
        public float damageStat, critStat, attackSpeedStat, moveSpeedStat;

        public override void OnEnter()
        {
            base.OnEnter();
            damageStat = characterBody.damage;
            critStat = characterBody.crit;
            attackSpeedStat = characterBody.attackSpeed;
            moveSpeedStat = characterBody.moveSpeed;
        }

        public bool RollCrit() => Util.CheckRoll(critStat, characterBody.master);

        /// <summary>
        /// duration and snap are ignored in this stub. The body turns once to the flattened aim,
        /// with no aim-mode timer as in the game.
        /// </summary>
        public void StartAimMode(float duration = 2f, bool snap = false)
        {
            Vector3 aim = inputBank.aimDirection;
            aim.y = 0f;
            characterDirection.moveVector = aim;
            characterDirection.forward = aim;
        }
    }

    public class BaseSkillState : BaseState
    {
        public GenericSkill activatorSkillSlot;
    }

    // The main state: moves with the input and starts the skill of each button held.
    public class GenericCharacterMain : BaseState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            characterMotor.velocity = inputBank.moveVector * characterBody.moveSpeed;
            characterDirection.moveVector = inputBank.moveVector;
        }

        public override void Update()
        {
            base.Update();
            if (!isAuthority)
            {
                return;
            }
            var _ = (inputBank.skill1.down && skillLocator.primary.ExecuteIfReady())
                || (inputBank.skill2.down && skillLocator.secondary.ExecuteIfReady())
                || (inputBank.skill3.down && skillLocator.utility.ExecuteIfReady())
                || (inputBank.skill4.down && skillLocator.special.ExecuteIfReady());
        }
    }
}

namespace EntityStates.Commando
{
    // Placeholder: a mod file names this namespace in a using line and uses nothing of it.
    public class Placeholder
    {
    }
}
