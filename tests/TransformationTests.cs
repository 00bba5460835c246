/*
 * Checks Trunks' transformations, the unique skill each form unlocks on Q, and the duo skill with
 * an ally. Most tests set ki, transform, wait 2.5 s for the cutscene, then trigger the skill.
 * Damage lines are checked against form base damage times the skill percent. One test builds
 * TrunksTransformationData directly to read the skill name mapped to each form id.
 */
using NS_Trunks;
using Xunit;
using static Trunks.Tests.GameSession;

namespace Trunks.Tests
{
    // Transformations, the unique skills and the duo skill.
    public class TransformationTests
    {
        [Fact]
        public void FirstTransformationPlaysItsVoicesAndTrunksModifierChangesTheForm()
        {
            string output = Play("transform Super Saiyan\nwait 2.5\ntransform Super Saiyan 2\nwait 2.5\ntransform Super Saiyan\nwait 0.1\nprint");

            // Three transformations play the generic voices three times. The first-time Super
            // Saiyan voice plays only once, although Super Saiyan is entered twice.
            Assert.Equal(3, Count(output, "Trunks: sound trx_transformation_voices"));
            Assert.Equal(1, Count(output, "Trunks: sound trx_first_ssj_voice"));
            Assert.Contains("Trunks: sound trx_first_ssj2_voice", output);
            Assert.Contains("Trunks: hair COL_Gold, eyebrows COL_Gold, COL_Gold", output);
            // The framework's Super Saiyan: +50% damage, 10 mastery levels; Super Saiyan 2: +80%, 15.
            Assert.Contains("form Super Saiyan 2 (damage +70%, 16.5 mastery levels)", output);
            Assert.Contains("damage 16.8, crit 1, armor 0, regen 1, move speed 7, position (0.00, 0.00, 0.00), buffs [], form Super Saiyan (damage +40%, 11 mastery levels)", output);
        }

        [Fact]
        public void SuperSaiyanRageRunsTrunksOwnCutsceneAndUnlocksKiAtItsEnd()
        {
            string output = Play("transform Super Saiyan Rage\nwait 3\nprint\nwait 5\nprint");

            // Ki is locked and Trunks is immune for 9.5 s during this form's own cutscene.
            Assert.Contains("Trunks: ki locked", output);
            Assert.Contains("Trunks: buff Immune 9.5s", output);
            Assert.Contains("Trunks: sound trx_transformation_ssrg_cutscene", output);
            Assert.Contains("Trunks: sound rumble", output);
            Assert.Contains("Trunks: anim SuperSaiyanRage_Transform", output);
            // The hair turns gold at about 2 s and the form applies at about 4.5 s. Ki unlocks at
            // about 7.5 s, after which Trunks is back in the main state.
            Assert.InRange(TimeOf(output, "Trunks: hair COL_Gold"), 2f, 2.1f);
            Assert.Contains("state TransformationCutsceneState, ki 100/100", output);
            Assert.InRange(TimeOf(output, "Trunks: form Super Saiyan Rage"), 4.5f, 4.6f);
            Assert.InRange(TimeOf(output, "Trunks: ki unlocked"), 7.5f, 7.6f);
            Assert.Contains("state CharacterModMainState", output.Substring(output.IndexOf("ki unlocked")));
        }

        [Fact]
        public void EachFormNamesItsUniqueSkill()
        {
            var data = new TrunksTransformationData();

            Assert.Equal("Change The Future", data.GetTransformationSkillName("TSuperSaiyanGod3"));
            Assert.Equal("Heat Dome Attack", data.GetTransformationSkillName("TAscendedSuperSaiyan"));
            Assert.Equal("Inexperienced Power Up", data.GetTransformationSkillName("TUltraSuperSaiyan"));
            Assert.Equal("Masenko", data.GetTransformationSkillName("TSuperSaiyan2"));
            Assert.Equal("Sword Of Hope", data.GetTransformationSkillName("TSuperSaiyanRage"));
            // A form with no unique skill of Trunks' yields "None".
            Assert.Equal("None", data.GetTransformationSkillName("TSuperSaiyan4"));
        }

        [Fact]
        public void ChangeTheFutureHitsTheEnemiesInFront()
        {
            // The enemy at 12 m is hit and the one at 14 m is not, so the skill's reach lies
            // between them.
            string output = Play("ki 500\nspawn enemy 0 0 12\nspawn enemy 0 0 14\ntransform Super Saiyan\nwait 2.5\npress Q\nwait 1.2\nprint");

            // 168 is 10 times the Super Saiyan base of 16.8.
            Assert.InRange(TimeOf(output, "Lemurian1: takes 168.0 damage"), 2.7f, 2.8f);
            Assert.DoesNotContain("Lemurian2: takes", output);
            Assert.Contains("effect ChangeTheFuture_Explode_FX", output);
            // Starting from 500 ki, the skill costs 100.
            Assert.Contains("ki 400/500", output);
        }

