/*
 * These tests drive players, monsters and the actions, traits and trackers attached to them
 * through TestApp, checking the lists, the toasts and the adventure files. adventureWithPlayer
 * creates an adventure and saves one player with fixed abilities, returning the Players tab so
 * tests can reach Players[0]. addTrait and addTracker act on whatever screen is in front, so each
 * call must follow a tap on the matching Show command. addWeapon opens the actions list itself and
 * ends there. The expected attack numbers come from the abilities set in the helper together with
 * a proficiency bonus of 2.
 */
using System.Linq;
using DND5E.Core.Models;
using DND5E.Core.ViewModels.Actions;
using DND5E.Core.ViewModels.Adventures;
using DND5E.Core.ViewModels.Monsters;
using DND5E.Core.ViewModels.Players;
using Xunit;
using Action = DND5E.Core.Models.Action;

namespace DND5E.Tests
{
    public class PlayersTests
    {
        /// <summary>Opens an adventure and adds a player (Strength 8, Dexterity 16) on the Players tab.</summary>
        private static PlayersViewModel adventureWithPlayer(TestApp app, string adventure = "Keep", string player = "Aria")
        {
            app.CreateAdventure(adventure);
            var tab = app.Tab<PlayersViewModel>("Players");
            app.Tap(tab.AddPlayerCommand);
            var maintenance = app.Screen<PlayerMaintenanceViewModel>();
            maintenance.Name = player;
            maintenance.SelectedStrength = 8;
            maintenance.SelectedDexterity = 16;
            // Intelligence 14 gives a +2 modifier, and choosing it as the spell stat lets the
            // actions test expect a spell attack of +4 (2 + 2) and a save DC of 12 (8 + 2 + 2).
            maintenance.SelectedIntelligence = 14;
            maintenance.SelectedSpellStat = "Intelligence";
            app.Tap(maintenance.SaveCommand);
            // Returns the Players tab, not the maintenance screen, so callers go on with
            // Players[0].
            return tab;
        }

        /// <summary>
        /// Requires the traits list to be in front; after saving, that list is in front again, so
        /// the helper can be called repeatedly.
        /// </summary>
        private static void addTrait(TestApp app, string name)
        {
            app.Tap(app.Screen<TraitsListViewModel>().AddCommand);
            app.Screen<TraitMaintenanceViewModel>().Name = name;
            app.Tap(app.Screen<TraitMaintenanceViewModel>().SaveCommand);
        }

        /// <summary>
        /// Requires the trackers list to be in front; Description holds the tracked value, such as
        /// a count of uses.
        /// </summary>
        private static void addTracker(TestApp app, string name, string value)
        {
            app.Tap(app.Screen<TrackablesListViewModel>().AddCommand);
            app.Screen<TrackablesMaintenanceViewModel>().Name = name;
            app.Screen<TrackablesMaintenanceViewModel>().Description = value;
            app.Tap(app.Screen<TrackablesMaintenanceViewModel>().SaveCommand);
        }

        /// <summary>
        /// Taps ShowActionsCommand on any combatant, player or monster, then goes through the
        /// action type screen to the weapon list. Close returns to the actions list, whose last
        /// entry is the weapon action just added.
        /// </summary>
        private static Action addWeapon(TestApp app, Combatant combatant, string weapon)
        {
            app.Tap(combatant.ShowActionsCommand);
            app.Tap(app.Screen<ActionsListViewModel>().AddCommand);
            app.Tap(app.Screen<ActionsTypeSelectionViewModel>().FromWeaponCommand);
            // The search text must narrow the weapon list to exactly one entry, or Single throws
            // and the test fails.
            app.Screen<ActionFromWeaponViewModel>().SearchText = weapon;
            app.Tap(app.Screen<ActionFromWeaponViewModel>().FilteredWeapons.Single().AddActionCommand);
            app.Tap(app.Screen<ActionFromWeaponViewModel>().Close);
            return app.Screen<ActionsListViewModel>().Actions.Last();
        }

        [Fact]
        public void AddingAPlayerRefusesAnEmptyNameThenSavesIt()
        {
            using (var app = new TestApp())
            {
                app.CreateAdventure("Keep");
                var tab = app.Tab<PlayersViewModel>("Players");
                Assert.Empty(tab.Players);
                app.Tap(tab.AddPlayerCommand);
                var maintenance = app.Screen<PlayerMaintenanceViewModel>();
                // A player without a name is refused through the screen's ErrorMessage instead of
                // a toast, and the same screen stays usable for the second save.
                app.Tap(maintenance.SaveCommand);
                Assert.Equal("Player Name cannot be empty.", maintenance.ErrorMessage);
                maintenance.Name = "Aria";
                maintenance.SelectedRace = "Elf";
                app.Tap(maintenance.SaveCommand);
                Assert.Equal("Player Aria Saved!", app.LastToast);
                // The tab is fetched again to read the saved player, whose race is stored as an
                // object with a Name.
                Assert.Equal("Elf", app.Tab<PlayersViewModel>("Players").Players.Single().Race.Name);
                // A saved player appears in the adventure file as its name in square brackets.
                Assert.Contains("[Aria]", app.File("KEEP.5EA"));
            }
        }

