/*
 * Lists the trackers of one combatant chosen by id. It also publishes that combatant through the
 * player or monster controller, which the maintenance screen and the save command both read. Init
 * looks for the id among the adventure's players, then its monsters, then the active battle's
 * combatants. If there is no match, nothing is set and Trackables stays null. Close clears both
 * controller selections.
 */
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using MvvmCross.Core.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace DND5E.Core.ViewModels.Players
{
    public class TrackablesListViewModel : ViewModelBase
    {
        /// <summary>
        /// This is the same collection instance as Combatant.Trackers, so trackers added by the
        /// save command appear in the list.
        /// </summary>
        ObservableCollection<BasicInformation> _trackers;

        public ICommand Close
        {
            // A new command is built on each read.
            get { return new MvxCommand(onClose); }
            
        }

        private void onClose()
        {
            // Both selections are cleared so a screen opened later does not act on this combatant.
            PlayerController.GetInstance().CurrentPlayer = null;
            MonsterController.GetInstance().CurrentMonster = null;
            base.Close(this);
        }

        public ICommand AddCommand
        {
            get
            {
                // The maintenance screen is opened with no parameters and relies on the controller
                // selection made in Init.
                return new MvxCommand(() => { base.ShowViewModel<TrackablesMaintenanceViewModel>(); });
            }
        }

        public TrackablesListViewModel()
        {
        }

        public TrackablesListViewModel(Guid id)
        {
            Init(id);
        }

        public void Init(Guid id)
        {
            var adventureCtrl = AdventureController.GetInstance();
            // The first match wins, so an id found among the players is never looked up among the
            // monsters or the battle's combatants.
            Combatant combatant = adventureCtrl.CurrentAdventure.Players.FirstOrDefault(x => x.Id == id) ??
                                  adventureCtrl.CurrentAdventure.Monsters.FirstOrDefault(x => x.Id == id) ??
                                  adventureCtrl.CurrentAdventure.ActiveBattle.Combatants.FirstOrDefault(x => x.Id == id);
            if (combatant == null) return;

            Combatant = combatant;
            // Init writes the field directly, so no change notification is raised for Trackables.
            _trackers = Combatant.Trackers;
            // The player is cleared first, since the maintenance screen looks at the player before
            // the monster and the back key leaves a list without Close.
            PlayerController.GetInstance().CurrentPlayer = null;
            // Any type other than Player goes to the monster controller.
            if (combatant.Type == Combatant.CombatantType.Player)
            {
                PlayerController.GetInstance().CurrentPlayer = combatant;
            }
            else
            {
                MonsterController.GetInstance().CurrentMonster = combatant;
            }
        }

        public string Title
        {
            get
            {
                return "Trackables";
            }
        }

        public Combatant Combatant
        {
            get;
            set;
        }

        /// <summary>
        /// Assigning through this setter replaces the collection and notifies bindings.
        /// </summary>
        public ObservableCollection<BasicInformation> Trackables
        {
            get
            {
                return _trackers;
            }
            set
            {
                _trackers = value;
                RaisePropertyChanged(() => Trackables);
            }
        }
    }
}
