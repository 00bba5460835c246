/*
 * Drives Trunks' four slot skills through scripted play sessions and checks the logged output.
 * Each test passes a newline-separated script to GameSession.Play, which spawns enemies or allies
 * at x y z positions, presses, holds or releases keys, advances time and prints Trunks' state. The
 * assertions then search the returned text, using Count for how often a line appears and TimeOf
 * for when it appears, compared against the script's elapsed seconds.
 */
using System.Linq;
using Xunit;
using static Trunks.Tests.GameSession;

namespace Trunks.Tests
{
    // The skills of Trunks' four slots.
    public class SkillTests
    {
        [Fact]
        public void SwordStrikeSwingsTheComboWhileHeldAndHitsTheEnemyInFront()
        {
            // Holding skill1 for 1.2 s keeps the combo going. The later wait lets the last swing
            // finish before the charge is read and the state is printed.
            string output = Play("spawn enemy 0 0 2\nhold skill1\nwait 1.2\nrelease skill1\nwait 0.6\nget LightSwordHandler GetLightCharge\nprint");

            // 38.4 is 3.2 times the base damage of 12 that SwordTests prints outside any form.
            Assert.Equal(3, Count(output, "Lemurian1: takes 38.4 damage from Trunks"));
            Assert.Equal(3, Count(output, "Trunks: sound trx_sword_hits"));
            Assert.Contains("Trunks: sound primary_swing_1\n", output);
            Assert.Contains("Trunks: sound trx_primary_swing_1\n", output);
            Assert.Contains("Trunks: sound trx_primary_swing_2\n", output);
            // Three hits at the 2 charge per hit that SwordTests checks give 6.
            Assert.Contains("GetLightCharge = 6\n", output);
            // The enemy stands at z = 2, and the strike carries Trunks 0.6 towards it.
            Assert.Contains("position (0.00, 0.00, 0.60)", output);
        }

        [Fact]
        public void SwordStrikeAlternateDoesNotMoveTowardsTheEnemy()
        {
            string output = Play("spawn enemy 0 0 3\nloadout primary 1\npress skill1\nwait 0.6\nprint");

            Assert.Contains("state TrunksMeleeStrikeSkillAlt", output);
            // The enemy is 3 m ahead and Trunks stays at the origin, so the alternate strike has
            // no lunge.
            Assert.Contains("position (0.00, 0.00, 0.00)", output);
        }

        [Fact]
        public void ShiningSwordDashesSlashesDrainsKiAndEndsWithABlast()
        {
            // The enemy is 8 m ahead, so the dash must close the gap before any slash lands.
            string output = Play("spawn enemy 0 0 8\nhold skill2\nwait 1.5\nrelease skill2\nwait 1.2\nprint");

            Assert.Contains("Trunks: buff Immune 0.25s", output);
            Assert.Contains("Trunks: bonus ShiningSwordAttackBonus: armor +40", output);
            // Each slash is 2.4 times the base 12. The blast at 79.2 is 6.6 times it.
            Assert.Equal(6, Count(output, "Lemurian1: takes 28.8 damage"));
            Assert.Contains("Lemurian1: takes 79.2 damage from Trunks", output);
            Assert.Contains("effect ShiningSwordAttack_Explode_FX\n", output);
            Assert.Contains("shake 1.25 at 180 Hz for 0.4s within 100m", output);
            Assert.Contains("Trunks: sound trx_shiningswordslash_fireblast", output);
            Assert.Contains("Trunks: bonus ShiningSwordAttackBonus ended", output);
            // Starting from 100 ki, the dash's listed cost of 30 leaves 70, as the released-early
            // test shows. Holding the skill through the slashes takes 7.5 more.
            Assert.Contains("ki 62.5/100", output);
        }

        [Fact]
        public void ShiningSwordReleasedDuringTheDashEndsWithNoBlast()
        {
            string output = Play("spawn enemy 0 0 8\nhold skill2\nwait 0.1\nrelease skill2\nwait 0.5\nprint");

            // A release after 0.1 s ends the skill while it is still dashing, before any hit.
            Assert.DoesNotContain("takes", output);
            Assert.DoesNotContain("fireblast", output);
            Assert.Contains("state CharacterModMainState, ki 70/100", output);
        }

        [Fact]
        public void BurningAttackFiresAProjectileThatExplodesOnTheFirstEnemy()
        {
            // The first enemy is 20 m ahead, the second 3 m to its side and 4 m further, and the
            // third 40 m out. This checks that the explosion covers the second enemy but not the
            // third.
            string output = Play("spawn enemy 0 0 20\nspawn enemy 3 0 24\nspawn enemy 0 0 40\nloadout secondary 1\npress skill2\nwait 2.5");

            // 204 is 17 times the base 12, which matches the 1700% in the skill description.
            Assert.InRange(TimeOf(output, "projectile BurningAttackProjectile fired, 204 damage"), 1.5f, 1.6f);
            Assert.Equal(9, Count(output, "projectile BurningAttackProjectileInvisibleBurn fired, 0 damage"));
            // The trailing "\n[" makes the explode message a whole log line with another logged
            // line after it.
            Assert.Contains("BurningAttackProjectile(Clone): explodes\n[", output);
            Assert.Contains("Lemurian1: takes 204.0 damage from Trunks", output);
            Assert.Contains("Lemurian2: takes 204.0 damage from Trunks", output);
            Assert.DoesNotContain("Lemurian3: takes", output);
            Assert.Contains("Lemurian1: frozen 2s", output);
            Assert.Contains("BurningAttackProjectile(Clone): sound explosion_0", output);
            Assert.Contains("effect BurningAttackExplosionFX", output);
            Assert.Contains("shake 2 at 180 Hz for 1.1s within 150m", output);
        }