        [Fact]
        public void EditingAPlayerOpensItFilledInAndSavesThatPlayer()
        {
            using (var app = new TestApp())
            {
                var tab = adventureWithPlayer(app);
                app.Tap(tab.Players[0].EditCommand);
                var maintenance = app.Screen<PlayerMaintenanceViewModel>();
                // The edit screen comes back filled with the saved name and the Dexterity of 16
                // set in the helper.
                Assert.Equal(("Aria", 16), (maintenance.Name, maintenance.SelectedDexterity));
                maintenance.Name = "Aria Swift";
                app.Tap(maintenance.SaveCommand);
                Assert.Equal("Aria Swift", app.Tab<PlayersViewModel>("Players").Players.Single().Name);
                // The old bracketed name is gone from the file, so a rename replaces the player's
                // entry rather than adding another.
                Assert.DoesNotContain("[Aria]", app.File("KEEP.5EA"));
            }
        }

        [Fact]
        public void DeletingAPlayerAsksFirst()
        {
            using (var app = new TestApp())
            {
                var tab = adventureWithPlayer(app);
                app.Tap(tab.Players[0].RequestDeleteCommand);
                // "No" keeps the player; the request is repeated and answered "Yes".
                app.Answer("No");
                Assert.Single(tab.Players);
                app.Tap(tab.Players[0].RequestDeleteCommand);
                app.Answer("Yes");
                Assert.Empty(tab.Players);
                // After deletion the player's name appears nowhere in the file.
                Assert.DoesNotContain("Aria", app.File("KEEP.5EA"));
            }
        }

        [Fact]
        public void APlayerFromAnotherAdventureIsCopiedAndSaved()
        {
            using (var app = new TestApp())
            {
                adventureWithPlayer(app);
                app.CreateAdventure("Tower");
                // Tower is now the open adventure, and the list of other adventures contains only
                // KEEP, so the open adventure is not offered.
                app.Tap(app.Tab<PlayersViewModel>("Players").AddPlayerFromAdventureCommand);
                var other = app.Screen<PlayerFromOtherAdventureViewModel>();
                Assert.Equal(new[] { "KEEP" }, other.Adventures.Select(a => a.Title));
                other.SelectedAdventure = other.Adventures[0];
                // The toast names the target adventure as it was typed, "Tower", while the file
                // name is upper case.
                app.Tap(other.Players.Single().AddFromOtherAdventureCommand);
                Assert.Equal("Aria added to Tower!", app.LastToast);
                Assert.Contains("[Aria]", app.File("TOWER.5EA"));
            }
        }

        [Fact]
        public void ActionsComeFromWeaponsSpellsOrByHandAndCanBeEditedMovedAndDeleted()
        {
            using (var app = new TestApp())
            {
                var aria = adventureWithPlayer(app).Players[0];
                // The Rapier becomes action 0 and leaves the actions list in front.
                addWeapon(app, aria, "Rapier");
                var list = app.Screen<ActionsListViewModel>();
                app.Tap(list.AddCommand);
                app.Tap(app.Screen<ActionsTypeSelectionViewModel>().FromSpellCommand);
                foreach (var spell in new[] { "Fire Bolt", "Burning Hands" })
                    app.Tap(app.Screen<ActionFromSpellViewModel>().FilteredSpells.Single(s => s.Name == spell).AddActionCommand);
                // Back leaves the spell screen and returns to the actions list.
                app.Back();
                // Intelligence 14 and proficiency 2: a spell attack hits at +4, a save is DC 12.
                Assert.Equal((4, 0), (list.Actions[1].ToHit, list.Actions[1].SaveDc));
                // Burning Hands uses a saving throw, so it carries the DC rather than an attack
                // bonus.
                Assert.Equal(12, list.Actions[2].SaveDc);

                app.Tap(list.AddCommand);
                app.Tap(app.Screen<ActionsTypeSelectionViewModel>().FromCustomCommand);
                // A custom action without a title is refused with a toast, and its screen stays
                // open for the title to be set.
                app.Tap(app.Screen<ActionMaintenanceViewModel>().SaveCommand);
                Assert.Equal("Action Title cannot be empty.", app.LastToast);
                app.Screen<ActionMaintenanceViewModel>().Title = "Kick";
                app.Tap(app.Screen<ActionMaintenanceViewModel>().SaveCommand);

                // The custom action "Kick" is at index 3, after the weapon and the two spells.
                app.Tap(list.Actions[3].EditActionCommand);
                Assert.Equal("Kick", app.Screen<ActionMaintenanceViewModel>().Title);
                app.Screen<ActionMaintenanceViewModel>().Damage = "1d6";
                app.Tap(app.Screen<ActionMaintenanceViewModel>().SaveCommand);
                // Moving Kick up gives Rapier, Fire Bolt, Kick, Burning Hands; deleting index 0,
                // which takes no confirmation here, then removes the Rapier and leaves the order
                // checked below.
                app.Tap(list.Actions[3].MoveUpCommand);
                app.Tap(list.Actions[0].RequestDeleteActionCommand);
                Assert.Equal(new[] { "Fire Bolt", "Kick", "Burning Hands" }, list.Actions.Select(a => a.Title));
                Assert.Equal("1d6", list.Actions[1].Damage);
                // The list screen holds the player's own Actions collection, so every change above
                // is made on the player directly.
                Assert.Same(aria.Actions, list.Actions);
            }
        }

