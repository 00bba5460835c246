// Stand-in for the NS_KingModUtilities framework's character registry: a character mod hands over one
// CharacterNameData; the framework adds its common parts to the body (ki, bonus stats, network handler, target
// tracker, main state), puts the skills in the body's slots with their ki costs, makes a display model and adds the
// survivor to the game.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace NS_KingModUtilities
{
    public enum ESkillSlot
    {
        PRIMARY,
        SECONDARY,
        UTILITY,
        SPECIAL
    }

    public class CharacterSkillData
    {
        public string m_name;
        public Type m_stateType;
        public string m_description;
        public float m_kiCost;

        public CharacterSkillData(string name, Type stateType, string description, float kiCost)
        {
            m_name = name;
            m_stateType = stateType;
            m_description = description;
            m_kiCost = kiCost;
        }
    }

    public class CharacterNameData
    {
        public string m_characterName;
        public GameObject m_bodyPrefab;
        public CharacterTransformationData m_transformationData;
        public Type m_duoSkillStateType;
        public List<CharacterSkillData>[] m_skillSlots = { new List<CharacterSkillData>(), new List<CharacterSkillData>(), new List<CharacterSkillData>(), new List<CharacterSkillData>() };
        public List<CharacterSkillData> m_uniqueSkills = new List<CharacterSkillData>();

        public CharacterNameData(string characterName, GameObject bodyPrefab, CharacterTransformationData transformationData, Type duoSkillStateType)
        {
            m_characterName = characterName;
            m_bodyPrefab = bodyPrefab;
            m_transformationData = transformationData;
            m_duoSkillStateType = duoSkillStateType;
        }

        public void AddSkill(ESkillSlot slot, CharacterSkillData skill) => m_skillSlots[(int)slot].Add(skill);

        public void AddUniqueSkill(CharacterSkillData skill) => m_uniqueSkills.Add(skill);

        public CharacterSkillData FindUniqueSkill(string skillName) => m_uniqueSkills.Find(s => s.m_name == skillName);
    }

    public class KiSkillDef : SkillDef
    {
        public float m_kiCost;

        public override bool CanExecute(GenericSkill skillSlot) => base.CanExecute(skillSlot) && skillSlot.GetComponent<KiHandler>().GetCurrentKi() >= m_kiCost;

        public override void OnExecute(GenericSkill skillSlot)
        {
            skillSlot.GetComponent<KiHandler>().AddCurrentKi(-m_kiCost);
            base.OnExecute(skillSlot);
        }
    }

    public static class CharacterModDataManager
    {
        private static readonly Dictionary<string, CharacterNameData> s_characters = new Dictionary<string, CharacterNameData>();

        public static CharacterNameData GetCharacterNameData(string characterName) => s_characters[characterName];

        public static void RegisterCharacter(CharacterNameData data)
        {
            s_characters[data.m_characterName] = data;
            GameObject body = data.m_bodyPrefab;
            body.AddComponent<KiHandler>();
            body.AddComponent<BonusStatHandler>();
            body.AddComponent<NetworkHandler>();
            body.AddComponent<TargetTracker>();
            body.GetComponent<EntityStateMachine>().mainStateType = typeof(CharacterModMainState);
            var skillLocator = body.GetComponent<SkillLocator>();
            GenericSkill[] slots = { skillLocator.primary, skillLocator.secondary, skillLocator.utility, skillLocator.special };
            for (int i = 0; i < slots.Length; i++)
            {
                SetSkillFamily(slots[i], data.m_skillSlots[i]);
            }
            // The unique skills show beside the slots; the unique skill key starts them (CharacterModMainState).
            GenericSkill uniqueSkills = body.AddComponent<GenericSkill>();
            uniqueSkills.skillName = "unique";
            SetSkillFamily(uniqueSkills, data.m_uniqueSkills);

            GameObject display = Engine.NewPrefab(data.m_characterName + "Display");
            display.AddComponent(body.GetComponent<CharacterModelSwapBase>().GetType());
            SurvivorCatalog.survivorDefs.Add(new SurvivorDef { cachedName = data.m_characterName, bodyPrefab = body, displayPrefab = display });
        }

        private static void SetSkillFamily(GenericSkill slot, List<CharacterSkillData> skills)
        {
            slot.skillFamily = new SkillFamily
            {
                variants = skills.Select(s => new SkillFamily.Variant
                {
                    skillDef = new KiSkillDef { skillName = s.m_name, skillNameToken = s.m_name, skillDescriptionToken = s.m_description, activationState = s.m_stateType, m_kiCost = s.m_kiCost }
                }).ToArray()
            };
            slot.skillDef = slot.skillFamily.variants[0].skillDef;
        }
    }
}