        [Fact]
        public void SwiftMassacreHidesStrikesEachTargetAndComesBack()
        {
            // The full 100 ki pays for it and leaves none: the skill still runs.
            string output = Play("spawn enemy 0 0 6\nspawn enemy 2 0 8\npress skill4\nwait 3\nprint");

            // Trunks vanishes between 0.3 s and 0.4 s into the skill, after its startup.
            Assert.InRange(TimeOf(output, "Trunks: body hidden"), 0.3f, 0.4f);
            Assert.Contains("Trunks: buff HiddenInvincibility 2.6s", output);
            Assert.Contains("Lemurian2: stunned", output);
            // 6 strikes (12 over 2 targets) on the first target, then the 5 left on the second: 1400% + 120% for each
            // one after the first.
            Assert.Contains("Lemurian1: takes 240.0 damage from Trunks", output);
            // 225.6 is 18.8 times 12, the five-strike total from the rule stated above.
            Assert.Contains("Lemurian2: takes 225.6 damage from Trunks", output);
            Assert.Contains("Trunks: body shown", output);
            Assert.Contains("ki 0/100", output);
            // Trunks is back at the origin after the strikes.
            Assert.Contains("position (0.00, 0.00, 0.00)", output);
        }

        [Fact]
        public void SwiftMassacreGoesOnToTheNextTargetWhenOneDiesUnderItsStrikes()
        {
            // The Heat Dome beam, still firing, kills Lemurian1 while the strikes are on it.
            string output = Play("ki 1000\nspawn enemy 0 0 2 1000\nspawn enemy 0 0 10\ntransform Super Saiyan 3\nwait 2.5\nhold Q\nwait 1.7\nrelease Q\nwait 0.1\npress skill4\nwait 3");

            // Lemurian1 is spawned with 1000 health, so only the still-running Heat Dome beam can
            // finish it during the strikes.
            Assert.True(TimeOf(output, "Lemurian1: dies") < TimeOf(output, "Trunks: body shown"));
            // 6 strikes on Lemurian2 after Lemurian1 is gone: 2000%.
            Assert.Contains("Lemurian2: takes 456.0 damage from Trunks", output);
        }

        [Fact]
        public void SwiftMassacreInTheBazaarLeavesTrunksAtHisLastTarget()
        {
            string output = Play("ki 1000\nstage bazaar\nspawn enemy 0 0 6\npress skill4\nwait 3\nprint");

            // On this stage, Trunks ends at the target's spot, 1 m up, instead of returning to the
            // origin.
            Assert.Contains("position (0.00, 1.00, 6.00)", output);
        }

        [Fact]
        public void SwiftMassacreHeldOnExtendsWhileDrainingKi()
        {
            string output = Play("ki 1000\nspawn enemy 0 0 6\nhold skill4\nwait 3.5\nrelease skill4\nwait 1\nprint");

            // Holding skill4 for 3.5 s pushes the reappearance to about 3.5 s, past where the 2.6
            // s invincibility alone would end it.
            Assert.InRange(TimeOf(output, "Trunks: body shown"), 3.4f, 3.6f);
            Assert.Contains("Trunks: buff HiddenInvincibility 1s", output);
            Assert.Matches(@"ki 80\d(\.\d)?/1000", output);
        }

        [Fact]
        public void SwiftMassacreWithNoEnemyEndsAtStartup()
        {
            string output = Play("ki 1000\npress skill4\nwait 1");

            // With nothing to target, the skill sheathes between 0.3 s and 0.35 s, and Trunks
            // never hides.
            Assert.InRange(TimeOf(output, "Trunks: anim Sheathe"), 0.3f, 0.35f);
            Assert.DoesNotContain("body hidden", output);
            Assert.DoesNotContain("HiddenInvincibility", output);
        }

        [Fact]
        public void KichargeRaisesKiWhileHeld()
        {
            // Burning Attack is fired first to spend ki, so Kicharge has room to raise it.
            string output = Play("loadout secondary 1\npress skill2\nwait 2.5\nhold skill3\nwait 1\nrelease skill3\nwait 0.1\nprint");

            Assert.Contains("Trunks: sound trx_charge_voice", output);
            Assert.Matches(@"ki (69\.\d|70)/100", output);
        }

        [Fact]
        public void SkillsDoNotDamageTheirOwnTeamWhileFriendlyFireIsOff()
        {
            // The ally stands at z = 2, between Trunks and the enemy at z = 3, so the swing
            // reaches both.
            string output = Play("spawn ally 0 0 2\nspawn enemy 0 0 3\nhold skill1\nwait 0.6");

            Assert.Contains("Lemurian1: takes", output);
            Assert.DoesNotContain("Ally1: takes", output);
        }
    }
}
