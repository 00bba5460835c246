/*
 * A short cutscene state that holds the sword and, on the authority, plays the light sword
 * activation animation on layer 1 while camera adjustments run. After 0.1s it activates the light
 * sword once, and after cutsceneTime it returns to the main state. OnExit sheathes the sword, and
 * on the authority it also resets the camera and plays UpperIdle.
 */
using NS_KingModUtilities;
using RoR2;using System.Collections.Generic;using System.Linq;
using UnityEngine;

namespace NS_Trunks {
    public class LightSwordCutsceneState : CharacterModSkillState {

        /// <summary>
        /// These public settings are read here but never set here, so the code that creates the
        /// state must configure them.
        /// </summary>
        public float cutsceneTime;
        public bool lerpingZoomCam;
        public bool instantZoomCam;

        private const string m_animState = "LightSwordActivation";
        private float m_lightSwordTriggerTime = 0.1f;
        private bool m_triggeredLightSword;

        public override void OnEnter() {
            base.OnEnter();

            GetComponent<SwordHandler>().HoldSword();

            if (!isAuthority) {
                return;
            }

            m_canBeStunned = false;
            if (instantZoomCam) {
                // The instant zoom halves the camera offset and then fixes its height at -2.7.
                MultiplyCameraPosition(0.5f);

                var targetV = GetCameraPosition();
                targetV.y = -2.7f;
                SetCameraPosition(targetV);
            }
           
            m_canBeStunned = false;

            PlaySkillAnimation(m_animState, 0.1f, 1, true, true);
        }

        public override void FixedUpdate() {
            base.FixedUpdate();

            if (!isAuthority) {
                return;
            }

            // Normal main-state movement continues during the cutscene.
            ProcessMainStateMovement(true);

            if (fixedAge > cutsceneTime) {
                outer.SetNextStateToMain();
            } else {
                if (lerpingZoomCam) {
                    // Each step lerps from the standard camera position toward a fixed close-up
                    // offset by Time.deltaTime times 1.5.
                    SetCameraPosition(Vector3.Lerp(cameraTargetParams.cameraParams.standardLocalCameraPos, new Vector3(0, -1.5f, -3.5f), Time.deltaTime * 1.5f));
                }

                // The flag ensures ActivateLightSword runs only once, on the first fixed step
                // after 0.1s.
                if (!m_triggeredLightSword && fixedAge > m_lightSwordTriggerTime) {
                    
                    GetComponent<LightSwordHandler>().ActivateLightSword();
                    m_triggeredLightSword = true;
                }
            }
        }

        public override void OnExit() {
            base.OnExit();

            GetComponent<SwordHandler>().SheatheSword();

            // The sword is sheathed on every copy, while camera and animation resets happen only
            // on the authority.
            if (!isAuthority) {
                return;
            }

            ResetCameraPosition();
            PlaySkillAnimation("UpperIdle", 0.1f, 1, true, true);
        }
    }

}
