/*
 * Lets the user configure the active battle's combatants and clears the configuration selection
 * when the view closes. The combatant list is read from and written back to the battle that the
 * adventure controller holds at construction. Closing resets every combatant's
 * IsSelectedForConfiguration flag, tells the adventure controller to update its web session, and
 * then closes the view.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Combat
{
    public class CombatConfigureCombatantsViewModel : ViewModelBase
    {
        private readonly Battle _battle;
        private Combatant _selectedCombatant;
        private IMvxCommand _close;

        public CombatConfigureCombatantsViewModel()
        {
            _battle = AdventureController.GetInstance().CurrentAdventure.ActiveBattle;
        }

        public string Title
        {
            get { return "Combatant Configuration"; }
        }

        /// <summary>
        /// The setter replaces the battle's own collection, not a copy held by this view model.
        /// </summary>
        public ObservableCollection<Combatant> Combatants
        {
            get { return _battle.Combatants; }
            set
            {
                _battle.Combatants = value;
                RaisePropertyChanged(() => Combatants);
            }
        }

        public Combatant SelectedCombatant
        {
            get { return _selectedCombatant; }
            set
            {
                if (Equals(value, _selectedCombatant)) return;
                _selectedCombatant = value;
                RaisePropertyChanged(() => SelectedCombatant);
            }
        }

        public System.Windows.Input.ICommand Select
        {
            get { return new MvxCommand(onSelect); }
        }

        private void onSelect()
        {

        }

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public IMvxCommand Close
        {
            get { return _close ?? (_close = new MvxCommand(close)); }
        }

        private void close()
        {
            // The flags are reset before UpdateWebSession runs, so the session is sent with no
            // combatant selected for configuration.
            foreach (var cbt in Combatants.Where(x=>x.IsSelectedForConfiguration))
            {
                cbt.IsSelectedForConfiguration = false;
            }

            AdventureController.GetInstance().UpdateWebSession();
            base.Close(this);
        }
    }
}
