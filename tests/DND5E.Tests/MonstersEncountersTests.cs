/*
 * Builds adventures, monsters and encounters through the app's screens, then checks view models,
 * toasts and the saved KEEP.5EA text. The helpers chain together: adventureWith creates the
 * adventure and adds database monsters, encounterWith builds and saves an encounter from those
 * monsters, and edit changes a monster's Level on its edit screen. Editing a monster flows through
 * to its copies in encounters. The largest level in an encounter decides whether starting it opens
 * the initiative screen or the Freeware screen.
 */
using System.Linq;
using DND5E.Core.Models;
using DND5E.Core.ViewModels;
using DND5E.Core.ViewModels.Adventures;
using DND5E.Core.ViewModels.Combat;
using DND5E.Core.ViewModels.Encounters;
using DND5E.Core.ViewModels.Monsters;
using Xunit;

namespace DND5E.Tests
{
    public class MonstersEncountersTests
    {
        /// <summary>
        /// Opens a new adventure and adds the named database monsters, returning the Monsters tab
        /// that holds them.
        /// </summary>
        private static MonstersViewModel adventureWith(TestApp app, string name, params string[] monsters)
        {
            app.CreateAdventure(name);
            return app.AddMonsters(monsters);
        }

        /// <summary>Types a new Level (and Name) on the monster's edit screen and saves.</summary>
        private static void edit(TestApp app, Combatant monster, string level, string name = null)
        {
            app.Tap(monster.EditCommand);
            var maintenance = app.Screen<MonsterMaintenanceViewModel>();
            maintenance.Level = level;
            // A null name keeps the current name, so only Level changes.
            maintenance.Name = name ?? maintenance.Name;
            app.Tap(maintenance.SaveCommand);
        }

        /// <summary>A new encounter with one of each named monster per mention, saved.</summary>
        private static EncountersViewModel encounterWith(TestApp app, string name, params string[] monsters)
        {
            var tab = app.Tab<EncountersViewModel>("Encounters");
            app.Tap(tab.AddEncounterCommand);
            var maintenance = app.Screen<EncounterMaintenanceViewModel>();
            maintenance.Name = name;
            app.Tap(maintenance.ShowMonstersCommand);
            // Naming a monster twice adds it twice, and the encounter then shows it once with Qty
            // 2.
            foreach (var monster in monsters)
                app.Tap(app.Screen<EncounterMonstersViewModel>().FilteredMonsters.Single(m => m.Name == monster).AddToEncounterCommand);
            // Back leaves the monster picker, returning to the maintenance screen so it can be
            // saved.
            app.Back();
            app.Tap(maintenance.SaveCommand);
            return tab;
        }

        [Fact]
        public void AMonsterFromTheDatabaseComesWithItsActionsAndTraits()
        {
            using (var app = new TestApp())
            {
                var tab = adventureWith(app, "Keep", "Orc");
                Assert.Equal("Monster Orc Added!", app.LastToast);
                var orc = tab.Monsters.Single();
                Assert.Equal("1/2", orc.Level);
                // Each action is tied to its monster through CombatantId.
                Assert.Equal(new[] { "Greataxe", "Javelin" }, orc.Actions.Select(a => a.Title));
                Assert.All(orc.Actions, a => Assert.Equal(orc.Id, a.CombatantId));
                Assert.NotEmpty(orc.Traits);
                // AddMonsters adds to the same tab, so index 1 is the Winter Wolf after the Orc.
                Assert.Equal(new[] { "Snow Camouflage", "Pack Tactics" }, app.AddMonsters("Winter Wolf").Monsters[1].Traits.Select(t => t.Name));
            }
        }

        [Fact]
        public void AMonsterAboveChallengeThreeOffersNoAddAndACustomMonsterOpensFreeware()
        {
            using (var app = new TestApp())
            {
                var tab = adventureWith(app, "Keep");
                app.Tap(tab.FromDatabaseCommand);
                var database = app.Screen<MonsterDatabaseViewModel>();
                database.SearchText = "TROLL";
                // The search ignores case. A monster that cannot be added has a null command
                // rather than a disabled one.
                Assert.Null(database.FilteredMonsters.Single().AddMonsterFromDatabaseCommand);
                database.SearchText = "winter";
                Assert.NotNull(database.FilteredMonsters.Single().AddMonsterFromDatabaseCommand);
                app.Back();
                app.Tap(tab.AddMonsterCommand);
                // Screen is the only check here, showing that adding a custom monster leads to the
                // Freeware screen.
                app.Screen<FreewareViewModel>();
            }
        }

