/*
 * Checks CombatAction's damage and healing rules on Combatants built by hand. The view model that
 * owns each one decides whether it is handled as a monster or a player. Each test opens a TestApp
 * so that Mvx.Resolve can supply those view models.
 */
using DND5E.Core.Models;
using DND5E.Core.ViewModels.Monsters;
using DND5E.Core.ViewModels.Players;
using MvvmCross.Platform;
using Xunit;

namespace DND5E.Tests
{
    /// <summary>
    /// The damage and healing rules of CombatAction that every battle screen goes through.
    /// </summary>
    public class CombatRulesTests
    {
        /// <summary>
        /// Owning the combatant by MonstersViewModel is what makes it a monster: it is marked dead
        /// at 0 HP instead of falling unconscious.
        /// </summary>
        private static Combatant monster(int hp)
        {
            return new Combatant(Mvx.Resolve<MonstersViewModel>()) { Name = "Wolf", MaxHitPoints = 20, CurrentHp = hp };
        }

        /// <summary>
        /// 8 fire against an immunity leaves 20. Resisted 7 is halved and rounded down to 3,
        /// leaving 17. Vulnerable 4 doubles to 8, leaving 12. 5 temporary HP take 5 of the 8,
        /// leaving 17. 9 temporary HP absorb all 8 and keep 1.
        /// </summary>
        [Theory]
        [InlineData("immune", 0, 8, 20, 0)]
        [InlineData("resistant", 0, 7, 17, 0)]
        [InlineData("vulnerable", 0, 4, 12, 0)]
        [InlineData("", 5, 8, 17, 0)]
        [InlineData("", 9, 8, 20, 1)]
        public void DamageGoesThroughImmunityResistanceVulnerabilityAndTemporaryHitPoints(string defence, int tempHp, int damage, int hpLeft, int tempLeft)
        {
            using (new TestApp())
            {
                var target = monster(20);
                target.CurrentTempHp = tempHp;
                // The immunity is entered as "Fire" while the damage is typed "fire", so this case
                // also shows that the type match ignores case.
                if (defence == "immune") target.DamageImmunities.Add("Fire");
                if (defence == "resistant") target.SetDamageResistancesFromStrings("fire");
                if (defence == "vulnerable") target.DamageVulnerabilities.Add("fire");

                new CombatAction().DealDamage(target, damage, null, null, "fire", false, false);

                Assert.Equal(new[] { hpLeft, tempLeft }, new[] { target.CurrentHp, target.CurrentTempHp });
            }
        }

        [Fact]
        public void AMonsterDiesAtZeroAndAPlayerFallsUnconsciousAndProne()
        {
            using (new TestApp())
            {
                var wolf = monster(5);
                var ana = new Combatant(Mvx.Resolve<PlayersViewModel>()) { Name = "Ana", MaxHitPoints = 20, CurrentHp = 5 };

                // 9 damage on 5 HP stops at 0 rather than going negative.
                new CombatAction().DealDamage(wolf, 9, null, null, "slashing", false, false);
                new CombatAction().DealDamage(ana, 9, null, null, "slashing", false, false);

                Assert.Equal(0, wolf.CurrentHp);
                Assert.True(wolf.HasCondition("dead"));
                Assert.Equal(0, ana.CurrentHp);
                Assert.True(ana.HasCondition("Unconscious") && ana.HasCondition("Prone") && !ana.HasCondition("Dead"));
            }
        }

        [Fact]
        public void HealingStartsFromZeroWhenDownIsCappedAndWakesThePlayer()
        {
            using (new TestApp())
            {
                var ana = new Combatant(Mvx.Resolve<PlayersViewModel>()) { Name = "Ana", MaxHitPoints = 20, CurrentHp = 5 };
                new CombatAction().DealDamage(ana, 9, null, null, "slashing", false, false);

                // Healing a downed player counts from 0, so 6 healing gives 6 HP and removes
                // Unconscious.
                new CombatAction().HealDamage(ana, 6, null, null);
                Assert.Equal(6, ana.CurrentHp);
                Assert.False(ana.HasCondition("Unconscious"));
                // 30 healing is capped at the 20 maximum.
                new CombatAction().HealDamage(ana, 30, null, null);
                Assert.Equal(20, ana.CurrentHp);
            }
        }
    }
}
