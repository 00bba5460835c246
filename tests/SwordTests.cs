/*
 * Checks how Trunks' sword moves between its sheathed and held positions and between its NORMAL,
 * LIGHT and HOPE modes. It also checks that the mode reaches the server and other clients, and how
 * the Light Sword charge fills, activates and drains. Most tests use Play scripts. Debug mode
 * enables the Keypad2 and Keypad3 keys that switch modes and the J key that fills the charge. One
 * test also reads the Light Sword HUD element directly through UIManager.
 */
using NS_KingModUtilities;
using NS_Trunks;
using System.Linq;
using Xunit;
using static Trunks.Tests.GameSession;

namespace Trunks.Tests
{
    // Sword handling, sword mode sync, the Light Sword.
    public class SwordTests
    {
        [Fact]
        public void SwordSkillDrawsTheSwordAndTheModesShowTheirPartsAndTrail()
        {
            // A respawn leaves no trail of the old body behind; Keypad keys do nothing outside debug mode.
            string output = Play(@"
                skin 1
                press Keypad2
                get SwordHandler GetSwordMode
                debug on
                active Hold_Sword_Position
                hold skill1
                wait 0.2
                active Hold_Sword_Position
                active Sheathe_Sword_Position
                active default_sword_trail
                press Keypad2
                active Sword_Blade
                active light_sword
                active light_sword_trail
                active default_sword_trail
                press Keypad3
                active Sword_HiltHandle
                active Sword_Blade
                active light_sword
                active hope_sword
                active hope_sword_trail
                release skill1
                wait 1
                active Hold_Sword_Position
                active hope_sword_trail");

            // Still NORMAL because Keypad2 was pressed before debug mode was on.
            Assert.Contains("SwordHandler.GetSwordMode = NORMAL", output);
            Assert.Contains("Hold_Sword_Position active = False\n", output);
            Assert.Contains("Trunks: sound trx_unsheathe_sword", output);
            // Holding skill1 moves the sword from the sheathe point to the hand and turns on the
            // default trail.
            Assert.Contains("Hold_Sword_Position active = True\nSheathe_Sword_Position active = False\ndefault_sword_trail active = True\n", output);
            // LIGHT mode shows the light blade and its trail and turns off the default trail.
            Assert.Contains("Sword_Blade active = True\nlight_sword active = True\nlight_sword_trail active = True\ndefault_sword_trail active = False\n", output);
            // HOPE mode hides the hilt and both other blades, leaving only the hope sword and its
            // trail.
            Assert.Contains("Sword_HiltHandle active = False\nSword_Blade active = False\nlight_sword active = False\nhope_sword active = True\nhope_sword_trail active = True\n", output);
            Assert.Contains("Trunks: sound trx_sheathe_sword", output);
            // A second after release, the sword is sheathed again and the hope trail is off. These
            // are the last lines of the log.
            Assert.EndsWith("Hold_Sword_Position active = False\nhope_sword_trail active = False\n", output);
        }

        [Fact]
        public void SwordModeOfTheClientReachesTheServerAndTheOtherClient()
        {
            // The mode is switched on the local client. The reads from the server and the other
            // client show the change reaching both.
            string output = Play("net\ndebug on\npress Keypad2\nget server SwordHandler GetSwordMode\nget other SwordHandler GetSwordMode\npress Keypad3\nget other SwordHandler GetSwordMode");

            Assert.Contains("Trunks (server): SwordHandler.GetSwordMode = LIGHT", output);
            Assert.Contains("Trunks (other client): SwordHandler.GetSwordMode = LIGHT", output);
            Assert.Contains("Trunks (other client): SwordHandler.GetSwordMode = HOPE", output);
        }

        [Fact]
        public void FullChargeAndHeldTransformKeyActivateTheLightSwordUntilTheChargeRunsOut()
        {
            string output = Play(@"
                debug on
                press J
                hold F
                wait 0.5
                release F
                wait 1
                get SwordHandler GetSwordMode
                print
                wait 10");
            // The HUD element is looked up after the first session has run 10 s past activation,
            // so its fill shows a partly drained charge.
            var hud = (UI_LightSword)UIManager.Get().FindHUDUIElement(nameof(UI_LightSword));
            float fillAfterTenSeconds = hud.GetFillAmount();
            // A second session waits 26 s, long enough for the charge to run out fully.
            output += Play("debug on\npress J\nhold F\nwait 0.5\nrelease F\nwait 26\nget SwordHandler GetSwordMode\nprint");

            Assert.Contains("Trunks: sound trx_lightsword_full", output);
            // The cutscene state starts only after more than 0.4 s of holding F.
            Assert.True(TimeOf(output, "state LightSwordCutsceneState") > 0.4f);
            Assert.Contains("Trunks: sound trx_lightsword_activate", output);
            Assert.Contains("Trunks: SwordHandler.GetSwordMode = LIGHT", output);
            // While the Light Sword is active, damage is 12 × 1.4 = 16.8 and crit rises from 1 to
            // 31. After the bonus ends they return to 12 and 1.
            Assert.Contains("damage 16.8, crit 31,", output);
            Assert.InRange(fillAfterTenSeconds, 0.5f, 0.6f);
            Assert.Contains("Trunks: bonus LightSwordBonus ended", output);
            Assert.Contains("Trunks: SwordHandler.GetSwordMode = NORMAL", output);
            Assert.Contains("damage 12, crit 1,", output);
            // The same HUD object read after the second session shows an empty charge.
            Assert.Equal(0f, hud.GetFillAmount());
        }

        [Fact]
        public void EachHitAddsTwoChargeAndTheKeyDoesNothingBelowFull()
        {
            string output = Play(@"
                spawn enemy 0 0 2
                press skill1
                wait 0.6
                get LightSwordHandler GetLightCharge
                get LightSwordHandler IsLightChargeFull
                hold F
                wait 1
                print");

            // A single sword strike landing once gives 2 charge.
            Assert.Contains("LightSwordHandler.GetLightCharge = 2\n", output);
            Assert.Contains("IsLightChargeFull = False", output);
            Assert.DoesNotContain("trx_lightsword_full", output);
            // Holding F at 2 charge neither reports a full charge nor starts the cutscene.
            Assert.DoesNotContain("LightSwordCutsceneState", output);
        }

        [Fact]
        public void ChargeDoesNotDrainDuringATransformationCutscene()
        {
            string output = Play(@"
                debug on
                press J
                hold F
                wait 1
                release F
                transform Super Saiyan
                get LightSwordHandler GetLightCharge
                wait 1.5
                get LightSwordHandler GetLightCharge
                wait 1
                get LightSwordHandler GetLightCharge");

            // The three GetLightCharge readings are pulled in order: before the cutscene's 1.5 s,
            // after it, and one second later.
            string[] charges = System.Text.RegularExpressions.Regex.Matches(output, @"GetLightCharge = ([\d.]+)").Select(m => m.Groups[1].Value).ToArray();
            // The charge is unchanged across the transformation cutscene, then lower once it is
            // over.
            Assert.Equal(charges[0], charges[1]);
            Assert.True(float.Parse(charges[2]) < float.Parse(charges[1]));
        }
    }
}
