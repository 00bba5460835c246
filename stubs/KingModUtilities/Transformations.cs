// Stand-in for the NS_KingModUtilities framework's transformations: the forms it knows, the character's
// transformation data and modifier, and the TransformationHandler that takes a body into a form (the first time
// through its cutscene), with the form's hair and damage bonus.
using System;
using System.Collections.Generic;
using System.Reflection;
using RoR2;
using UnityEngine;

namespace NS_KingModUtilities
{
    /// <summary>
    /// Holds a fixed list of forms, each with a hair material, a damage bonus and a mastery level
    /// count, and a handler that puts its object into one. TransformInto takes the form's index in
    /// the list. A form whose name was applied before is applied at once; a new one first gets a
    /// start aura, a two-second cutscene state and an Invoke of the apply step 1.5 seconds later.
    /// Applying copies the listed form, lets the character's TModifier change the copy by field
    /// name, sets the hair and adds a damage bonus stat bundle that ResetTransformations removes by
    /// name.
    /// </summary>
    public class MainTransformationState
    {
        private readonly string m_id;
        private readonly string m_name;
        private readonly Material m_hairMaterial;
        public float m_damagePercentBonus;
        public float m_totalMasteryLevelsToUnlock;

        public MainTransformationState(string id, string name, Material hairMaterial, float damagePercentBonus, float totalMasteryLevelsToUnlock)
        {
            m_id = id;
            m_name = name;
            m_hairMaterial = hairMaterial;
            m_damagePercentBonus = damagePercentBonus;
            m_totalMasteryLevelsToUnlock = totalMasteryLevelsToUnlock;
        }

        public string GetID() => m_id;

        public string GetName() => m_name;

        public Material GetHairMaterial() => m_hairMaterial;

        public GameObject GetCutsceneStartAura() => BaseAssets.TransformationStartAura;

        public MainTransformationState CreateCopy() => (MainTransformationState)MemberwiseClone();

        public override string ToString() => $"{m_name} (damage +{m_damagePercentBonus * 100f:0.#}%, {m_totalMasteryLevelsToUnlock:0.#} mastery levels)";
    }

    public static class TransformationBank
    {
        private static readonly Material s_gold = new Material("COL_Gold");
        private static readonly Material s_red = new Material("COL_Red");
        private static readonly Material s_blue = new Material("COL_Blue");

        public static readonly List<MainTransformationState> s_transformations = new List<MainTransformationState>
        {
            new MainTransformationState("TSuperSaiyan", "Super Saiyan", s_gold, 0.5f, 10f),
            new MainTransformationState("TAscendedSuperSaiyan", "Ascended Super Saiyan", s_gold, 0.6f, 10f),
            new MainTransformationState("TUltraSuperSaiyan", "Ultra Super Saiyan", s_gold, 0.7f, 10f),
            new MainTransformationState("TSuperSaiyan2", "Super Saiyan 2", s_gold, 0.8f, 15f),
            new MainTransformationState("TSuperSaiyan3", "Super Saiyan 3", s_gold, 1f, 20f),
            new MainTransformationState("TSuperSaiyanRage", "Super Saiyan Rage", s_gold, 1.2f, 20f),
            new MainTransformationState("TSuperSaiyanGod", "Super Saiyan God", s_red, 1f, 20f),
            new MainTransformationState("TSuperSaiyanGod3", "Super Saiyan God 3", s_red, 1.3f, 25f),
            new MainTransformationState("TSuperSaiyanBlue", "Super Saiyan Blue", s_blue, 1.2f, 25f),
            new MainTransformationState("TSuperSaiyanBlue3", "Super Saiyan Blue 3", s_blue, 1.5f, 30f)
        };

        public static MainTransformationState FindLoadedTransformation(string name) => s_transformations.Find(t => t.GetName() == name);
    }

    // Changes a form's fields by name: the field becomes (field + add) * mult.
    public class TModifier
    {
        private readonly List<(string fieldName, float add, float mult)> m_elements = new List<(string, float, float)>();

