/*
 * Plays the start-up and character-select screens and checks the plugin load order, the skill list
 * with its descriptions, the display model and the skin colours. Both tests use the same Play
 * script helper and search the returned log text.
 */
using Xunit;
using static Trunks.Tests.GameSession;

namespace Trunks.Tests
{
    // The start, character select and skins.
    public class StartTests
    {
        [Fact]
        public void LoaderWakesTheFrameworkThenTrunksAndSelectListsEverySkill()
        {
            string output = Play("select");

            // The framework plugin must be logged before the Trunks plugin.
            Assert.True(output.IndexOf("plugin KingModUtilities") < output.IndexOf("plugin Trunks"));
            Assert.Contains("survivor Trunks spawned as the player (TrunksBody", output);
            string[] skills =
            {
                "primary 0: Sword Strike", "primary 1: Sword Strike Alternate", "secondary 0: Shining Sword Attack", "secondary 1: Burning Attack",
                "utility 0: Kicharge", "special 0: Swift Massacre", "unique 0: Change The Future", "unique 1: Heat Dome Attack",
                "unique 2: Inexperienced Power Up", "unique 3: Masenko", "unique 4: Sword Of Hope"
            };
            // Starting at -1 lets the first skill be found at index 0. Each later skill must
            // appear after the one before, which checks the listing order across all slots.
            int last = -1;
            foreach (string skill in skills)
            {
                // The skill text is passed as the assertion message, so a failure names the entry
                // that is missing or out of order.
                Assert.True(output.IndexOf(skill) > last, skill);
                last = output.IndexOf(skill);
            }
            // These checks match description fragments, including the colour tags, exactly as the
            // select screen prints them.
            Assert.Contains("Free movement, but does not Auto-Move.", output);
            Assert.Contains("Ki Cost: 30</color>\n    Dash towards a target", output);
            Assert.Contains("Explodes on hit, Dealing <color=#E5C962>1700% Damage", output);
            Assert.Contains("Granting a bonus <color=#E5C962>80% Damage</color> and <color=#E5C962>60% Critical Strike Chance", output);
        }

        [Fact]
        public void DisplayModelTurnsAndSpeaksAndSkinOneHasPinkHairAndEyebrows()
        {
            string output = Play("select\nskin 1");

            Assert.Contains("Trunks display: sound trx_select_voice", output);
            // The display model ends up facing a diagonal unit vector (about 1/√2 on x and z),
            // turned away from the default forward.
            Assert.Contains("display facing (-0.71, 0.00, 0.71)", output);
            // The default light-blue colours are logged first, then skin 1 repaints hair and
            // eyebrows pink.
            Assert.Contains("Trunks: hair COL_LightBlue, eyebrows COL_LightBlue, COL_LightBlue", output);
            Assert.Contains("survivor Trunks spawned as the player (TrunksBody, skin 1)", output);
            Assert.Contains("Trunks: hair TRX_COL_Pink, eyebrows TRX_COL_Pink, TRX_COL_Pink", output);
        }
    }
}