        [Fact]
        public void EditingAMonsterUpdatesItAndItsCopiesInEncountersEvenWhenRenamed()
        {
            using (var app = new TestApp())
            {
                var tab = adventureWith(app, "Keep", "Gargoyle");
                // The two Gargoyles become a single encounter entry with Qty 2, which is why
                // Single() finds one copy below.
                encounterWith(app, "Ambush", "Gargoyle", "Gargoyle");
                app.Tab<MonstersViewModel>("Monsters");
                app.Tap(tab.Monsters[0].EditCommand);
                var maintenance = app.Screen<MonsterMaintenanceViewModel>();
                Assert.True(maintenance.IsEditing);
                // These are the Gargoyle's database values before any edit.
                Assert.Equal(("Gargoyle", "2", 450, "7d8+21"), (maintenance.Name, maintenance.Level, maintenance.Xp, maintenance.HitPoints));
                // Back leaves the screen without saving.
                app.Back();

                edit(app, tab.Monsters[0], "4", "Stone Gargoyle");
                Assert.Equal("Monster Stone Gargoyle Saved!", app.LastToast);
                Assert.Equal("4", tab.Monsters.Single().Level);
                var copy = app.Tab<EncountersViewModel>("Encounters").Encounters[0].Monsters.Single();
                // The renamed and re-levelled monster is copied into the encounter, and the
                // quantity of 2 is kept.
                Assert.Equal(("Stone Gargoyle", "4", 2), (copy.Name, copy.Level, copy.Qty));
                // Names are saved as CDATA, so Stone Gargoyle appears inside brackets in the file.
                Assert.Contains("<Name><![CDATA[Stone Gargoyle]]></Name>", app.File("KEEP.5EA"));
            }
        }

        [Fact]
        public void DeletingAMonsterAsksFirst()
        {
            using (var app = new TestApp())
            {
                var tab = adventureWith(app, "Keep", "Orc", "Dire Wolf");
                app.Tap(tab.Monsters[0].RequestDeleteCommand);
                // Answering No keeps both monsters.
                app.Answer("No");
                Assert.Equal(2, tab.Monsters.Count);
                app.Tap(tab.Monsters[0].RequestDeleteCommand);
                app.Answer("Yes");
                Assert.Equal("Orc Deleted!", app.LastToast);
                Assert.Equal("Dire Wolf", tab.Monsters.Single().Name);
                // With the Orc deleted, the CDATA text "[Orc]" is gone from the file.
                Assert.DoesNotContain("[Orc]", app.File("KEEP.5EA"));
            }
        }

        [Fact]
        public void AMonsterFromAnotherAdventureIsCopiedButNotOneAboveLevelThree()
        {
            using (var app = new TestApp())
            {
                var other = adventureWith(app, "Other", "Orc", "Gargoyle");
                // The Gargoyle is raised to level 4 in Other, so it cannot be copied across.
                edit(app, other.Monsters[1], "4");
                var tab = adventureWith(app, "Keep");
                app.Tap(tab.AddMonsterFromAdventureCommand);
                var screen = app.Screen<MonsterFromOtherAdventureViewModel>();
                // Only Other is offered, because the open adventure Keep is not listed as a
                // source.
                screen.SelectedAdventure = screen.Adventures.Single();
                Assert.Equal("OTHER", screen.SelectedAdventure.Title);
                Assert.Null(screen.Monsters.Single(m => m.Name == "Gargoyle").AddFromOtherAdventureCommand);
                app.Tap(screen.Monsters.Single(m => m.Name == "Orc").AddFromOtherAdventureCommand);
                Assert.Equal("Orc added to Keep!", app.LastToast);
                var orc = tab.Monsters.Single();
                Assert.Equal(2, orc.Actions.Count);
                // The copied actions are linked to the new monster's Id.
                Assert.All(orc.Actions, a => Assert.Equal(orc.Id, a.CombatantId));
                Assert.Contains("[Orc]", app.File("KEEP.5EA"));
            }
        }

