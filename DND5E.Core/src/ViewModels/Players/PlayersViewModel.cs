/*
 * Shows the open adventure's players, read on each access from the shared AdventureController
 * instance, and offers navigation to add a new player or to bring one in from another adventure.
 * Because nothing is cached, callers re-raise the adventure name and the player list after the
 * adventure changes, so bound views read them again.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Players
{
    public class PlayersViewModel : ViewModelBase
    {
        private string _errorMessage;

        /// <summary>
        /// Each read of this property builds a new command object, and running it only navigates.
        /// </summary>
        public ICommand AddPlayerCommand => new MvxCommand(() =>
        {
            ShowViewModel<PlayerMaintenanceViewModel>();
        });

        public ICommand AddPlayerFromAdventureCommand => new MvxCommand(() =>
        {
            ShowViewModel<PlayerFromOtherAdventureViewModel>();
        });

        public string Title => "Players";

        public Adventure CurrentAdventure => AdventureController.GetInstance().CurrentAdventure;

        public string AdventureName => CurrentAdventure?.Title;

        /// <summary>
        /// The open adventure's own collection; an empty one while no adventure is open.
        /// </summary>
        public ObservableCollection<Combatant> Players => CurrentAdventure?.Players ?? new ObservableCollection<Combatant>();

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                // Raised even when the value is unchanged, so bindings refresh on every
                // assignment.
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Raises the changes only, after the adventure was opened or changed elsewhere.
        /// </summary>
        public void EnsureDataIsCurrent()
        {
            RaisePropertyChanged(() => AdventureName);
            RaisePropertyChanged(() => Players);
        }
    }
}
