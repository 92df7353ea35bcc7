/*
 * Saves the form of a TrackablesMaintenanceViewModel into the current combatant's trackers. It
 * checks the name, then either updates the matching tracker or adds a new one. After that it
 * persists the current adventure and closes the form. Model must be set before Execute runs.
 */
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using DND5E.Core.ViewModels.Adventures;
using DND5E.Core.ViewModels.Players;
using Mvx = MvvmCross.Platform.Mvx;
using System.Linq;

namespace DND5E.Core.ViewModels.Players.Commands
{
    public class SaveTrackerCommand : ViewModelCommandBase<TrackablesMaintenanceViewModel>
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            if (!isValid()) return;
            // The player is checked before the monster, so the monster is used only when no player
            // is selected.
            var combatant = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;
            // In edit mode the tracker is found by the form's UniqueId; in add mode a fresh
            // BasicInformation is built instead.
            var tracker = Model.IsEditing ? combatant.Trackers.FirstOrDefault(x => x.UniqueId == Model.UniqueId) : new BasicInformation(false);
            tracker.Name = Model.Name;
            tracker.Description = Model.Description;
            tracker.IsTracker = true;
            if(!Model.IsEditing)
            {
                AlertService.ShowToast($"Tracker {tracker.Name} added to {combatant.Name}!");
                combatant.Trackers.Add(tracker);
            }
            else
            {
                AlertService.ShowToast($"Tracker {tracker.Name} updated for {combatant.Name}!");
            }
            // This runs after a new tracker is added, so the saved adventure includes it.
            AdventureController.GetInstance().SaveCurrentAdventure();
            Model.Close.Execute(null);
        }

        /// <summary>
        /// Only Name is checked, and null counts as empty; a failure shows a toast and returns
        /// before anything is changed.
        /// </summary>
        bool isValid()
        {

            if (string.IsNullOrEmpty(Model.Name))
            {
                AlertService.ShowToast("ERROR: Trackable Name cannot be empty.");
                return false;
            }
            return true;
        }
    }
}