        [Fact]
        public void AnEncounterIsCreatedEditedAndDeletedAfterAsking()
        {
            using (var app = new TestApp())
            {
                adventureWith(app, "Keep");
                var tab = encounterWith(app, "Ambush");
                Assert.Equal("Encounter Ambush Saved!", app.LastToast);
                app.Tap(tab.Encounters.Single().EditEncounterCommand);
                var maintenance = app.Screen<EncounterMaintenanceViewModel>();
                Assert.True(maintenance.IsEditing);
                maintenance.Name = "Night Raid";
                app.Tap(maintenance.SaveCommand);
                Assert.Equal("Night Raid", tab.Encounters.Single().Name);
                // The new name reaches the file in CDATA form.
                Assert.Contains("[Night Raid]", app.File("KEEP.5EA"));
                app.Tap(tab.Encounters[0].RequestDeleteEncounterCommand);
                // No keeps the encounter, and Yes deletes it.
                app.Answer("No");
                Assert.Single(tab.Encounters);
                app.Tap(tab.Encounters[0].RequestDeleteEncounterCommand);
                app.Answer("Yes");
                Assert.Empty(tab.Encounters);
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("  ")]
        public void AnEncounterWithAnEmptyNameIsNotSaved(string name)
        {
            using (var app = new TestApp())
            {
                adventureWith(app, "Keep");
                var tab = encounterWith(app, name);
                // The error appears on the maintenance screen, which stays open, and nothing is
                // added to the tab.
                Assert.Equal("Encounter Name cannot be empty.", app.Screen<EncounterMaintenanceViewModel>().ErrorMessage);
                Assert.Empty(tab.Encounters);
            }
        }

        [Fact]
        public void MonstersAddedAndRemovedSetQuantityAndXp()
        {
            using (var app = new TestApp())
            {
                adventureWith(app, "Keep", "Orc", "Dire Wolf");
                var tab = encounterWith(app, "Ambush", "Dire Wolf", "Orc", "Dire Wolf");
                var encounter = tab.Encounters.Single();
                // Two Dire Wolves and one Orc give 2 × 200 + 100 = 500 XP.
                Assert.Equal(500, encounter.Xp);
                app.Tap(encounter.EditEncounterCommand);
                var maintenance = app.Screen<EncounterMaintenanceViewModel>();
                // Entries are in the order each monster was first added, Dire Wolf then Orc.
                Assert.Equal(new[] { 2, 1 }, maintenance.Monsters.Select(m => m.Qty));
                app.Tap(maintenance.Monsters[0].RemoveFromEncounterCommand);
                // Removing one Dire Wolf leaves Qty 1 and 200 + 100 = 300 XP.
                Assert.Equal((1, 300), (maintenance.Monsters[0].Qty, maintenance.Xp));
                // Removing the Orc takes away its only copy, so its entry disappears.
                app.Tap(maintenance.Monsters[1].RemoveFromEncounterCommand);
                Assert.Equal("Dire Wolf", maintenance.Monsters.Single().Name);
                app.Tap(maintenance.SaveCommand);
                // The saved encounter keeps the 200 XP of the single Dire Wolf.
                Assert.Equal(200, encounter.Xp);
                Assert.Contains("<Xp>200</Xp>", app.File("KEEP.5EA"));
            }
        }

        [Fact]
        public void StartingAnEncounterNeedsMonstersAndOpensTheInitiativeScreen()
        {
            using (var app = new TestApp())
            {
                adventureWith(app, "Keep", "Orc", "Winter Wolf");
                var tab = encounterWith(app, "Empty");
                app.Tap(tab.Encounters[0].StartEncounterCommand);
                // An encounter with no monsters shows a toast and does not start.
                Assert.Equal("No Monsters in Encounter!", app.LastToast);
                encounterWith(app, "Ambush", "Orc", "Winter Wolf");
                // Ambush was added after Empty, so it is at index 1.
                app.Tap(tab.Encounters[1].StartEncounterCommand);
                app.Screen<SetPlayerInitiativeViewModel>();
            }
        }

        /// <summary>
        /// The free edition's limit: a level-4 monster stops the encounter, also after a 1/2.
        /// </summary>
        [Fact]
        public void AnEncounterWithALevelFourMonsterAfterAHalfOpensFreeware()
        {
            using (var app = new TestApp())
            {
                var monsters = adventureWith(app, "Keep", "Orc", "Dire Wolf");
                var tab = encounterWith(app, "Ambush", "Orc", "Dire Wolf");
                app.Tab<MonstersViewModel>("Monsters");
                // The Dire Wolf is at index 1, after the Orc whose level is 1/2. Raising it to 4
                // makes 4 the encounter's largest level.
                edit(app, monsters.Monsters[1], "4");
                var encounter = app.Tab<EncountersViewModel>("Encounters").Encounters.Single();
                Assert.Equal(4, encounter.MaxMonsterLevel);
                app.Tap(encounter.StartEncounterCommand);
                app.Screen<FreewareViewModel>();
            }
        }

        [Fact]
        public void MonstersAndEncountersSurviveSaveAndLoad()
        {
            using (var app = new TestApp())
            {
                adventureWith(app, "Keep", "Orc", "Gargoyle");
                encounterWith(app, "Ambush", "Orc", "Orc", "Gargoyle");
                var adventures = app.Tab<AdventuresViewModel>("Adventures");
                app.Tap(adventures.ShowAdventureAddCommand);
                app.Screen<CreateAdventureViewModel>().AdventureName = "Other";
                app.Tap(app.Screen<CreateAdventureViewModel>().CreateCommand);
                // Creating Other through the Adventures screen switches away from Keep, so loading
                // Keep again reads it back from its file.
                app.Tap(adventures.Adventures.Single(a => a.Title == "KEEP").LoadCommand);

                var monsters = app.Tab<MonstersViewModel>("Monsters").Monsters;
                Assert.Equal(new[] { "Orc", "Gargoyle" }, monsters.Select(m => m.Name));
                Assert.Equal(2, monsters[0].Actions.Count);
                Assert.NotEmpty(monsters[1].Traits);
                var encounter = app.Tab<EncountersViewModel>("Encounters").Encounters.Single();
                // 2 Orcs at 100 and 1 Gargoyle at 450 give 650 XP.
                Assert.Equal(("Ambush", 650), (encounter.Name, encounter.Xp));
                Assert.Equal(new[] { 2, 1 }, encounter.Monsters.Select(m => m.Qty));
                app.Tap(encounter.StartEncounterCommand);
                app.Screen<SetPlayerInitiativeViewModel>();
            }
        }
    }
}
