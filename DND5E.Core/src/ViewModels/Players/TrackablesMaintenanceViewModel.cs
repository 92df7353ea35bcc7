/*
 * Backs the add and edit form for a single tracker. Construction wires the SaveTrackerCommand back
 * to this instance. Init switches to edit mode only when the current combatant, player first and
 * then monster, already has a tracker with that id, and copies its name and description into the
 * bound properties. Otherwise the form stays in add mode and keeps the id. Closing writes nothing
 * back.
 */
using DND5E.Core.ViewModels.Adventures;
using DND5E.Core.ViewModels.Players.Commands;
using DND5E.Core.Models;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using DND5E.Core.Controllers;

namespace DND5E.Core.ViewModels.Players
{
    public class TrackablesMaintenanceViewModel :ViewModelBase
    {
        string _name;
        string _desc;
        
        public int Id;
        public SaveTrackerCommand SaveCommand
        {
            get;
            private set;
        }

        public ICommand Close
        {
            get
            {
                return new MvxCommand(onClose);
            }
        }
        
        public TrackablesMaintenanceViewModel(SaveTrackerCommand saveCommand)
        {
            SaveCommand = saveCommand;
            // SaveTrackerCommand reads all of its values through Model, so this link must exist
            // before it executes.
            SaveCommand.Model = this;
        }

        public TrackablesMaintenanceViewModel(Guid id)
        {
            // The command is resolved from the Mvx container.
            SaveCommand = Mvx.Resolve<SaveTrackerCommand>();
            SaveCommand.Model = this;
            Init(id);
        }

        public void Init(Guid id)
        {
            UniqueId = id;
            // This needs a combatant already published, such as by TrackablesListViewModel.Init.
            var combatant = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;
            var tracker = combatant.Trackers.FirstOrDefault(x => x.UniqueId == id);
            // An id with no matching tracker leaves IsEditing false, so saving adds a new tracker.
            if (tracker == null) return;

            // SaveTrackerCommand uses this flag to choose between looking up the tracker and
            // creating one.
            IsEditing = true;
            Name = tracker.Name;
            Description = tracker.Description;
        }

        public string Title
        {
            get
            {
                return "Trackable Maintances";
            }
        }

        public bool IsEditing
        {
            get;
            set;
        }

        public Guid UniqueId
        {
            get;
            set;
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string Description
        {
            get
            {
                return _desc;
            }
            set
            {
                _desc = value;
                RaisePropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// Edits are only stored through SaveCommand, so closing here discards them.
        /// </summary>
        void onClose()
        {
            base.Close(this);
        }

        
    }
}