        public void AddElement(string fieldName, float add, float mult = 1f) => m_elements.Add((fieldName, add, mult));

        public void ApplyTo(MainTransformationState mTState)
        {
            foreach (var element in m_elements)
            {
                FieldInfo field = typeof(MainTransformationState).GetField(element.fieldName);
                field.SetValue(mTState, ((float)field.GetValue(mTState) + element.add) * element.mult);
            }
        }
    }

    public class CharacterTransformationData
    {
        public virtual string GetTransformationSkillName(string transformationSkillNameID) => "None";

        public virtual TModifier GetTransformationModifier() => new TModifier();
    }

    public class TransformationHandler : CharacterModComponent
    {
        private const string m_bsbName = "TransformationBonus";
        protected int m_delayedTransformationStateIdx = -1;
        private MainTransformationState m_currentTransformation;
        private readonly HashSet<string> m_transformedBefore = new HashSet<string>();

        protected virtual void Start()
        {
        }

        public MainTransformationState GetCurrentTransformation() => m_currentTransformation;

        public void TransformInto(MainTransformationState mTState)
        {
            OnStartTransforming(mTState);
            int index = TransformationBank.s_transformations.IndexOf(mTState);
            if (m_transformedBefore.Contains(mTState.GetName()))
            {
                m_delayedTransformationStateIdx = index;
                DelayedCutsceneTransformInto();
            }
            else
            {
                TriggerCutsceneTransformation(mTState, index);
            }
        }

        protected virtual void TriggerCutsceneTransformation(MainTransformationState mTState, int nextETransformationStateIdx)
        {
            m_delayedTransformationStateIdx = nextETransformationStateIdx;
            CreateStartAura(mTState.GetCutsceneStartAura());
            GetEntityStateMachine().SetState(new TransformationCutsceneState { cutsceneTime = 2f });
            Invoke(nameof(DelayedCutsceneTransformInto), 1.5f);
        }

        // The form, changed by the character's modifier, with its hair and damage bonus.
        private void DelayedCutsceneTransformInto()
        {
            MainTransformationState form = TransformationBank.s_transformations[m_delayedTransformationStateIdx].CreateCopy();
            GetCharacterModelSwap().GetCharacterNameData().m_transformationData.GetTransformationModifier().ApplyTo(form);
            m_currentTransformation = form;
            TransformInto_Visual(form);
            var bundle = new BonusStatBundle(m_bsbName);
            var damage = new BonusStat("damage", 0f, form.m_damagePercentBonus);
            bundle.AddBonusStat(ref damage);
            GetComponent<BonusStatHandler>().AddBonusStatBundle(bundle);
            Debug.Log("form " + form, this);
            if (m_transformedBefore.Add(form.GetName()))
            {
                OnTransformedFirstTime(form);
            }
        }

        public void TransformInto_Visual(MainTransformationState mTState) => GetCharacterModelSwap().SetHairMaterial(mTState.GetHairMaterial());

        public void ResetTransformations(bool networked = false, bool resetMechanics = false, bool resetPlatform = false, bool bypassEmpoweredTransformationReset = false)
        {
            m_currentTransformation = null;
            GetComponent<BonusStatHandler>().RemoveBonusStatBundle(m_bsbName);
            GetCharacterModelSwap().ResetHairMaterial();
        }

        protected void CreateStartAura(GameObject auraPrefab) => MainPlugin.SpawnFX(auraPrefab, transform.position, Quaternion.identity, 2f);

        protected virtual void OnStartTransforming(MainTransformationState mTState)
        {
        }

        protected virtual void OnTransformedFirstTime(MainTransformationState mTState)
        {
        }

        public virtual bool AdditionalCheckForUniqueTransformationSkill(string skillName) => true;

        protected KiHandler GetKiHandler() => GetComponent<KiHandler>();

        protected CharacterBody GetCharacterBody() => GetComponent<CharacterBody>();

        protected CharacterDirection GetCharacterDirection() => GetComponent<CharacterDirection>();
    }
}