        [Fact]
        public void HeatDomeBurnsWhileChargingThenFiresABeamUp()
        {
            // The enemy stands 1 m to the side with 100000 health, so it survives and takes the
            // burn ticks while the beam charges.
            string output = Play("ki 1000\nspawn enemy 1 0 0 100000\ntransform Super Saiyan 3\nwait 2.5\nhold Q\nwait 1\nprint\nwait 1.1\nrelease Q\nwait 0.1\nprint\nwait 3.5");

            Assert.Contains("Trunks: bonus BeamChargeBonus: armor +300", output);
            Assert.Contains("Lemurian1: takes 6.8 damage from Trunks", output);
            Assert.Contains("Lemurian1: ignited", output);
            // During the charge, armor shows the +300 from the charge bonus. 22.8 is the Super
            // Saiyan 3 base damage.
            Assert.Matches(@"state HeatDomeAttackSkill, ki [\d.]+/1000, damage 22.8, crit 1, armor 300,", output);
            // Q is released at 4.6 s, and the beam fires straight up at that moment.
            Assert.InRange(TimeOf(output, "beam towards (0.00, 1.00, 0.00), 3s, 4.25m wide, 4400% a second"), 4.5f, 4.7f);
            // 1003.2 is 44 times 22.8, one second of the 4400% rate. It lands three times over the
            // 3 s beam.
            Assert.Equal(3, Count(output, "Lemurian1: takes 1003.2 damage"));
            Assert.Contains("Trunks: sound trx_heatdomeattack_fire_voices", output);
        }

        [Fact]
        public void InexperiencedPowerUpBoostsDamageAndRegen()
        {
            string output = Play("ki 500\ntransform Ultra Super Saiyan\nwait 2.5\npress Q\nwait 1.5\nprint\nwait 11\nprint");

            // The bonus starts between 3.2 s and 3.4 s and lasts 11.5 s. It has ended by the print
            // at 15 s.
            Assert.InRange(TimeOf(output, "bonus PowerUpBonus: damage x1.3, regen x1.15 for 11.5s"), 3.2f, 3.4f);
            Assert.Contains("Trunks: sound transformation", output);
            Assert.Contains("damage 22.8, crit 1, armor 0, regen 1.15", output);
            Assert.Contains("bonus PowerUpBonus ended", output);
        }

        [Fact]
        public void MasenkoFiresABeamAlongTheAim()
        {
            string output = Play("ki 500\nspawn enemy 0 0 20\ntransform Super Saiyan 2\nwait 2.5\npress Q\nwait 1.5\nprint");

            // The beam fires about 0.6 s after the skill state starts.
            Assert.InRange(TimeOf(output, "beam towards (0.00, 0.00, 1.00), 1s, 1m wide, 1850% a second") - TimeOf(output, "state MasenkoSkill"), 0.55f, 0.65f);
            // 377.4 is 18.5 times 20.4, the Super Saiyan 2 base (12 × 1.7). The 1 s beam hits
            // once.
            Assert.Equal(1, Count(output, "Lemurian1: takes 377.4 damage from Trunks"));
            Assert.Contains("Trunks: sound beam_fire_5", output);
        }

        [Fact]
        public void SwordOfHopeNeedsTheLightChargeAndBoostsTheSword()
        {
            // The first Q press comes before the charge is full. After debug mode and J, the
            // second press starts the skill. The later sword strike checks the hope sword's reach.
            string output = Play(@"
                ki 1000
                spawn enemy 0 0 6
                loadout primary 1
                press skill1
                wait 0.6
                transform Super Saiyan Blue
                wait 2.5
                press Q
                debug on
                press J
                press Q
                wait 2
                get SwordHandler GetSwordMode
                print
                get LightSwordHandler GetLightCharge
                wait 1.2
                get LightSwordHandler GetLightCharge
                press Q
                hold skill1
                wait 0.4");

            // Only one skill state line appears, so the press without a full charge did not start
            // the skill.
            Assert.Equal(1, Count(output, "] Trunks: state SwordOfHopeSkill"));
            Assert.Contains("effect SwordOfHope_Charge_FX", output);
            // The Light Sword bonus starts about 1.8 s after the skill begins.
            Assert.InRange(TimeOf(output, "bonus LightSwordBonus: damage x1.8, crit +60") - TimeOf(output, "] Trunks: state SwordOfHopeSkill"), 1.8f, 1.85f);
            Assert.Contains("SwordHandler.GetSwordMode = HOPE", output);
            // The skill leaves 700 of 1000 ki. Crit shows 1 plus the bonus's 60.
            Assert.Contains("ki 700/1000, damage 34.8, crit 61", output);
            Assert.Contains("GetLightCharge = 100\n", output);
            // Sword Strike Alternate reaches the enemy 6 m ahead only with the hope sword's doubled width.
            Assert.Equal(1, Count(output, "Lemurian1: takes"));
        }

        [Fact]
        public void DuoGalickGunPutsTrunksOnTheMirroredSideOfTheAlly()
        {
            // The ally stands 5 m along x from Trunks at the origin. Trunks ends 3 m along x.
            string output = Play("spawn ally 5 0 0\nduo\nwait 2.5\nprint");

            Assert.Contains("Trunks: sound trx_request_voices", output);
            Assert.Contains("Trunks: state DuoGalickGunSkill_Trunks", output);
            Assert.Contains("Trunks: sound trx_duoskill_galickgun_voice", output);
            Assert.Contains("Trunks: sound trx_duoskill_galickgun_fire_voice", output);
            Assert.Contains("position (3.00, 0.00, 0.00)", output);
        }
    }
}
