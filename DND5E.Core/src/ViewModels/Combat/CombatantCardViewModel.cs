/*
 * Looks up a combatant id through the adventure controller's current adventure and exposes the
 * result for binding, with Title taken from the combatant's name. Init runs from the id
 * constructor or can be called directly, and it must run before Title is read, because the
 * parameterless constructor leaves Combatant null.
 */
using System;
using System.Linq;
using DND5E.Core.Models;
using MvvmCross.Core.ViewModels;
using System.Windows.Input;
using DND5E.Core.Controllers;

namespace DND5E.Core.ViewModels.Combat
{
    /// <summary>
    /// Shows one combatant's card, found by id among the party first, then the adventure's
    /// monsters, then the running battle.
    /// </summary>
    public class CombatantCardViewModel : ViewModelBase
    {
        private Combatant _combatant;

		public ICommand Close
		{
			get
			{
				// Each read of Close builds a new command instance.
				return new MvxCommand(() => base.Close(this));
			}
			
		}

        public CombatantCardViewModel() {}

        public CombatantCardViewModel(Guid id)
        {
            Init(id);
        }

        public void Init(Guid id)
        {
            AdventureController controller = DND5E.Core.Controllers.AdventureController.GetInstance();
            // Each later lookup runs only when the earlier ones return null. With no active
            // battle, the last step gives null instead of throwing.
            Combatant combatant = controller.CurrentAdventure.Players.FirstOrDefault(x => x.Id == id) ?? controller.CurrentAdventure.Monsters.FirstOrDefault(x => x.Id == id)
                ?? controller.CurrentAdventure.ActiveBattle?.Combatants.FirstOrDefault(x => x.Id == id);

            // When no combatant matches, the view is asked to close.
            if (combatant == null)
            {
                base.Close(this);
                return;
            }

            Combatant = combatant;
        }

        public string Title
        {
            get
            {
                return Combatant.Name;
            }
        }

        public Combatant Combatant
        {
            get { return _combatant; }
            set
            {
                _combatant = value;
                RaisePropertyChanged(() => Combatant);
            }
        }
    }
}
