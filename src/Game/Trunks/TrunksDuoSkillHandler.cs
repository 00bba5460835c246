/*
 * Gives the shared duo skill handler the Trunks request voice sound.
 */
using NS_KingModUtilities;
using UnityEngine;

namespace NS_Trunks
{
    public class TrunksDuoSkillHandler : DuoSkillHandler
    {
        protected override uint GetRequestSoundID()
        {
            return TrunksSounds.trx_request_voices;
        }
    }
}
