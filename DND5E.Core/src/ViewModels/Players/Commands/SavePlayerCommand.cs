/*
 * Runs when the player form is saved: a blank name stops it with an error on the form, otherwise
 * it takes the player with the form's Id when editing or a new player when adding. It copies each
 * form field onto that combatant, resolving race, subrace and class through the data service, and
 * keeps current hit points within the new maximum. A new player is added to the adventure before
 * SaveCurrentAdventure runs, so it is in the saved file, and the form is closed last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using DND5E.Core.Services;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels.Players.Commands
{
    /// <summary>
    /// Saves the player being added or edited, then the adventure.
    /// </summary>
    public class SavePlayerCommand : ViewModelCommandBase<PlayerMaintenanceViewModel>
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            if (!isValid())
            {
                return;
            }
            var controller = AdventureController.GetInstance();
            var dataService = Mvx.Resolve<IDataService>();
            // First throws when no player has the form's Id, so editing needs the player to still
            // be in the adventure.
            var player = Model.IsEditing
                ? controller.CurrentAdventure.Players.First(x => x.Id == Model.Id)
                : new Combatant(Mvx.Resolve<PlayersViewModel>());

            player.Type = Combatant.CombatantType.Player;
            player.Name = Model.Name;
            player.PlayerName = Model.PlayerName;
            // The file writer needs a Race; one the database lacks is kept as the player has it.
            player.Race = dataService.GetRaces().FirstOrDefault(x => x.Name == Model.SelectedRace) ?? player.Race ?? new Race { Name = Model.SelectedRace };
            // The subrace is only looked up again when the choice changed; a choice not among the
            // form's subraces clears it.
            if (Model.SelectedSubrace != player.Subrace?.Name)
                player.Subrace = Model.Subraces.Contains(Model.SelectedSubrace) ? dataService.GetSubrace(Model.SelectedSubrace) : null;
            // A player of several classes keeps them while the first class stays the same.
            var chosenClass = dataService.GetClasses().FirstOrDefault(x => x.Name == Model.SelectedClass);
            if (chosenClass != null && chosenClass.Name != player.Classes.FirstOrDefault()?.Name)
                player.Classes = new List<Class> { chosenClass };
            // The form has one level field, so it only sets the class level when there is exactly
            // one class; a player with several keeps each class's level.
            if (player.Classes.Count == 1)
                player.Classes[0].Level = Model.Level;
            player.Level = Model.Level.ToString();
            player.Alignment = Model.Alignment;
            player.Strength = Model.SelectedStrength;
            player.Dexterity = Model.SelectedDexterity;
            player.Constitution = Model.SelectedConstitution;
            player.Intelligence = Model.SelectedIntelligence;
            player.Wisdom = Model.SelectedWisdom;
            player.Charisma = Model.SelectedCharisma;
            player.MaxHitPoints = Model.MaxHitPoints;
            // A new player starts at full health; an edited one keeps current hit points unless
            // the new maximum is lower, so 30 current with a maximum lowered to 25 becomes 25.
            if (!Model.IsEditing || player.CurrentHp > player.MaxHitPoints)
                player.CurrentHp = player.MaxHitPoints;
            player.ArmorClass = Model.ArmorClass;
            player.Speed = Model.Speed;
            player.Senses = Model.Senses;
            player.Languages = toList(Model.Languages);
            player.ProficiencyBonus = Model.ProficiencyBonus;
            player.InitiativeBonus = Model.InitiativeBonus;
            player.PassivePerception = Model.PassivePerception;
            player.SpellAttribute = Model.SelectedSpellStat;
            player.CriticalDice = Model.CriticalDice;
            player.ImageUrl = Model.ImageUrl;
            // The resistances are trimmed by toList and joined again, since
            // SetDamageResistancesFromStrings splits without trimming.
            player.SetDamageResistancesFromStrings(string.Join(",", toList(Model.DamageResistances)));
            player.DamageImmunities = toList(Model.Immunities);
            player.DamageVulnerabilities = toList(Model.Vulnerabilities);
            player.ConditionImmunities = toList(Model.ConditionImmunities);

            // When editing, the player is already in the adventure's list and is changed in place.
            if (!Model.IsEditing)
                controller.AddPlayer(player);
            AlertService.ShowToast(String.Format("Player {0} Saved!", player.Name));
            controller.SaveCurrentAdventure();
            Model.Close();
        }

        /// <summary>
        /// "fire, cold" gives "fire" and "cold": entries are trimmed and empty ones dropped.
        /// </summary>
        private static List<string> toList(string values)
        {
            return String.IsNullOrEmpty(values)
                ? new List<string>()
                : values.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
        }

        /// <summary>
        /// Only the name is checked; ErrorMessage is set on the form so the screen can show why
        /// nothing was saved.
        /// </summary>
        private bool isValid()
        {
            if (String.IsNullOrWhiteSpace(Model.Name))
            {
                Model.ErrorMessage = "Player Name cannot be empty.";
                return false;
            }

            return true;
        }
    }
}
