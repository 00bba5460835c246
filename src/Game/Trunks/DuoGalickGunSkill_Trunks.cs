/*
 * Trunks variant of the shared duo galick gun move state: it keeps the base behaviour, plays a
 * voice line when the state starts and another when it ends, and mirrors the base move-to offset.
 */
using NS_KingModUtilities;
using NS_KingModUtilities.MoveStates;
using RoR2;
using UnityEngine;

namespace NS_Trunks
{
    //Separate Skill cuz galick gun's position is flipped... for SOME REASON
    public class DuoGalickGunSkill_Trunks : DuoGalickGunSkill
    {
        public override void OnEnter()
        {
            base.OnEnter();
            MainPlugin.PlayVoiceSoundEvent(gameObject, TrunksSounds.trx_duoskill_galickgun_voice);
            return;
        }

        protected override Vector3 GetMoveToPositionOffset()
        {
            // Negating the base offset mirrors it through the origin, so (1, 0, 2) becomes (-1, 0,
            // -2).
            return base.GetMoveToPositionOffset() * -1f;
        }

        public override void Update()
        {
            base.Update();
            return;
        }

        public override void OnExit()
        {
            base.OnExit();
            // Played after the base exit, as the state ends.
            MainPlugin.PlayVoiceSoundEvent(gameObject, TrunksSounds.trx_duoskill_galickgun_fire_voice);
        }
    }
}
