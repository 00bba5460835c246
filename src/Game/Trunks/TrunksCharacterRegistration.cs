/*
 * Builds the Trunks body by cloning the game's Commando body prefab and attaching this mod's
 * components to it. It then registers the body and its skills through the shared mod utilities.
 * Skills are grouped by slot: two choices each for primary and secondary, one each for utility and
 * special, plus a separate pool of unique skills. Each entry pairs a skill name and the type that
 * runs it with a description and a ki cost. After registration, a light-sword HUD element type is
 * added to the UI manager.
 */
using NS_KingModUtilities;
using UnityEngine;

namespace NS_Trunks
{
    public static class TrunksCharacterRegistration
    {
        public const string CharacterName = "Trunks";
        public const string CharacterAssetPrefabName = "mdlTrunks";
        private const string m_baseBodyPath = "prefabs/characterbodies/CommandoBody";

        public static void RegisterCharacter()
        {
            // The clone is named CharacterName + "Body", so TrunksBody. Resources.Load returns
            // null if nothing exists at that path.
            GameObject body = EnigmaticThunder.Modules.Prefabs.InstantiateClone(Resources.Load<GameObject>(m_baseBodyPath), CharacterName + "Body");
            body.AddComponent<TrunksCharacterModelSwap>();
            body.AddComponent<TrunksNetworkHandler>();
            body.AddComponent<SwordHandler>();
            body.AddComponent<LightSwordHandler>();
            body.AddComponent<TrunksTransformationHandler>();
            body.AddComponent<TrunksDuoSkillHandler>();

            // Besides the name and body, the data takes the transformation data and the type used
            // for the duo skill.
            CharacterNameData data = new CharacterNameData(CharacterName, body, new TrunksTransformationData(), typeof(DuoGalickGunSkill_Trunks));

            // The two primary entries differ in the flag passed to GetSkillDescription, true here
            // and false for the alternate. Both cost 0 ki, as does the utility skill below.
            data.AddSkill(ESkillSlot.PRIMARY, new CharacterSkillData(TrunksMeleeStrikeSkill.SkillName, typeof(TrunksMeleeStrikeSkill), TrunksMeleeStrikeSkill.GetSkillDescription(true), 0f));
            data.AddSkill(ESkillSlot.PRIMARY, new CharacterSkillData(TrunksMeleeStrikeSkillAlt.SkillName, typeof(TrunksMeleeStrikeSkillAlt), TrunksMeleeStrikeSkillAlt.GetSkillDescription(false), 0f));
            data.AddSkill(ESkillSlot.SECONDARY, new CharacterSkillData(ShiningSwordAttackSkill.SkillName, typeof(ShiningSwordAttackSkill), ShiningSwordAttackSkill.GetSkillDescription(), ShiningSwordAttackSkill.BaseKiCost));
            data.AddSkill(ESkillSlot.SECONDARY, new CharacterSkillData(BurningAttackSkill.SkillName, typeof(BurningAttackSkill), BurningAttackSkill.GetSkillDescription(), BurningAttackSkill.BaseKiCost));
            data.AddSkill(ESkillSlot.UTILITY, new CharacterSkillData(TrunksKichargeSkill.SkillName, typeof(TrunksKichargeSkill), TrunksKichargeSkill.GetSkillDescription(), 0f));
            data.AddSkill(ESkillSlot.SPECIAL, new CharacterSkillData(SwiftMassacreSkill.SkillName, typeof(SwiftMassacreSkill), SwiftMassacreSkill.GetSkillDescription(), SwiftMassacreSkill.BaseKiCost));

            // Unique skills go through AddUniqueSkill rather than into a slot, and each carries
            // its own base ki cost.
            data.AddUniqueSkill(new CharacterSkillData(ChangeTheFutureSkill.SkillName, typeof(ChangeTheFutureSkill), ChangeTheFutureSkill.GetSkillDescription(), ChangeTheFutureSkill.BaseKiCost));
            data.AddUniqueSkill(new CharacterSkillData(HeatDomeAttackSkill.SkillName, typeof(HeatDomeAttackSkill), HeatDomeAttackSkill.GetSkillDescription(), HeatDomeAttackSkill.BaseKiCost));
            data.AddUniqueSkill(new CharacterSkillData(PowerUpSkill.SkillName, typeof(PowerUpSkill), PowerUpSkill.GetSkillDescription(), PowerUpSkill.BaseKiCost));
            data.AddUniqueSkill(new CharacterSkillData(MasenkoSkill.SkillName, typeof(MasenkoSkill), MasenkoSkill.GetSkillDescription(), MasenkoSkill.BaseKiCost));
            data.AddUniqueSkill(new CharacterSkillData(SwordOfHopeSkill.SkillName, typeof(SwordOfHopeSkill), SwordOfHopeSkill.GetSkillDescription(), SwordOfHopeSkill.BaseKiCost));

            CharacterModDataManager.RegisterCharacter(data);
            // Only the type is registered here. A UI_LightSword shows a fill of 0 until its Init
            // receives a LightSwordHandler.
            UIManager.Get().AddHUDUIElement(typeof(UI_LightSword));
            return;
        }
    }
}