        /// <summary>Strength 8, Dexterity 16, proficiency 2: finesse and ranged weapons use Dexterity.</summary>
        [Theory]
        [InlineData("Rapier", 5, "1d8+3", 4, 11)]
        [InlineData("Light Crossbow", 5, "1d8+3", 4, 11)]
        [InlineData("Club", 1, "1d4-1", 0, 3)]
        public void AWeaponAttacksWithTheRightAbility(string weapon, int toHit, string damage, int least, int most)
        {
            // With Dexterity 16 (+3) and proficiency 2, the Rapier and Light Crossbow hit at +5
            // and deal 1d8+3, which rolls 4 to 11; the Club uses Strength 8 (-1), so it hits at +1
            // and deals 1d4-1, which rolls 0 to 3.
            using (var app = new TestApp())
            {
                var action = addWeapon(app, adventureWithPlayer(app).Players[0], weapon);
                Assert.Equal((toHit, damage), (action.ToHit, action.Damage));
                // RollDiceExpression parses the action's damage text, and the total must lie
                // between the die's minimum and maximum each shifted by the modifier.
                Assert.InRange(Dice.RollDiceExpression(action.Damage).Total, least, most);
            }
        }

        /// <summary>The Gargoyle (Strength 15, Dexterity 11, proficiency 0) shoots with Dexterity.</summary>
        [Fact]
        public void ARangedWeaponTakesDexterityEvenWithABonusOfZero()
        {
            using (var app = new TestApp())
            {
                app.CreateAdventure("Keep");
                var action = addWeapon(app, app.AddMonsters("Gargoyle").Monsters[0], "Shortbow");
                // The modifier is written as "+0" even when it is zero; Strength 15 would have
                // given +2, so the zeros show that Dexterity was used.
                Assert.Equal((0, "1d6+0"), (action.ToHit, action.Damage));
            }
        }

        [Fact]
        public void TraitsAreAddedEditedInPlaceMovedAndDeleted()
        {
            using (var app = new TestApp())
            {
                var aria = adventureWithPlayer(app).Players[0];
                app.Tap(aria.ShowTraitsCommand);
                var list = app.Screen<TraitsListViewModel>();
                app.Tap(list.AddCommand);
                // A trait without a name is refused with a toast, and its screen stays open for
                // the name to be set.
                app.Tap(app.Screen<TraitMaintenanceViewModel>().SaveCommand);
                Assert.Equal("Trait Name cannot be empty.", app.LastToast);
                app.Screen<TraitMaintenanceViewModel>().Name = "Darkvision";
                app.Tap(app.Screen<TraitMaintenanceViewModel>().SaveCommand);
                addTrait(app, "Lucky");
                // Editing Darkvision in place keeps the count at two, as checked below.
                app.Tap(list.Traits[0].EditTraitCommand);
                Assert.Equal("Darkvision", app.Screen<TraitMaintenanceViewModel>().Name);
                app.Screen<TraitMaintenanceViewModel>().Description = "60 ft";
                app.Tap(app.Screen<TraitMaintenanceViewModel>().SaveCommand);
                Assert.Equal(2, aria.Traits.Count);
                // Moving Lucky up from index 1 puts it first.
                app.Tap(list.Traits[1].MoveUpCommand);
                Assert.Equal(new[] { "Lucky", "Darkvision" }, aria.Traits.Select(t => t.Name));
                // Deleting index 0 removes Lucky without asking, leaving Darkvision with the
                // description set during the edit.
                app.Tap(list.Traits[0].DeleteTraitCommand);
                Assert.Equal("60 ft", aria.Traits.Single().Description);
            }
        }

