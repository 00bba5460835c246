/*
 * Each frame, copies the light-sword charge ratio from its handler into a fill value that the HUD
 * reads through GetFillAmount.
 */
using NS_KingModUtilities;

namespace NS_Trunks
{
    //HUD bar of the light charge
    public class UI_LightSword : HUDUIElement
    {
        private LightSwordHandler m_lightSwordHandler;
        private float m_fillAmount = 0f;

        public bool Init(LightSwordHandler lightSwordHandler)
        {
            m_lightSwordHandler = lightSwordHandler;
            // Returns false for null. Update then leaves the fill at its last value, which is 0 if
            // it was never set.
            return (m_lightSwordHandler != null);
        }

        public float GetFillAmount()
        {
            return m_fillAmount;
        }

        private void Update()
        {
            if (m_lightSwordHandler != null)
            {
                m_fillAmount = m_lightSwordHandler.GetLightChargeRatio();
            }
            return;
        }
    }
}
