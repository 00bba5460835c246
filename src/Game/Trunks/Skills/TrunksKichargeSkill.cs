/*
 * Uses the shared Ki charge state for this character. It only sets the charge voice sound before
 * the base entry runs, so the base state plays that voice. All other behaviour is inherited. Only
 * interrupts of Vehicle priority or higher can stop the state.
 */
using NS_KingModUtilities;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Trunks
{
    public class TrunksKichargeSkill : KichargeSkill
    {
        public override void OnEnter()
        {
            this.m_chargeVoiceSoundID = TrunksSounds.trx_charge_voice;
            base.OnEnter();
        }

        public override void Update()
        {
            base.Update();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Vehicle;
        }
    }
}
