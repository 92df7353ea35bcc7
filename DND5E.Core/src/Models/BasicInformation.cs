/*
 * Models a named trait or tracker on the current character and gives it edit, delete and reorder
 * commands. Each command finds the character as the current player, or the current monster when no
 * player is current. Delete acts on Traits or Trackers depending on the command used, while both
 * move commands reorder Traits only. The edit commands send UniqueId to the maintenance views so
 * those views can find this item.
 */
using System;
using DND5E.Core.Controllers;
using DND5E.Core.ViewModels.Monsters;
using DND5E.Core.ViewModels.Players;
using MvvmCross.Core.ViewModels;
using DND5E.Core.ViewModels;

namespace DND5E.Core.Models
{
    public class BasicInformation : ViewModelBase
    {
        public Guid UniqueId { get; set; }

        #region Backing Fields

        private IMvxCommand _deleteTraitCommand;
        private IMvxCommand _deleteTrackerCommand;
        private IMvxCommand _moveUpCommand;
        private IMvxCommand _moveDownCommand;
        #endregion

        /// <summary>
        /// isTracker marks the item as a tracker instead of a trait; it defaults to false. Each
        /// instance gets a new UniqueId.
        /// </summary>
        public BasicInformation(bool isTracker = false)
        {
            UniqueId = Guid.NewGuid();
            IsTracker = isTracker;
        }

        /// <summary>
        /// Id is a plain field separate from UniqueId, which is the key the edit views receive.
        /// </summary>
        public int Id;

        public string Name { get; set; }
        public string Description { get; set; }
        public string SpecialValue { get; set; }
        public bool IsSelected { get; set; }
        public int Value { get; set; }
        public bool IsTracker { get; set; }

        /// <summary>
        /// A new command is built on each get; UniqueId goes as the navigation parameter.
        /// </summary>
        public IMvxCommand EditTraitCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<TraitMaintenanceViewModel>(new
                {
                    id = UniqueId
                }));
            }
        }

        public IMvxCommand DeleteTraitCommand
        {
            // Cached on first use, so bindings keep one command instance.
            get { return _deleteTraitCommand = _deleteTraitCommand ?? new MvxCommand(deleteTrait); }
        }

        private void deleteTrait()
        {
            var currentChar = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;
            // Removes the item from Traits, whatever IsTracker holds.
            currentChar.Traits.Remove(this);
        }

        public IMvxCommand EditTrackerCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<TrackablesMaintenanceViewModel>(new
                {
                    id = UniqueId
                }));
            }
        }

        public IMvxCommand DeleteTrackerCommand
        {
            get { return _deleteTrackerCommand = _deleteTrackerCommand ?? new MvxCommand(deleteTracker); }
        }

        private void deleteTracker()
        {
            var currentChar = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;
            // Removes the item from Trackers, whatever IsTracker holds.
            currentChar.Trackers.Remove(this);
        }

        public IMvxCommand MoveUpCommand
        {
            get { return _moveUpCommand = _moveUpCommand ?? new MvxCommand(moveTraitUp); }
        }

        private void moveTraitUp()
        {
            var currentChar = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;

            var currentPos = currentChar.Traits.IndexOf(this);
            // The first trait cannot move up, so the command does nothing for it.
            if (currentPos == 0)
                return;

            var newPos = currentPos - 1;
            currentChar.Traits.Move(currentPos, newPos);
        }

        public IMvxCommand MoveDownCommand
        {
            get { return _moveDownCommand = _moveDownCommand ?? new MvxCommand(moveTraitDown); }
        }

        private void moveTraitDown()
        {
            var currentChar = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;

            var currentPos = currentChar.Traits.IndexOf(this);

            // The last trait cannot move down, so the command does nothing for it.
            if (currentPos == currentChar.Traits.Count - 1)
                return;

            var newPos = currentPos + 1;
            currentChar.Traits.Move(currentPos, newPos);
        }
    }
}