        [Fact]
        public void AMonsterFromTheDatabaseHasTrackersToAddEditAndDelete()
        {
            using (var app = new TestApp())
            {
                app.CreateAdventure("Keep");
                var monster = app.AddMonsters("Orc").Monsters.Single();
                app.Tap(monster.ShowTrackersCommand);
                var list = app.Screen<TrackablesListViewModel>();
                addTracker(app, "Rage", "3");
                addTracker(app, "Rounds", "1");
                // Rounds is at index 1, after Rage.
                app.Tap(list.Trackables[1].EditTrackerCommand);
                Assert.Equal("1", app.Screen<TrackablesMaintenanceViewModel>().Description);
                app.Screen<TrackablesMaintenanceViewModel>().Description = "5";
                app.Tap(app.Screen<TrackablesMaintenanceViewModel>().SaveCommand);
                // The update toast names both the tracker and the monster it belongs to.
                Assert.Equal("Tracker Rounds updated for Orc!", app.LastToast);
                // Deleting Rage at index 0 leaves only Rounds, holding the edited value.
                app.Tap(list.Trackables[0].DeleteTrackerCommand);
                Assert.Equal(("Rounds", "5"), (monster.Trackers.Single().Name, monster.Trackers.Single().Description));
            }
        }

        /// <summary>Leaving a player's list by Close or by the back key leaves no current player behind.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AMonstersTraitAddedAfterViewingAPlayersLandsOnTheMonster(bool backKey)
        {
            // Both exits from Aria's traits list, the back key and Close, are tried; either must
            // leave the monster's new trait on the monster and none on Aria.
            using (var app = new TestApp())
            {
                var aria = adventureWithPlayer(app).Players[0];
                app.Tap(aria.ShowTraitsCommand);
                if (backKey)
                    app.Back();
                else
                    app.Tap(app.Screen<TraitsListViewModel>().Close);
                var monster = app.AddMonsters("Orc").Monsters.Single();
                app.Tap(monster.ShowTraitsCommand);
                addTrait(app, "Brutal");
                Assert.Equal("Trait Brutal added to Orc!", app.LastToast);
                Assert.Contains(monster.Traits, t => t.Name == "Brutal");
                Assert.Empty(aria.Traits);
            }
        }

        [Fact]
        public void ActionsTraitsAndTrackersSurviveSaveAndLoad()
        {
            using (var app = new TestApp())
            {
                var aria = adventureWithPlayer(app).Players[0];
                addWeapon(app, aria, "Rapier");
                // Each Close returns to the tab, so the next Show command can be tapped on it.
                app.Tap(app.Screen<ActionsListViewModel>().Close);
                app.Tap(aria.ShowTraitsCommand);
                addTrait(app, "Lucky");
                app.Tap(app.Screen<TraitsListViewModel>().Close);
                app.Tap(aria.ShowTrackersCommand);
                addTracker(app, "Ki", "3");
                app.Tap(app.Screen<TrackablesListViewModel>().Close);
                app.Tap(app.AddMonsters("Orc").Monsters.Single().ShowTrackersCommand);
                addTracker(app, "Rounds", "5");
                app.Tap(app.Screen<TrackablesListViewModel>().Close);

                // Opening Tower moves away from KEEP, so loading KEEP below reads players and
                // monsters back from its file.
                app.CreateAdventure("Tower");
                app.Tap(app.Tab<AdventuresViewModel>("Adventures").Adventures.Single(a => a.Title == "KEEP").LoadCommand);
                var player = app.Tab<PlayersViewModel>("Players").Players.Single();
                // The weapon action keeps its computed to-hit and damage after loading.
                Assert.Equal(("Rapier", 5, "1d8+3"), (player.Actions.Single().Title, player.Actions.Single().ToHit, player.Actions.Single().Damage));
                Assert.Equal("Lucky", player.Traits.Single().Name);
                Assert.Equal(("Ki", "3"), (player.Trackers.Single().Name, player.Trackers.Single().Description));
                var monster = app.Tab<MonstersViewModel>("Monsters").Monsters.Single();
                Assert.Equal(("Rounds", "5"), (monster.Trackers.Single().Name, monster.Trackers.Single().Description));
            }
        }
    }
}
