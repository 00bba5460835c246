// Stand-in for the NS_KingModUtilities framework's duo skills: a request plays the requester's request sound; when the
// partner accepts, both enter the duo state their registration handed over, and the requester moves beside the
// partner for the Galick Gun.
using System;
using RoR2;
using UnityEngine;

namespace NS_KingModUtilities
{
    public class DuoSkillHandler : CharacterModComponent
    {
        protected virtual uint GetRequestSoundID() => 0;

        public void RequestDuoSkill(DuoSkillHandler partner)
        {
            GetNetworkHandler().PlaySoundNetworked(gameObject, GetRequestSoundID());
            partner.AcceptDuoSkill(this);
        }

        private void AcceptDuoSkill(DuoSkillHandler requester)
        {
            requester.EnterDuoState(this, true);
            EnterDuoState(requester, false);
        }

        private void EnterDuoState(DuoSkillHandler partner, bool movesToPartner)
        {
            var duoState = (MoveStates.DuoGalickGunSkill)Activator.CreateInstance(GetCharacterModelSwap().GetCharacterNameData().m_duoSkillStateType);
            duoState.m_partner = partner.gameObject;
            duoState.m_movesToPartner = movesToPartner;
            GetEntityStateMachine().SetNextState(duoState);
        }
    }
}

namespace NS_KingModUtilities.MoveStates
{
    // Side by side with the partner, fires the Galick Gun along the aim at 1 s and ends at 2 s.
    public class DuoGalickGunSkill : CharacterModSkillState
    {
        private const float m_fireTime = 1f;
        private const float m_duration = 2f;
        private const float m_beamDamageMult = 20f;
        public GameObject m_partner;
        public bool m_movesToPartner;
        private bool m_fired;

        protected virtual Vector3 GetMoveToPositionOffset() => new Vector3(2f, 0f, 0f);

        public override void OnEnter()
        {
            base.OnEnter();
            if (m_movesToPartner)
            {
                characterMotor.Motor.SetPosition(m_partner.transform.position + m_partner.transform.rotation * GetMoveToPositionOffset());
            }
            PlaySkillAnimation("DuoGalickGun", 0.1f, 0);
        }

        public override void Update()
        {
            base.Update();
            characterMotor.velocity = Vector3.zero;
            if (!m_fired && fixedAge >= m_fireTime)
            {
                m_fired = true;
                MainPlugin.PlaySoundEvent(gameObject, BaseSounds.beam_fire_4);
                Beam.Fire(this, BaseAssets.GalickGunFX, GetRightHandBonePosition(), GetAimRayDirection(), 100f, 2f, m_beamDamageMult, 1f);
            }
            if (isAuthority && fixedAge >= m_duration)
            {
                outer.SetNextStateToMain();
            }
        }
    }
}
