/*
 * Shows and hides the character's sword parts and trail effects to match a sword mode and whether
 * the sword is held or sheathed. Init finds the sheathe and hold anchors in the body model, the
 * blade pieces under the held sword, and creates three detached trail objects. SetSwordMode
 * switches which pieces are visible and, on the authority, passes the mode to
 * TrunksNetworkHandler. SheatheSword and HoldSword flip the two anchors. OnSwordHandlingChanged
 * keeps at most one trail visible, the one matching the mode, and only while the sword is held.
 */
using RoR2;
using NS_KingModUtilities;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Trunks
{
    public class SwordHandler : CharacterModComponent
    {
        /// <summary>
        /// Anchor objects in the body model. Exactly one is enabled at a time by SheatheSword or
        /// HoldSword.
        /// </summary>
        private GameObject m_Sword_Sheathed;
        private GameObject m_Sword_Held;

        /// <summary>
        /// Parts of the held sword. SetSwordMode enables the subset matching the mode.
        /// </summary>
        private GameObject m_heldSword_hiltHandle;
        private GameObject m_heldSword_blade;
        private GameObject m_heldSword_light;
        private GameObject m_heldSword_hope;

        private ESwordMode m_currentSwordMode = ESwordMode.NORMAL;

        /// <summary>
        /// Trail instances that are not parented to the character. InternalUpdate copies the held
        /// anchor's pose onto them every frame, and OnDestroy destroys them.
        /// </summary>
        private GameObject m_defaultSwordTrail;
        private GameObject m_lightSwordTrail;
        private GameObject m_hopeSwordTrail;
        public override void Init()
        {
            base.Init();
            // The held anchor must be assigned before the next lookups, because GetHeldSwordGO
            // reads it.
            m_Sword_Sheathed = MainPlugin.FindTransformRecursive(GetCharacterModelSwap().GetBodyModelTransform(), "Sheathe_Sword_Position").gameObject;
            m_Sword_Held = MainPlugin.FindTransformRecursive(GetCharacterModelSwap().GetBodyModelTransform(), "Hold_Sword_Position").gameObject;

            m_heldSword_hiltHandle = MainPlugin.FindTransformRecursive(GetHeldSwordGO().transform, "Sword_HiltHandle").gameObject;
            m_heldSword_blade = MainPlugin.FindTransformRecursive(GetHeldSwordGO().transform, "Sword_Blade").gameObject;
            m_heldSword_light = MainPlugin.FindTransformRecursive(GetHeldSwordGO().transform, "light_sword").gameObject;
            m_heldSword_hope = MainPlugin.FindTransformRecursive(GetHeldSwordGO().transform, "hope_sword").gameObject;

            m_defaultSwordTrail = Instantiate(TrunksAssets.default_sword_trail, Vector3.zero, Quaternion.identity);
            m_defaultSwordTrail.SetActive(false);
            m_lightSwordTrail = Instantiate(TrunksAssets.light_sword_trail, Vector3.zero, Quaternion.identity);
            m_lightSwordTrail.SetActive(false);
            m_hopeSwordTrail = Instantiate(TrunksAssets.hope_sword_trail, Vector3.zero, Quaternion.identity);
            m_hopeSwordTrail.SetActive(false);

            // The mode is set first so that SheatheSword's trail update below sees NORMAL.
            SetSwordMode(ESwordMode.NORMAL);
            SheatheSword();
        }

        /// <summary>
        /// NORMAL and LIGHT both show the hilt and blade, LIGHT adds the light mesh, and HOPE shows
        /// only the hope object. When a remote peer applies a mode received over the network,
        /// IsAuthority is false there, so it does not send the mode on again.
        /// </summary>
        public void SetSwordMode(ESwordMode newMode)
        {
            m_currentSwordMode = newMode;
            m_heldSword_hiltHandle.SetActive(newMode == ESwordMode.NORMAL || newMode == ESwordMode.LIGHT);
            m_heldSword_blade.SetActive(newMode == ESwordMode.NORMAL || newMode == ESwordMode.LIGHT);
            m_heldSword_light.SetActive(newMode == ESwordMode.LIGHT);
            m_heldSword_hope.SetActive(newMode == ESwordMode.HOPE);
            OnSwordHandlingChanged(!IsSwordHeld());
            if (IsAuthority())
            {
                TrunksNetworkHandler tnh = GetComponent<TrunksNetworkHandler>();
                if(tnh != null)
                {
                    tnh.SetSwordModeNetworked(m_currentSwordMode);
                }
            }
            return;
        }

        public ESwordMode GetSwordMode()
        {
            return m_currentSwordMode;
        }
        public void SheatheSword()
        {
            if (m_Sword_Sheathed != null && m_Sword_Held != null)
            {
                // The sound plays only on a real held-to-sheathed change, not when the sword is
                // already sheathed.
                if (m_Sword_Held.activeInHierarchy)
                {
                    MainPlugin.PlaySoundEvent(gameObject, TrunksSounds.trx_sheathe_sword);
                }
                m_Sword_Sheathed.SetActive(true);
                m_Sword_Held.SetActive(false);
            }
            OnSwordHandlingChanged(true);
            return;
        }

        public void HoldSword()
        {
            if (m_Sword_Sheathed != null && m_Sword_Held != null)
            {
                if (m_Sword_Sheathed.activeInHierarchy)
                {
                    MainPlugin.PlaySoundEvent(gameObject, TrunksSounds.trx_unsheathe_sword);
                }
                m_Sword_Sheathed.SetActive(false);
                m_Sword_Held.SetActive(true);
            }
            OnSwordHandlingChanged(false);
            return;
        }

        private bool IsSwordHeld()
        {
            return m_Sword_Held.activeInHierarchy;
        }

        /// <summary>
        /// Each trail is active only if the sword is out and the mode matches. For example, HOPE
        /// while held turns on just the hope trail, and any mode while sheathed turns off all
        /// three.
        /// </summary>
        private void OnSwordHandlingChanged(in bool isSheathed)
        {
            m_defaultSwordTrail.SetActive(!isSheathed && GetSwordMode() == ESwordMode.NORMAL);
            m_lightSwordTrail.SetActive(!isSheathed && GetSwordMode() == ESwordMode.LIGHT);
            m_hopeSwordTrail.SetActive(!isSheathed && GetSwordMode() == ESwordMode.HOPE);
            return;
        }
        /// <summary>
        /// Returns the first child of the anchor, so the anchor is expected to have at least one
        /// child. Returns null if the anchor was not found.
        /// </summary>
        public GameObject GetHeldSwordGO()
        {
            return (m_Sword_Held != null) ? m_Sword_Held.transform.GetChild(0).gameObject : null;
        }

        public GameObject GetSheathedSwordGO()
        {
            return (m_Sword_Sheathed != null) ? m_Sword_Sheathed.transform.GetChild(0).gameObject : null;
        }

        private void OnUpdateSwordTrails()
        {
            UpdateSwordTrail(ref m_defaultSwordTrail);
            UpdateSwordTrail(ref m_lightSwordTrail);
            UpdateSwordTrail(ref m_hopeSwordTrail);
            return;
        }

        /// <summary>
        /// Copies world position and rotation every frame, since the trails are not children of the
        /// sword.
        /// </summary>
        private void UpdateSwordTrail(ref GameObject swordTrail)
        {
            if(swordTrail != null && m_Sword_Held != null)
            {
                swordTrail.transform.position = m_Sword_Held.transform.position;
                swordTrail.transform.rotation = m_Sword_Held.transform.rotation;
            }
            return;
        }

        /// <summary>
        /// The trail pose is updated before the debug keys run, every frame and on every peer.
        /// </summary>
        protected override void InternalUpdate()
        {
            OnUpdateSwordTrails();
            if (MainPlugin.DEBUG_MODE && IsAuthority() && Input.GetKeyDown(KeyCode.Keypad1))
            {
                SetSwordMode(ESwordMode.NORMAL);
            }
            if (MainPlugin.DEBUG_MODE && IsAuthority() && Input.GetKeyDown(KeyCode.Keypad2))
            {
                SetSwordMode(ESwordMode.LIGHT);
            }
            if (MainPlugin.DEBUG_MODE && IsAuthority() && Input.GetKeyDown(KeyCode.Keypad3))
            {
                SetSwordMode(ESwordMode.HOPE);
            }
        }

        private void OnDestroy()
        {
            Destroy(m_defaultSwordTrail);
            Destroy(m_lightSwordTrail);
            Destroy(m_hopeSwordTrail);
            return;
        }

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
