/*
 * Builds up and spends a "light charge" meter that drives the light sword and the stronger sword
 * of hope. The meter is clamped to 0–100, fills through BoostLightCharge_Minor and drains at 4 per
 * second while either sword is active. On the authority, InternalUpdate watches a held key and,
 * once the meter is full, starts a short cutscene state. ActivateLightSword and
 * ActivateSwordOfHope switch the SwordHandler's mode and add a named stat bundle.
 * CheckLightSwordMode undoes both once the meter reaches zero.
 */
using RoR2;
using NS_KingModUtilities;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Trunks
{
    public class LightSwordHandler : CharacterModComponent
    {
        /// <summary>
        /// Name shared by AddCharacterBuffs and RemoveCharacterBuffs, so removal finds the bundle
        /// that activation added.
        /// </summary>
        private const string m_bsbName = "LightSwordBonus";
        private float m_currentLightCharge = 0f;
        private const float m_maxLightCharge = 100f;
        /// <summary>
        /// Charge lost per second while active: a full meter of 100 at 4 per second lasts 25
        /// seconds of draining.
        /// </summary>
        private float m_drainRate = 4f;
        /// <summary>
        /// Seconds the transform key has been held without a release, counted only on the authority
        /// while in the main state.
        /// </summary>
        private float m_buttonHeldTimer = 0f;
        /// <summary>
        /// Hold threshold in seconds. The key must be held longer than this before activation is
        /// tried, so a short tap does nothing.
        /// </summary>
        private const float MIN_TIME_PRESS = 0.4f;

        private SwordHandler m_swordHandler;
        private bool m_lightSwordActive = false;
        private bool m_hopeSwordActive = false;
        /// <summary>
        /// Scales both buff values for the sword of hope, for example crit 30 becomes 60.
        /// </summary>
        public const float m_hopeSwordMult = 2f;
        public static float m_maxDamageMultBoost = KingUtil.PercentToMult(40f);
        public static float m_maxCritBoost = 30f;

        /// <summary>
        /// Clamps to [0, m_maxLightCharge] and fires OnLightChargeSet only when the stored value
        /// actually changes. For example, 98 + 5 is stored as 100 and fires, and a second +5 at 100
        /// changes nothing and stays silent.
        /// </summary>
        private void SetLightCharge(float val)
        {
            float clampedVal = Mathf.Clamp(val, 0f, m_maxLightCharge);
            if(m_currentLightCharge != clampedVal)
            {
                m_currentLightCharge = clampedVal;
                OnLightChargeSet();
            }
            return;
        }

        /// <summary>
        /// Negative values drain. Clamping in SetLightCharge keeps the result from going below 0 or
        /// above 100.
        /// </summary>
        private void AddLightCharge(float val)
        {
            SetLightCharge(GetLightCharge() + val);
            return;
        }
        public float GetLightCharge()
        {
            return m_currentLightCharge;
        }

        /// <summary>
        /// Fraction in 0–1, for example 33 charge gives 0.33.
        /// AdditionalCheckForUniqueTransformationSkill compares this against its threshold.
        /// </summary>
        public float GetLightChargeRatio()
        {
            return (m_currentLightCharge / m_maxLightCharge);
        }

        /// <summary>
        /// Exact comparison is sound here because SetLightCharge clamps to exactly
        /// m_maxLightCharge.
        /// </summary>
        public bool IsLightChargeFull()
        {
            return (GetLightCharge() == m_maxLightCharge);
        }

        public bool IsLightChargeEmpty()
        {
            return (GetLightCharge() == 0f);
        }

        public bool GetLightSwordActive()
        {
            return m_lightSwordActive;
        }

        public bool GetHopeSwordActive()
        {
            return m_hopeSwordActive;
        }

        /// <summary>
        /// Plays the "full" cue only when the meter reaches exactly 100 while no sword is active.
        /// </summary>
        private void OnLightChargeSet()
        {
            if (!GetLightSwordActive() && m_currentLightCharge == m_maxLightCharge)
            {
                MainPlugin.PlaySoundEvent(gameObject, TrunksSounds.trx_lightsword_full);
            }
        }
        /// <summary>
        /// Returns true only if the HUD element is found and its Init accepts this handler.
        /// </summary>
        protected override bool InitUI()
        {
            UI_LightSword light_sword = (UIManager.Get().FindHUDUIElement(nameof(UI_LightSword)) as UI_LightSword);
            if (light_sword != null)
            {
                if (light_sword.Init(this))
                {
                    return true;
                }
            }
            return false;
        }
        public override void Init()
        {
            base.Init();
            // Cached here because activation, drain and deactivation all call into the
            // SwordHandler on the same object.
            m_swordHandler = GetComponent<SwordHandler>();
            IsAuthority();
            return;
        }
        protected override void InternalUpdate()
        {
            // Input and draining run only on the authority. Other peers get the sword mode through
            // SwordHandler's networked call.
            if (IsAuthority())
            {
                if (IsInMainState())
                {
                    // The timer keeps growing while the key stays down, so TryActivateLightSword
                    // is called every frame past the threshold. Its own checks keep it from
                    // restarting the cutscene.
                    if (Input.GetKey(MainPlugin.Config_TransformKey.Value))
                    {
                        m_buttonHeldTimer += Time.deltaTime;
                    }
                    else
                    {
                        m_buttonHeldTimer = 0f;
                    }
                    if (m_buttonHeldTimer > MIN_TIME_PRESS)
                    {
                        TryActivateLightSword();
                    }
                }
                CheckLightSwordMode();
            }
            // Debug toggle: ±100 combined with clamping jumps straight to full or empty.
            if(MainPlugin.DEBUG_MODE && Input.GetKeyDown(KeyCode.J))
            {
                if (IsLightChargeEmpty())
                {
                    AddLightCharge(m_maxLightCharge);
                }
                else
                {
                    AddLightCharge(-m_maxLightCharge);
                }
            }

            return;
        }

        public void BoostLightCharge_Minor()
        {
            AddLightCharge(2f);
        }
        /// <summary>
        /// The mode is set before the held sword's transform is read. The networked effect plays at
        /// that position, and a second local copy is parented to the sword so it follows the blade.
        /// </summary>
        public void ActivateLightSword()
        {
            m_lightSwordActive = true;
            m_swordHandler.SetSwordMode(ESwordMode.LIGHT);
            AddCharacterBuffs();
            var heldSwordTransform = m_swordHandler.GetHeldSwordGO().transform;
            GetNetworkHandler().PlaySoundNetworked(gameObject, TrunksSounds.trx_lightsword_activate);
            GetNetworkHandler().SpawnFXNetworked(TrunksAssets.LightSwordActivation, heldSwordTransform.position, Quaternion.identity, 2f);
            GameObject vfx_go = MainPlugin.SpawnFX(TrunksAssets.LightSwordActivation, heldSwordTransform.position, Quaternion.identity, 2f);
            vfx_go.transform.SetParent(heldSwordTransform, true);
        }
        /// <summary>
        /// Sets both flags and applies doubled buffs, with no sound or effect. It still drains the
        /// same meter, so it ends through CheckLightSwordMode like the light sword.
        /// </summary>
        public void ActivateSwordOfHope()
        {
            m_lightSwordActive = true;
            m_hopeSwordActive = true;
            m_swordHandler.SetSwordMode(ESwordMode.HOPE);
            AddCharacterBuffs(m_hopeSwordMult);
        }

        /// <summary>
        /// Requires a full meter and an inactive sword. Instead of setting the flag here, it
        /// switches the state machine into a 0.75-second LightSwordCutsceneState, and does not
        /// re-enter that state if it is already running.
        /// </summary>
        private void TryActivateLightSword()
        {
            if(IsLightChargeFull() && !m_lightSwordActive)
            {
                if (GetEntityStateMachine().state.GetType() != typeof(LightSwordCutsceneState))
                {
                    LightSwordCutsceneState cutsceneState = new LightSwordCutsceneState();
                    cutsceneState.cutsceneTime = 0.75f;
                    GetEntityStateMachine().SetState(cutsceneState);
                }
            }
        }

        /// <summary>
        /// Draining pauses during a transforming cutscene or while the SwordOfHopeSkill state runs.
        /// Once the meter is empty, both flags, the sword mode and the stat bundle are reset
        /// together.
        /// </summary>
        private void CheckLightSwordMode()
        {
            if (m_lightSwordActive)
            {
                if (!IsInTransformingCutscene() && !(GetEntityStateMachine().state is SwordOfHopeSkill))
                {
                    AddLightCharge(-m_drainRate * Time.deltaTime);
                }
                if (IsLightChargeEmpty())
                {
                    m_lightSwordActive = false;
                    m_hopeSwordActive = false;
                    m_swordHandler.SetSwordMode(ESwordMode.NORMAL);
                    RemoveCharacterBuffs();
                }
            }
        }

        /// <summary>
        /// Builds one bundle named m_bsbName holding a "damage" and a "crit" stat, each scaled by
        /// mult, and hands it to the BonusStatHandler on this object.
        /// </summary>
        private void AddCharacterBuffs(float mult = 1f)
        {
            BonusStatBundle bonusStatBundle = new BonusStatBundle(m_bsbName);
            BonusStat bonusStat = new BonusStat("damage", 0f, (m_maxDamageMultBoost * mult));
            bonusStatBundle.AddBonusStat(ref bonusStat);
            bonusStat = new BonusStat("crit", (m_maxCritBoost * mult), 0f);
            bonusStatBundle.AddBonusStat(ref bonusStat);
            GetComponent<BonusStatHandler>().AddBonusStatBundle(bonusStatBundle);
            return;
        }

        private void RemoveCharacterBuffs()
        {
            GetComponent<BonusStatHandler>().RemoveBonusStatBundle(m_bsbName);
            return;
        }
        /// <summary>
        /// Only the base data is written, so the charge and flags are not carried by this
        /// component's serialization.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
            return;
        }
    }
}
