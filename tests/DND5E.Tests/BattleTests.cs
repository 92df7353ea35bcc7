/*
 * Drives the battle screens end to end through a TestApp harness and checks what players and
 * monsters see and keep. The helper start builds an adventure with one player and the given
 * monsters, lets the test change options or actions, saves and starts an encounter, then returns
 * the battle screen with Ayla first. The other helpers add actions, open an action's resolution
 * screen with targets, open a combat option screen, drag conditions and read the battle log. Each
 * test owns its TestApp in a using block. The AdventureController singleton and the static Device
 * display metrics are shared state, so the density test restores the density afterwards.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Android.App;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using DND5E.Core.ViewModels.Actions;
using DND5E.Core.ViewModels.Adventures;
using DND5E.Core.ViewModels.Combat;
using DND5E.Core.ViewModels.Encounters;
using DND5E.Core.ViewModels.Monsters;
using DND5E.Core.ViewModels.Options;
using DND5E.Core.ViewModels.Players;
using Xunit;

namespace DND5E.Tests
{
    /// <summary>
    /// Each fact starts from a fresh adventure named Keep, so tests do not depend on each other's
    /// data.
    /// </summary>
    public class BattleTests
    {
        /// <summary>
        /// Adventure "Keep" with the player Ayla (20 hp, AC 15) and the named monsters from the
        /// database; prepare runs next; then an encounter with one monster per mention is started,
        /// Ayla rolls, then types 30 so she goes first.
        /// </summary>
        private static BattleViewModel start(TestApp app, Action<TestApp> prepare, params string[] monsters)
        {
            // The steps run in a fixed order: player, monster list, prepare callback, encounter,
            // initiative, combat.
            app.CreateAdventure("Keep");
            app.Tap(app.Tab<PlayersViewModel>("Players").AddPlayerCommand);
            var player = app.Screen<PlayerMaintenanceViewModel>();
            (player.Name, player.MaxHitPoints, player.ArmorClass) = ("Ayla", 20, 15);
            app.Tap(player.SaveCommand);
            // Distinct adds each kind of monster to the adventure once, while the loop below adds
            // one encounter entry per mention, so "Orc", "Orc" yields two orcs in the fight.
            app.AddMonsters(monsters.Distinct().ToArray());
            // Runs after the player and monsters exist but before the encounter is built, so
            // option changes and added actions take effect when combat starts.
            prepare?.Invoke(app);
            var encounters = app.Tab<EncountersViewModel>("Encounters");
            app.Tap(encounters.AddEncounterCommand);
            var encounter = app.Screen<EncounterMaintenanceViewModel>();
            encounter.Name = "Ambush";
            app.Tap(encounter.ShowMonstersCommand);
            foreach (var name in monsters)
                app.Tap(app.Screen<EncounterMonstersViewModel>().FilteredMonsters.Single(m => m.Name == name).AddToEncounterCommand);
            // Leaves the monster picker before the encounter is saved.
            app.Back();
            app.Tap(encounter.SaveCommand);
            // The encounter just saved is the only one, so it is at index zero.
            app.Tap(encounters.Encounters[0].StartEncounterCommand);
            var initiative = app.Screen<SetPlayerInitiativeViewModel>();
            app.Tap(initiative.RollAll);
            // A d20 roll must land in 1 to 20; 30 is then typed over it so Ayla sorts first, which
            // several tests rely on when they read Combatants[0] as Ayla.
            Assert.InRange(initiative.Combatants[0].Initiative, 1, 20);
            initiative.Combatants[0].Initiative = 30;
            app.Tap(initiative.StartCombatCommand);
            return app.Screen<BattleViewModel>();
        }

        /// <summary>
        /// Shortcut to the options tab used inside prepare callbacks.
        /// </summary>
        private static OptionsViewModel options(TestApp app) => app.Tab<OptionsViewModel>("Options");

        /// <summary>Adds a spell (by name) or a custom action to the combatant from its actions list.</summary>
        private static void give(TestApp app, Combatant combatant, string spell, Action<ActionMaintenanceViewModel> custom = null)
        {
            // Works for players and for monster templates alike, since both expose
            // ShowActionsCommand.
            app.Tap(combatant.ShowActionsCommand);
            app.Tap(app.Screen<ActionsListViewModel>().AddCommand);
            var kind = app.Screen<ActionsTypeSelectionViewModel>();
            // A null custom callback selects the spell path; otherwise the custom action editor is
            // used.
            app.Tap(custom == null ? kind.FromSpellCommand : kind.FromCustomCommand);
            if (custom == null)
            {
                // SearchText is set before FilteredSpells is read; Single then needs the search to
                // match exactly one spell.
                app.Screen<ActionFromSpellViewModel>().SearchText = spell;
                app.Tap(app.Screen<ActionFromSpellViewModel>().FilteredSpells.Single().AddActionCommand);
                // The spell path needs this extra Back to leave the spell search; the custom path
                // relies on SaveCommand leaving the editor.
                app.Back();
            }
            else
            {
                // The callback fills in title, to-hit, damage, types or script before saving.
                custom(app.Screen<ActionMaintenanceViewModel>());
                app.Tap(app.Screen<ActionMaintenanceViewModel>().SaveCommand);
            }
            // Leaves the actions list so the caller is back where it started.
            app.Back();
        }

        /// <summary>
        /// Reads the player from the Players tab, so it works during prepare, before any battle
        /// exists.
        /// </summary>
        private static Combatant ayla(TestApp app) => app.Tab<PlayersViewModel>("Players").Players[0];

        /// <summary>Types a total into the roll field.</summary>
        private static void type(TestApp app, int total) => app.Do("set ActionPanel.RollValue " + total);

        /// <summary>
        /// Taps the action whose Title matches, then marks each target in the given order on the
        /// screen that opens.
        /// </summary>
        private static T open<T>(TestApp app, Combatant actor, string action, params Combatant[] targets) where T : class
        {
            app.Tap(actor.Actions.Single(a => a.Title == action).RollActionCommand);
            var screen = app.Screen<T>();
            foreach (var target in targets)
                ((dynamic)screen).SelectForDamage.Execute(target);
            return screen;
        }

        /// <summary>
        /// Opens the battle's combat options list, taps the command chosen by pick and returns the
        /// screen that follows as T.
        /// </summary>
        private static T option<T>(TestApp app, BattleViewModel battle, Func<CombatOptionsListViewModel, ICommand> pick) where T : class
        {
            app.Tap(battle.ShowCombatOptions);
            app.Tap(pick(app.Screen<CombatOptionsListViewModel>()));
            return app.Screen<T>();
        }

        /// <summary>Long-presses the condition in the grid and drops it on the target's row.</summary>
        private static void drop(TestApp app, CombatConditionsViewModel screen, string condition, Combatant target) =>
            app.Do($"drag Conditions[{screen.Conditions.IndexOf(screen.Conditions.Single(c => c.Name == condition))}] Combatants[{screen.Combatants.IndexOf(target)}]");

        /// <summary>
        /// First returns the earliest match in turn order, so with two monsters of one name it is
        /// the one that acts first.
        /// </summary>
        private static Combatant one(BattleViewModel battle, string name) => battle.Combatants.First(c => c.Name == name);

        /// <summary>
        /// Counts log entries that contain the text anywhere, which checks how often something
        /// happened.
        /// </summary>
        private static int logged(BattleViewModel battle, string text) => battle.Logs.Count(l => l.Contains(text));

        /// <summary>
        /// Logs[0] is the newest entry; the text after the first ": " drops the number prefix, so
        /// "2: Start of Aylas Turn." becomes "Start of Aylas Turn.".
        /// </summary>
        private static string last(BattleViewModel battle) => battle.Logs[0].Substring(battle.Logs[0].IndexOf(": ") + 2);

        [Fact]
        public void StartingCombatClonesMonstersWithAverageHpAndOrdersTheTurns()
        {
            using (var app = new TestApp())
            {
                // Average hit points are switched on so monster hit points are fixed numbers
                // rather than rolls.
                var battle = start(app, a => options(a).UseAverageHitPointsForMonsters = true, "Orc", "Orc", "Dire Wolf");
                var orcs = battle.Combatants.Where(c => c.Name == "Orc").ToList();
                // Four is Ayla plus the three monster entries.
                Assert.Equal(4, battle.Combatants.Count);
                // Two distinct ids show each Orc is its own copy, not one object listed twice.
                Assert.Equal(2, orcs.Select(o => o.Id).Distinct().Count());
                // The battle holds clones, so none of the adventure's stored monsters appear among
                // the orcs.
                Assert.DoesNotContain(AdventureController.GetInstance().CurrentAdventure.Monsters, orcs.Contains);
                // 15 is the average shown for an Orc; 38 below is the Dire Wolf's maximum.
                Assert.All(orcs, o => Assert.Equal(15, o.CurrentHp));
                Assert.Equal(38, one(battle, "Dire Wolf").MaxHitPoints);
                // The list must already be sorted by initiative, highest first.
                Assert.Equal(battle.Combatants.OrderByDescending(c => c.Initiative), battle.Combatants);
                Assert.True(battle.CurrentCombatant.IsTurnToGo && battle.CurrentCombatant.Name == "Ayla");
                // Entries are numbered in the order they happen but listed newest first.
                Assert.Equal(new[] { "2: Start of Aylas Turn.", "1: Combat Started" }, battle.Logs);
            }
        }

        /// <summary>On a screen of density 2 the turn order keeps its 200 dp (400 px); each card takes half of the rest.</summary>
        [Fact]
        public void OnADenserScreenEachCardTakesHalfOfWhatTheTurnOrderLeaves()
        {
            // Density is static device state, so it is set for this test only and reset in finally
            // even if an assertion throws.
            Device.DisplayMetrics.Density = 2f;
            try
            {
                using (var app = new TestApp())
                {
                    start(app, null, "Orc");
                    // With a 1280-pixel width and the 400-pixel turn order, each card gets (1280 -
                    // 400) / 2 = 440 pixels.
                    Assert.Equal((1280 - 400) / 2, Device.ForegroundScreen.FindViewById(DND5E.Droid.Resource.Id.currentCombatant).LayoutParameters.Width);
                }
            }
            finally
            {
                Device.DisplayMetrics.Density = 1f;
            }
        }

        /// <summary>
        /// Letters label A, B, C across all monsters; numbers count across all; groups restart the
        /// count for each kind of monster.
        /// </summary>
        [Theory]
        [InlineData("letters", "Dire Wolf (A),Orc (B),Orc (C)")]
        [InlineData("numbers", "Dire Wolf (1),Orc (2),Orc (3)")]
        [InlineData("groups", "Dire Wolf (1),Orc (1),Orc (2)")]
        public void MonstersAreLabelledAsTheOptionsSayAndAGroupSharesItsInitiative(string labels, string expected)
        {
            using (var app = new TestApp())
            {
                var battle = start(app, a =>
                {
                    // The groups case sets both LabelByNumber and LabelByNumberByGroup.
                    options(a).LabelByAlpha = labels == "letters";
                    options(a).LabelByNumber = labels != "letters";
                    options(a).LabelByNumberByGroup = labels == "groups";
                }, "Orc", "Dire Wolf", "Orc");
                // Skip(1) drops Ayla, who sorts first.
                var monsters = battle.Combatants.Skip(1).ToList();
                // Names are sorted before joining so the check does not depend on turn order.
                Assert.Equal(expected, string.Join(",", monsters.Select(m => m.NameWithCombatLabel).OrderBy(n => n)));
                // Both orcs must share one initiative value.
                Assert.Single(monsters.Where(m => m.Name == "Orc").Select(m => m.Initiative).Distinct());
                // Without the average option the hit points are rolled, and each Orc must land in
                // 8 to 22.
                Assert.All(monsters.Where(m => m.Name == "Orc"), o => Assert.InRange(o.CurrentHp, 8, 22));
            }
        }

        [Fact]
        public void NextAndBackWalkTurnsAndRoundsRechargingAndRegeneratingAndACombatantIsMoved()
        {
            using (var app = new TestApp())
            {
                var battle = start(app, null, "Orc", "Winter Wolf");
                var orc = one(battle, "Orc");
                // Marking Cold Breath as spent makes the wolf try to recharge it on its turn.
                one(battle, "Winter Wolf").Actions.Single(a => a.Title == "Cold Breath").Charged = false;
                // What a Regeneration trait gives a monster when the battle starts.
                orc.Conditions.Add(new Condition("Regeneration", "") { Value = 10, Special = "acid,fire" });
                // At 1 hit point, regeneration of 10 gives 11, capped by the maximum.
                orc.CurrentHp = 1;
                app.Tap(battle.Next);
                // Two Next taps move past both monster turns after Ayla, so the orc's regeneration
                // and the wolf's recharge have both run.
                app.Tap(battle.Next);
                Assert.Equal(Math.Min(11, orc.MaxHitPoints), orc.CurrentHp);
                // Exactly one of the two outcomes is logged, whichever the recharge roll gives.
                Assert.Equal(1, logged(battle, "Winter Wolf recharged Cold Breath") + logged(battle, "Winter Wolf failed to recharge Cold Breath"));
                // A third Next wraps to round 2 and back to Ayla.
                app.Tap(battle.Next);
                Assert.Equal((2, "Ayla"), (battle.Round, battle.CurrentCombatant.Name));
                // Back steps into round 1 again, to the last combatant in the order.
                app.Tap(battle.Back);
                Assert.Equal((1, battle.Combatants[2]), (battle.Round, battle.CurrentCombatant));
                // Only one combatant may be marked as taking its turn after the step back.
                Assert.Single(battle.Combatants, c => c.IsTurnToGo);
                var moved = battle.Combatants[2];
                // Dragging row 2 to row 0 reorders the turn list and logs the move.
                app.Do("drag list[2] list[0]");
                Assert.Same(moved, battle.Combatants[0]);
                Assert.Equal($"{moved.Name} moved before Ayla.", last(battle));
            }
        }

        [Fact]
        public void AnAttackHitsAtTheArmorClassAndMissesBelowIt()
        {
            using (var app = new TestApp())
            {
                var battle = start(app, null, "Orc");
                var ayla = battle.Combatants[0];
                // Clicking the second row selects the orc as the acting combatant.
                app.Do("click list[1]");
                var attack = open<ActionResolutionViewModel>(app, battle.SelectedCombatant, "Greataxe", ayla);
                Assert.Same(battle.SelectedCombatant, battle.Battle.AttackingCombatant);
                // Ayla's armor class is 15: a total of 14 misses, and 15 hits.
                type(app, 14);
                Assert.Equal("Miss", ayla.HitStatus);
                type(app, 15);
                Assert.Equal("Hit", ayla.HitStatus);
                // The single damage row's total is what Apply takes off Ayla's 20 hit points.
                var damage = attack.DamageRolls.Single().RollTotalValue;
                app.Tap(attack.Apply);
                Assert.Equal(20 - damage, ayla.CurrentHp);
                Assert.Equal($"Ayla takes {damage} slashing damage from Orc's Greataxe. ", last(battle));
                attack = open<ActionResolutionViewModel>(app, one(battle, "Orc"), "Greataxe", ayla);
                // A total of 14 misses, so Apply deals no damage and only logs the miss.
                type(app, 14);
                app.Tap(attack.Apply);
                Assert.Equal(20 - damage, ayla.CurrentHp);
                Assert.Equal("Orc misses Ayla with Greataxe.", last(battle));
            }
        }

        /// <summary>
        /// The Greataxe is +5: a typed 25 is a natural 20 (typed again, still one set of critical
        /// dice). After a natural 5, disadvantage never crits and advantage crits on a new 20.
        /// </summary>
        [Fact]
        public void ACriticalComesOnlyFromTheNaturalThreshold()
        {
            using (var app = new TestApp())
            {
                var battle = start(app, null, "Orc");
                var attack = open<ActionResolutionViewModel>(app, one(battle, "Orc"), "Greataxe");
                // With +5 to hit, 25 is a natural 20 and gives one critical row; typing 25 twice
                // still gives one row, and 24 or 20 give none.
                foreach (var (total, criticalRows) in new[] { (25, 1), (25, 1), (24, 0), (20, 0) })
                {
                    type(app, total);
                    Assert.Equal(criticalRows, attack.DamageRolls.Count(d => d.IsCritical));
                }
                // 10 is a natural 5, the base for the advantage and disadvantage rolls below.
                type(app, 10);
                // Sixty random rolls give the critical check below many chances to meet a natural
                // 20.
                for (var i = 0; i < 60; i++)
                {
                    attack.RollDisadvantage.Execute();
                    // Disadvantage keeps the lower of 10 and the extra roll, so the result can
                    // never be a natural 20.
                    Assert.Equal(Math.Min(10, int.Parse(attack.ActionPanel.ExtraRollTotal)), attack.ActionPanel.ToHitValue);
                    Assert.Equal(0, attack.DamageRolls.Count(d => d.IsCritical));
                    attack.RollAdvantage.Execute();
                    var second = int.Parse(attack.ActionPanel.ExtraRollTotal);
                    Assert.Equal(Math.Max(10, second), attack.ActionPanel.ToHitValue);
                    // Advantage keeps the higher value and is critical only when the extra roll
                    // totals 25.
                    Assert.Equal(second == 25 ? 1 : 0, attack.DamageRolls.Count(d => d.IsCritical));
                }
            }
        }

        [Fact]
        public void ACriticalRowTakesTheDamageTypeOfItsRow()
        {
            using (var app = new TestApp())
            {
                // Flame Blade has two damage rows, slashing then fire.
                var battle = start(app, a => give(a, ayla(a), null, m => (m.Title, m.ToHit, m.Damage, m.DamageType) = ("Flame Blade", 5, "1d6+2,1d4", "slashing,fire")), "Orc");
                var attack = open<ActionResolutionViewModel>(app, battle.Combatants[0], "Flame Blade");
                type(app, 25);
                // Each critical row keeps its own row's type, in row order.
                Assert.Equal(new[] { "slashing", "fire" }, attack.DamageRolls.Where(d => d.IsCritical).Select(d => d.SelectedDamageType));
            }
        }

        /// <summary>Cold Breath: DC 12, half on a success. Bite: DC 13 or prone; each target bitten at once takes it.</summary>
        [Fact]
        public void ASaveHalvesOnSuccessAndAFailedSaveAppliesTheScriptsConditionOnce()
        {
            using (var app = new TestApp())
            {
                var battle = start(app, a => options(a).UseAverageHitPointsForMonsters = true, "Orc", "Winter Wolf", "Dire Wolf", "Dire Wolf");
                var (ayla, orc, wolf) = (battle.Combatants[0], one(battle, "Orc"), one(battle, "Dire Wolf"));
                (ayla.LastSaveRoll, orc.LastSaveRoll) = (11, 12);
                var save = open<ActionResolutionSaveViewModel>(app, one(battle, "Winter Wolf"), "Cold Breath", ayla, orc);
                var rolled = save.DamageRolls.Single().RollTotalValue;
                app.Tap(save.Apply);
                // Hit points stop at zero; Ayla starts at 20 and the orc at its average of 15.
                Assert.Equal((Math.Max(0, 20 - rolled), Math.Max(0, 15 - rolled / 2)), (ayla.CurrentHp, orc.CurrentHp));
                // Cold Breath is spent after use, so tapping it again only shows a toast.
                app.Tap(one(battle, "Winter Wolf").Actions.Single(a => a.Title == "Cold Breath").RollActionCommand);
                Assert.Equal("Action is charging...", app.LastToast);
                // The first Dire Wolf bites itself with save rolls of 12, then 13, against DC 13.
                foreach (var saveRoll in new[] { 12, 13 })
                {
                    wolf.LastSaveRoll = saveRoll;
                    var bite = open<ActionResolutionViewModel>(app, wolf, "Bite", wolf);
                    type(app, 30);
                    app.Tap(bite.Apply);
                    // After Apply the target stays selected while the save screen is shown;
                    // applying that screen clears it.
                    Assert.True(wolf.IsSelectedForDamage);
                    app.Tap(app.Screen<ActionResolutionSaveViewModel>().Apply);
                    Assert.False(wolf.IsSelectedForDamage);
                    Assert.True(wolf.HasCondition("Prone"));
                }
                // Prone is logged only once, although the bite was applied twice.
                Assert.Equal(1, logged(battle, "has the following condition: Prone"));

                var pair = new[] { one(battle, "Winter Wolf"), battle.Combatants.Last(c => c.Name == "Dire Wolf") };
                var hp = pair.Select(c => c.CurrentHp).ToArray();
                // One bite aimed at two targets at once.
                var both = open<ActionResolutionViewModel>(app, wolf, "Bite", pair);
                type(app, 20);
                app.Tap(both.Apply);
                Assert.All(pair, c => Assert.True(c.IsSelectedForDamage));
                // Each target loses the same single damage total.
                Assert.Equal(hp.Select(h => h - both.DamageRolls.Single().RollTotalValue), pair.Select(c => c.CurrentHp));
            }
        }

        [Fact]
        public void AnAutoHitDealsEveryRowAndAHealRestoresHitPoints()
        {
            using (var app = new TestApp())
            {
                var battle = start(app, a =>
                {
                    give(a, ayla(a), "Magic Missile");
                    give(a, ayla(a), "Cure Wounds");
                    give(a, ayla(a), null, m => (m.Title, m.DamageType, m.Script) = ("Lay On Hands", "healing", "heal:1d4+10+MOD"));
                }, "Winter Wolf");
                var (ayla1, wolf) = (battle.Combatants[0], one(battle, "Winter Wolf"));
                var before = wolf.CurrentHp;
                // Magic Missile needs no attack roll; all of its rows deal damage.
                var auto = open<ActionResolutionAutoHitViewModel>(app, ayla1, "Magic Missile", wolf);
                var total = auto.DamageRolls.Sum(d => d.RollTotalValue);
                app.Tap(auto.Apply);
                Assert.Equal(before - total, wolf.CurrentHp);
                // Three log lines, one per damage row of the spell.
                Assert.Equal(3, logged(battle, "force damage from Ayla's Magic Missile."));
                ayla1.CurrentHp = 5;
                app.Tap(open<ActionResolutionSimpleViewModel>(app, ayla1, "Cure Wounds", ayla1).Apply);
                // From 5 hit points, healing of 1 to 8 gives 6 to 13.
                Assert.InRange(ayla1.CurrentHp, 6, 13);
                Assert.StartsWith($"Ayla heals {ayla1.CurrentHp - 5} hit points from Cure Wounds", last(battle));
                ayla1.CurrentHp = 5;
                app.Tap(open<ActionResolutionSimpleViewModel>(app, ayla1, "Lay On Hands", ayla1).Apply);
                // From 5, the range 16 to 19 is a heal of 11 to 14, the 1d4+10 part of the script.
                Assert.InRange(ayla1.CurrentHp, 16, 19);
            }
        }

        /// <summary>Damage, healing and temporary hit points; 39 beyond zero (of 20) knocks out, 40 kills.</summary>
        [Fact]
        public void TheCombatOptionsDealDamageHealAndGiveTemporaryHitPoints()
        {
            using (var app = new TestApp())
            {
                var battle = start(app, null, "Orc");
                var ayla = battle.Combatants[0];
                var screen = option<CombatDamageHealingViewModel>(app, battle, o => o.OnDamageAndHealing);
                // Each call selects Ayla again before setting the value and tapping the command.
                void apply(int value, ICommand command)
                {
                    screen.SelectForDamage.Execute(ayla);
                    screen.Value = value;
                    app.Tap(command);
                }
                apply(5, screen.AddTempToSelected);
                // Temporary hit points do not stack: a later 3 leaves the 5 in place.
                apply(3, screen.AddTempToSelected);
                Assert.Equal((5, "Ayla has 5 temp hit points!"), (ayla.CurrentTempHp, last(battle)));
                // 8 damage uses up the 5 temporary points first, and the other 3 leave 17 of 20.
                apply(8, screen.DamageSelected);
                Assert.Equal((0, 17), (ayla.CurrentTempHp, ayla.CurrentHp));
                // Healing 10 from 17 stops at the 20 maximum.
                apply(10, screen.HealSelected);
                Assert.Equal(20, ayla.CurrentHp);
                // From 20 hit points, 39 damage goes 19 past zero, below the maximum, and knocks
                // out; 40 goes 20 past, equal to the maximum, and kills.
                foreach (var (damage, conditions) in new[] { (39, "Unconscious,Prone"), (40, "Dead") })
                {
                    apply(damage, screen.DamageSelected);
                    Assert.Equal((0, conditions), (ayla.CurrentHp, string.Join(",", ayla.Conditions.Select(c => c.Name))));
                    // Conditions and hit points are reset so the second case starts from the same
                    // state.
                    ayla.Conditions.Clear();
                    ayla.CurrentHp = 20;
                }
            }
        }

        /// <summary>Duration 0 ends at the end of the next turn; 2 counts down, a save ends it early.</summary>
        [Fact]
        public void EachTargetGetsItsOwnConditionWhichCountsDownAndEndsOnASave()
        {
            using (var app = new TestApp())
            {
                var battle = start(app, null, "Orc", "Gargoyle");
                var (ayla, orc, gargoyle) = (battle.Combatants[0], one(battle, "Orc"), one(battle, "Gargoyle"));
                var screen = option<CombatConditionsViewModel>(app, battle, o => o.OnConditions);
                // Duration 2 means the condition lasts two rounds.
                screen.Duration = 2;
                foreach (var target in new[] { ayla, orc, gargoyle })
                    drop(app, screen, "Poison", target);
                // Each target gets its own Condition object, not one shared instance.
                Assert.NotSame(ayla.Conditions.Single(), orc.Conditions.Single());
                // The Gargoyle ends up without the condition, and only two additions are logged.
                Assert.Empty(gargoyle.Conditions);
                Assert.Equal(2, logged(battle, "now has the Poison condition."));
                // Two Backs leave the conditions screen and the options list.
                app.Back();
                app.Back();
                // Clicking Ayla's first condition on the current combatant card offers its
                // removal.
                app.Do("click currentCombatantConditions[0]");
                app.Answer("Remove");
                Assert.Empty(ayla.Conditions);
                // Removing Ayla's copy leaves the orc's copy unchanged.
                Assert.Equal(2, orc.Conditions.Single().DurationInRounds);
                screen = option<CombatConditionsViewModel>(app, battle, o => o.OnConditions);
                screen.Duration = 0;
                drop(app, screen, "Prone", ayla);
                (screen.Duration, screen.SaveAtEnd) = (2, true);
                drop(app, screen, "Stunned", ayla);
                // Conditions[1] is Stunned, since Prone was added first.
                var stunned = ayla.Conditions[1];
                app.Back();
                app.Back();
                app.Tap(battle.Next);
                // Ending Ayla's turn asks for the save; on a failure Prone, with duration 0, ends
                // and Stunned counts down to 1.
                app.Answer("Failed");
                Assert.Equal(new[] { stunned }, ayla.Conditions);
                Assert.Equal(1, stunned.DurationInRounds);
                // Turns advance until Ayla is current again; the Next after that ends her turn.
                while (battle.CurrentCombatant != ayla)
                    app.Tap(battle.Next);
                app.Tap(battle.Next);
                // A successful save removes Stunned early.
                app.Answer("Saved");
                Assert.Empty(ayla.Conditions);
                Assert.Equal(1, logged(battle, "Ayla no longer has the Prone condition."));
                // The orc's Poison has counted down once, to 1.
                Assert.Equal(1, orc.Conditions.Single().DurationInRounds);
            }
        }

        [Fact]
        public void AMonsterAddedToTheRunningBattleGetsTheNextLabelAndItsGroupsInitiative()
        {
            using (var app = new TestApp())
            {
                var battle = start(app, a =>
                {
                    // Letter labels make the added Orc the second label, B.
                    options(a).LabelByAlpha = true;
                    a.AddMonsters("Winter Wolf");
                    a.Tap(a.Tab<MonstersViewModel>("Monsters").Monsters.Single(m => m.Name == "Winter Wolf").EditCommand);
                    // The Winter Wolf is edited to level 5 before combat begins.
                    a.Screen<MonsterMaintenanceViewModel>().Level = "5";
                    a.Tap(a.Screen<MonsterMaintenanceViewModel>().SaveCommand);
                }, "Orc");
                var screen = option<CombatAddMonsterViewModel>(app, battle, o => o.OnAddMonster);
                // The edited Winter Wolf has no add command on this screen.
                Assert.Null(screen.Monsters.Single(m => m.Name == "Winter Wolf").AddToBattleCommand);
                // With this off, the new combatant is not sent to the projector.
                screen.SendToGameSync = false;
                app.Tap(screen.Monsters.Single(m => m.Name == "Orc").AddToBattleCommand);
                var added = battle.Combatants.Last();
                // The added Orc takes the existing Orc's initiative.
                Assert.Equal(("Orc (B)", one(battle, "Orc").Initiative, false), (added.NameWithCombatLabel, added.Initiative, added.SendToProjector));
                // Average hit points are off, so the added Orc's hit points are rolled.
                Assert.InRange(added.CurrentHp, 8, 22);
                Assert.Equal("Orc (B) added to the battle!", app.LastToast);
            }
        }

        [Fact]
        public void AnExcludedCombatantIsSkippedAndACloneShowsItsCard()
        {
            using (var app = new TestApp())
            {
                var battle = start(app, null, "Orc", "Dire Wolf");
                var orc = one(battle, "Orc");
                var screen = option<CombatConfigureCombatantsViewModel>(app, battle, o => o.OnConfigureCombatants);
                app.Do($"click Combatants[{screen.Combatants.IndexOf(orc)}]");
                // Excludes the selected orc from the turn order.
                app.Do("set SelectedCombatant.IncludeInBattle false");
                app.Tap(screen.Close);
                app.Back();
                // Four turns with two included combatants walk through two full rounds without
                // reaching the orc.
                for (var i = 0; i < 4; i++)
                {
                    app.Tap(battle.Next);
                    Assert.NotSame(orc, battle.CurrentCombatant);
                }
                // An excluded combatant can still show its card.
                app.Tap(orc.PreviewCombatantCommand);
                Assert.Same(orc, app.Screen<CombatantCardViewModel>().Combatant);
            }
        }

        /// <summary>The Gargoyle resists slashing; an Orc given a Split action splits on slashing damage.</summary>
        [Fact]
        public void TheTypeChosenOnEachRowMeetsResistanceAndSlashingSplitsAMonster()
        {
            using (var app = new TestApp())
            {
                var battle = start(app, a =>
                {
                    options(a).UseAverageHitPointsForMonsters = true;
                    // The Split action is added to the Orc template, so the battle's Orc copy has
                    // it.
                    give(a, a.Tab<MonstersViewModel>("Monsters").Monsters.Single(m => m.Name == "Orc"), null, m => m.Title = "Split");
                    // Blade has two damage rows, 1d6+4 each.
                    give(a, ayla(a), null, m => (m.Title, m.ToHit, m.Damage, m.DamageType) = ("Blade", 5, "1d6+4,1d6+4", "fire,slashing"));
                    give(a, ayla(a), null, m => (m.Title, m.ToHit, m.Damage, m.DamageType) = ("Cut", 5, "1", "slashing"));
                }, "Gargoyle", "Orc");
                var (gargoyle, orc) = (one(battle, "Gargoyle"), one(battle, "Orc"));
                var attack = open<ActionResolutionViewModel>(app, battle.Combatants[0], "Blade", gargoyle);
                type(app, 24);
                (attack.DamageRolls[0].SelectedDamageType, attack.DamageRolls[1].SelectedDamageType) = ("slashing", "fire");
                app.Tap(attack.Apply);
                // 53 is the Gargoyle's average hit points; the slashing row is halved by integer
                // division and the fire row counts in full.
                Assert.Equal(53 - attack.DamageRolls[0].RollTotalValue / 2 - attack.DamageRolls[1].RollTotalValue, gargoyle.CurrentHp);
                attack = open<ActionResolutionViewModel>(app, battle.Combatants[0], "Cut", orc);
                // Any total of 24 or more hits here; Cut deals 1 slashing damage.
                type(app, 24);
                app.Tap(attack.Apply);
                var halves = battle.Combatants.Where(c => c.Name == "Orc").ToList();
                Assert.Equal(2, halves.Count);
                Assert.DoesNotContain(orc, halves);
                // Each half has 7 current and maximum hit points, size Small and the original's
                // initiative.
                Assert.All(halves, h => Assert.Equal((7, 7, "Small", orc.Initiative), (h.CurrentHp, h.MaxHitPoints, h.MonsterSize, h.Initiative)));
                Assert.Equal("Orc splits due to slashing damage.", last(battle));
            }
        }

        [Fact]
        public void EndingCombatShowsTheSummaryClearsTheBattleAndSavesTheAdventure()
        {
            using (var app = new TestApp())
            {
                var battle = start(app, null, "Orc");
                var ayla = battle.Combatants[0];
                // A changed hit point value checks that the battle state is written to the save
                // file.
                ayla.CurrentHp = 12;
                app.Tap(battle.EndCombat);
                // Confirms ending combat; the summary dialog then shows rounds and experience.
                app.Answer("Yes");
                Assert.Contains("Rounds: 1\r\n\r\nXP: 100", Android.App.Device.OpenDialog.Message);
                app.Answer("Ok");
                var adventure = AdventureController.GetInstance().CurrentAdventure;
                // The battle is cleared, no longer running, and no one holds the turn.
                Assert.Equal(((Battle)null, false, false), (adventure.ActiveBattle, adventure.BattleRunning, ayla.IsTurnToGo));
                // The adventure is saved to a file named after Keep, and the file holds Ayla's 12
                // hit points.
                Assert.Contains("<CurrentHp>12</CurrentHp>", app.File("KEEP.5EA"));
                // The app returns to the main view after the summary.
                Assert.Equal("MainView", Android.App.Device.Foreground.GetType().Name);
            }
        }
    }
}
