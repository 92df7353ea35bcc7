/*
 * Applies one amount, Value, as damage, healing or temporary hit points to the combatants the user
 * has marked. The mark is the IsSelectedForDamage flag on each Combatant of the active battle, and
 * SelectForDamage toggles it. Each action command walks every combatant and passes the marked ones
 * to a shared CombatAction. It then clears every flag, so each selection is used by one action
 * only. Close also clears the flags, updates the web session and closes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using DND5E.Core.Services;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.File;

namespace DND5E.Core.ViewModels.Combat
{
    public class CombatDamageHealingViewModel : ViewModelBase
    {
		private readonly Battle _battle;
		private int _value;
		private MvxCommand<Combatant> _itemSelectedCommand;
		/// <summary>
		/// Shared by all three action commands.
		/// </summary>
		private readonly CombatAction _actionHandler = new CombatAction();

	    public CombatDamageHealingViewModel()
	    {
		    _battle = AdventureController.GetInstance().CurrentAdventure.ActiveBattle;
		}

        /// <summary>
        /// Builds a new command on every get, unlike SelectForDamage, which is cached.
        /// </summary>
        public ICommand Close
        {
            get {
                return new MvxCommand(() =>
                {
                    // The flags live on the battle's own Combatant objects, so without this they
                    // would still be set when the screen is next opened.
                    foreach (var combatant in Combatants.Where(x => x.IsSelectedForDamage))
                    {
                        combatant.IsSelectedForDamage = false;
                    }
					AdventureController.GetInstance().UpdateWebSession();
				    base.Close(this);
                });
            }
        }

		public ICommand SelectForDamage
		{
			get
			{
				_itemSelectedCommand = _itemSelectedCommand ?? new MvxCommand<Combatant>(selectForDamage);
				return _itemSelectedCommand;
			}
		}

		/// <summary>
		/// Toggles, so tapping a combatant twice leaves it unmarked.
		/// </summary>
		private void selectForDamage(Combatant combatant)
		{
			combatant.IsSelectedForDamage = !combatant.IsSelectedForDamage;
		}

        public string Title => "Damage and Healing";

	    
		public MvxCommand HealSelected
		{
			get
			{
				return new MvxCommand(() =>
				{
					foreach (var combatant in Combatants)
					{
						if (combatant.IsSelectedForDamage)
						{
							// The same combatant is passed in the first and third positions.
							_actionHandler.HealDamage(combatant, Value, combatant, null);
						}
						// Runs for every combatant, marked or not.
						combatant.IsSelectedForDamage = false;
					}
				});
			}
		}

	    public MvxCommand DamageSelected
	    {
		    get
		    {
			    return new MvxCommand(() =>
			    {
				    for (var index = 0; index < Combatants.Count; index++)
				    {
					    var combatant = Combatants[index];
					    if (combatant.IsSelectedForDamage)
					    {
						    // Passes the damage type "generic" and three fixed flags along with
						    // Value.
						    _actionHandler.DealDamage(combatant, Value, combatant, null, "generic", true, true, false);
					    }
					    combatant.IsSelectedForDamage = false;
				    }
			    });
		    }
	    }

	    public MvxCommand AddTempToSelected
	    {
		    get {
			    return new MvxCommand(() =>
			    {
				    foreach (var combatant in Combatants)
				    {
					    if (combatant.IsSelectedForDamage)
					    {
						    _actionHandler.AddTempHp(combatant, Value, combatant, null);
					    }
					    combatant.IsSelectedForDamage = false;
				    }
			    });
		    }
	    }

		public ObservableCollection<Combatant> Combatants
	    {
		    get { return _battle.Combatants; }
		    set
		    {
			    _battle.Combatants = value;
			    RaisePropertyChanged(() => Combatants);
		    }
	    }

	    /// <summary>
	    /// The single amount used by the heal, damage and temporary hit point commands.
	    /// </summary>
	    public int Value
	    {
		    get { return _value; }
		    set
		    {
			    _value = value;
			    RaisePropertyChanged(() => Value);
		    }
	    }
	}
}
