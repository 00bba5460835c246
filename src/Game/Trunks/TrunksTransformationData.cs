/*
 * Adjusts the shared transformation data for this character. It maps transformation ids to the
 * skill each one grants and changes the base modifier, lowering the damage bonus and adding a
 * mastery-level entry.
 */
using NS_KingModUtilities;
using UnityEngine;

namespace NS_Trunks
{
    public class TrunksTransformationData : CharacterTransformationData
    {
        public override string GetTransformationSkillName(string transformationSkillNameID)
        {
            // Several ids share one skill. Any id not listed gets the string "None" rather than
            // null.
            switch (transformationSkillNameID)
            {
                case "TSuperSaiyanGod3":
                case "TSuperSaiyanGod":
                case "TSuperSaiyan":
                    return ChangeTheFutureSkill.SkillName;
                case "TSuperSaiyan3":
                case "TAscendedSuperSaiyan":
                    return HeatDomeAttackSkill.SkillName;
                case "TUltraSuperSaiyan":
                    return PowerUpSkill.SkillName;
                case "TSuperSaiyan2":
                    return MasenkoSkill.SkillName;
                case "TSuperSaiyanBlue3":
                case "TSuperSaiyanBlue":
                case "TSuperSaiyanRage":
                    return SwordOfHopeSkill.SkillName;
                default:
                    return "None";
            }
        }

        public override TModifier GetTransformationModifier()
        {
            TModifier modifier = base.GetTransformationModifier();
            //We want less damage
            modifier.AddElement("m_damagePercentBonus", -KingUtil.PercentToMult(10f));
            modifier.AddElement("m_totalMasteryLevelsToUnlock", 0f, 1.1f);
            return modifier;
        }
    }
}
