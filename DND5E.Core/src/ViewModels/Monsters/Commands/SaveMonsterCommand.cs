/*
 * Copies the fields of a MonsterMaintenanceViewModel onto a monster Combatant. When editing, that
 * is the current adventure's monster with the model's Id; otherwise a new one is built and added
 * through the controller. When editing, every encounter monster whose name matched the monster's
 * earlier name is swapped for a clone of the saved monster that keeps the old quantity. The
 * adventure is then saved and the maintenance view closed. A blank name stops all of this and puts
 * an error message on the model instead.
 */
using System;
using System.Linq;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels.Monsters.Commands
{
    /// <summary>
    ///  Save the Monster as we go,
    /// this supports autosave 
    /// </summary>
    public class SaveMonsterCommand : ViewModelCommandBase<MonsterMaintenanceViewModel>
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }
    

        public override void Execute(object parameter)
        {
            // On failure isValid has already set Model.ErrorMessage, so the view stays open and
            // nothing is changed.
            if (!isValid())
            {
                return;
            }
            var controller = AdventureController.GetInstance();
            // When editing, First throws if no monster in the current adventure has Model.Id. A
            // new Combatant is built around the MonstersViewModel resolved from the container.
            var monster = Model.IsEditing
                ? controller.CurrentAdventure.Monsters.First(x => x.Id == Model.Id)
                : new Combatant(Mvx.Resolve<MonstersViewModel>());
            var oldName = monster.Name;

            monster.Type = Combatant.CombatantType.Monster;
            monster.Name = Model.Name;
            monster.MonsterClass = Model.SelectedMonsterType;
            monster.MonsterSize = Model.Size;
            monster.Level = Model.Level;
            monster.Xp = Model.Xp;
            monster.Speed = Model.Speed;
            monster.Senses = Model.Senses;
            monster.Alignment = Model.Alignment;
            monster.ImageUrl = Model.ImageUrl;
            monster.CriticalDice = Model.CriticalDice;
            monster.Strength = Model.SelectedStrength;
            monster.Dexterity = Model.SelectedDexterity;
            monster.Constitution = Model.SelectedConstitution;
            monster.Intelligence = Model.SelectedIntelligence;
            monster.Wisdom = Model.SelectedWisdom;
            monster.Charisma = Model.SelectedCharisma;
            monster.SpellAttribute = Model.SelectedSpellStat;
            monster.MonsterHitDie = Model.HitPoints;
            monster.ArmorClass = Model.ArmorClass;
            monster.SetDamageResistancesFromStrings(Model.DamageResistances);
            // Comma lists are split as typed: "fire, cold" gives "fire" and " cold" with the space
            // kept. A null or empty string gives an empty list rather than one empty entry.
            monster.DamageImmunities = !String.IsNullOrEmpty(Model.Immunities) ? Model.Immunities.Split(',').ToList() : new System.Collections.Generic.List<string>();
            monster.DamageVulnerabilities = !String.IsNullOrEmpty(Model.Vulnerabilities) ? Model.Vulnerabilities.Split(',').ToList() : new System.Collections.Generic.List<string>();
            monster.ConditionImmunities = !String.IsNullOrEmpty(Model.ConditionImmunities) ? Model.ConditionImmunities.Split(',').ToList() : new System.Collections.Generic.List<string>();
            monster.MonsterSkills = Model.Skills;
            monster.Languages = !String.IsNullOrEmpty(Model.Languages) ? Model.Languages.Split(',').ToList() : new System.Collections.Generic.List<string>();
            monster.MonsterSkills = Model.Skills;

            // Only a new monster is added; an edited one is already in the adventure's list and
            // was changed in place above.
            if (!Model.IsEditing)
                controller.AddMonster(monster);
            AlertService.ShowToast(String.Format("Monster {0} Saved!",monster.Name));
            if (Model.IsEditing)
            {
                // Replacements are collected and applied after the inner loop, so
                // encounter.Monsters is not changed while it is being enumerated.
                var newMonsters = new System.Collections.Generic.List<Combatant>();
                var removeMonsters = new System.Collections.Generic.List<Combatant>();
                foreach (var encounter in AdventureController.GetInstance().CurrentAdventure.Encounters)
                {
                    foreach (var enMon in encounter.Monsters)
                    {
                        // Matching uses the name before the save, so a renamed monster's copies
                        // are renamed too.
                        if (enMon.Name != oldName)
                            continue;
                        // The clone takes the place of the old entry and carries over its Qty; an
                        // entry with Qty 3 is replaced by a clone with Qty 3.
                        var newMon = monster.CloneMonster(false);
                        newMon.Qty = enMon.Qty;
                        removeMonsters.Add(enMon);
                        newMonsters.Add(newMon);

                    }
                    foreach (var remove in removeMonsters)
                    {
                        encounter.Monsters.Remove(remove);
                    }
                    foreach (var add in newMonsters)
                    {
                        encounter.Monsters.Add(add);
                    }
                    // Clearing makes each encounter start with empty lists; otherwise entries
                    // gathered for earlier encounters would be removed from and added to later
                    // ones.
                    removeMonsters.Clear();
                    newMonsters.Clear();
                }
            }

            // The save runs after the encounter updates, so they are included, for both new and
            // edited monsters.
            AdventureController.GetInstance().SaveCurrentAdventure();
            Model.Close();
        }

        private bool isValid()
        {
            // Only the name is checked; every other field is copied as it is.
            if (String.IsNullOrEmpty(Model.Name))
            {
                Model.ErrorMessage = "Monster Name cannot be empty.";
                return false;
            }
            
            return true;
        }

    }
}
