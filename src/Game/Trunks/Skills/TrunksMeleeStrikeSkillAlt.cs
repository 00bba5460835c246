using NS_KingModUtilities;

namespace NS_Trunks {
    public class TrunksMeleeStrikeSkillAlt : TrunksMeleeStrikeSkill {

        public new const string SkillName = "Sword Strike Alternate";
        //same as the other melee skill, but has a unique name and doesnt move with melee attacks

        public override void OnEnter() {
            // Movement is unlocked before the base entry runs rather than after it.
            m_lockedMovement = false;
            base.OnEnter();
        }

        public override void OnExit() {
            base.OnExit();
        }

        /// <summary>
        /// This hides the base method rather than overriding it, so calls through
        /// TrunksMeleeStrikeSkill return text without this note.
        /// </summary>
        public static new string GetSkillDescription(bool displayAutoMove) {
            return TrunksMeleeStrikeSkill.GetSkillDescription(displayAutoMove) + MainPlugin.ColorText("Free movement, but does not Auto-Move.", "#03f4fc");

        }
    }
}
