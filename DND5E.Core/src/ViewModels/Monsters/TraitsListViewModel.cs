/*
 * Lists the traits of one player or monster of the current adventure, found by Guid in Init, with
 * players searched first. Init also makes that combatant the current player or current monster on
 * the matching controller. TraitMaintenanceViewModel and SaveTraitCommand read that combatant when
 * a trait is added or edited. Traits holds the combatant's own collection, so a trait saved there
 * is in this collection too. Closing clears both controllers.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using MvvmCross.Core.ViewModels;
using System.Windows.Input;

namespace DND5E.Core.ViewModels.Monsters
{
    public class TraitsListViewModel : ViewModelBase
    {
        private ObservableCollection<BasicInformation> _traits;

        public ICommand Close { get { return new MvxCommand(onClose); } }
        void onClose()
        {
            // Clearing the current player and monster stops later screens from acting on them.
            PlayerController.GetInstance().CurrentPlayer = null;
            MonsterController.GetInstance().CurrentMonster = null;
            Close(this);
        }

        public ICommand AddCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<TraitMaintenanceViewModel>());
            }
        }

        public TraitsListViewModel()
        {
        }

        public TraitsListViewModel(Guid id)
        {
            Init(id);
        }

        public void Init(Guid id)
        {
            var controller = AdventureController.GetInstance();
            Combatant combatant = controller.CurrentAdventure.Players.FirstOrDefault(x => x.Id == id) ??
                controller.CurrentAdventure.Monsters.FirstOrDefault(x => x.Id == id);
            // With no match nothing is set, and both controllers keep their current player and
            // monster.
            if (combatant == null)
                return;
            Combatant = combatant;

            _traits = Combatant.Traits;
            // The player is cleared first: the back key leaves a list without Close.
            PlayerController.GetInstance().CurrentPlayer = null;
            // Readers pick CurrentPlayer before CurrentMonster, so a monster is only used while
            // the player is null. An older CurrentMonster is left in place but is ignored while a
            // player is set.
            if (combatant.Type == Combatant.CombatantType.Player)
                PlayerController.GetInstance().CurrentPlayer = combatant;
            else
                MonsterController.GetInstance().CurrentMonster = combatant;
        }




        /// <summary>
        /// Needs Combatant to be set, which only a successful Init does.
        /// </summary>
        public string Title { get { return string.Format("{0}'s Traits", Combatant.Name); } }

        public ObservableCollection<BasicInformation> Traits
        {
            get
            {
                return _traits;
            }
            set
            {
                _traits = value;
                RaisePropertyChanged(() => Traits);
            }
        }
        public Combatant Combatant { get; set; }
    }
}
