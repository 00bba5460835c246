using NS_KingModUtilities;
using UnityEngine;

namespace NS_Trunks
{
    public class TrunksTransformationData : CharacterTransformationData
    {
        public override string GetTransformationSkillName(string transformationSkillNameID)
        {
            switch (transformationSkillNameID)
            {
                case "TSuperSaiyanGod3":
                case "TSuperSaiyanGod":
                case "TSuperSaiyan":
                    return ChangeTheFutureSkill.SkillName;
                case "TSuperSaiyan3":
                case "TAscendedSuperSaiyan":
                    return "Heat Dome Attack";
                case "TUltraSuperSaiyan":
                    return "Inexperienced Power Up";
                case "TSuperSaiyan2":
                    return "Masenko";
                case "TSuperSaiyanBlue3":
                case "TSuperSaiyanBlue":
                case "TSuperSaiyanRage":
                    return "Sword Of Hope";
                default:
                    return "None";
            }
        }

        public override TModifier GetTransformationModifier()
        {
            TModifier m = base.GetTransformationModifier();
            //We want less damage
            m.AddElement("m_damagePercentBonus", -KingUtil.PercentToMult(10f));
            m.AddElement("m_totalMasteryLevelsToUnlock", 0f, 1.1f);
            return m;
        }
    }
}
