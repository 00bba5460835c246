/*
 * Plays a rage transformation cutscene that, on the authority instance, locks the current ki,
 * fully resets transformations over the network, plays two networked sounds and starts a
 * two-second timer whose callback shows Super Saiyan visuals only. Update ticks that timer and
 * OnExit releases the ki lock.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using NS_KingModUtilities;
using EntityStates.Commando;
using RoR2.Audio;
using RoR2.EntityLogic;
using RoR2.CharacterAI;

namespace NS_Trunks
{
    public class SuperSaiyanRageTransformationCutsceneState : TransformationCutsceneState
    {
        // member functions
        public override void OnEnter()
        {
            base.OnEnter();

            if (!isAuthority)
            {
                return;
            }

            // Created only on the authority, so the field stays null elsewhere; Update and OnExit
            // return before touching it there.
            m_fakeTransformTimer = new Timer(duration: 2f, action: FakeTransformToSuperSaiyan);

            m_fakeTransformTimer.Restart();

            GetKiHandler().SetLockCurrentKi(true);

            GetTransformationHandler().ResetTransformations(networked: true, resetMechanics: true, resetPlatform: true, bypassEmpoweredTransformationReset: true);

            GetNetworkHandler().PlaySoundNetworked(gameObject: gameObject, BaseSounds.prepare_move_0, playOnDeath: false);

            GetNetworkHandler().PlaySoundNetworked(gameObject: gameObject, TrunksSounds.trx_transformation_ssrg_cutscene, playOnDeath: false);
        }

        public override void Update()
        {
            base.Update();

            if (!isAuthority)
            {
                return;
            }

            // Ticked with frame time, so the callback depends on this state's Update running.
            m_fakeTransformTimer.Update(deltaTime: Time.deltaTime);
        }

        public override void OnExit()
        {
            base.OnExit();

            if (!isAuthority)
            {
                return;
            }

            // Releases the lock taken in OnEnter.
            GetKiHandler().SetLockCurrentKi(false);
        }

        private void FakeTransformToSuperSaiyan()
        {
            // Applies the looked-up transformation's visuals only.
            GetTransformationHandler().TransformInto_Visual(TransformationBank.FindLoadedTransformation("Super Saiyan"));
        }

        // members
        private Timer m_fakeTransformTimer;
    }
}
