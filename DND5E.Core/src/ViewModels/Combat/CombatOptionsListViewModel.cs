/*
 * A combat options menu whose commands each open one sub-screen with ShowViewModel and pass no
 * arguments. The damage and conditions screens fetch the active battle from AdventureController
 * themselves. Every command property builds a new MvxCommand on each get.
 */
using System.Windows.Input;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Combat
{
	public class CombatOptionsListViewModel : ViewModelBase
	{

		/// <summary>
		/// Set from the constructor argument.
		/// </summary>
		private readonly BattleViewModel _battleViewModel;

		public ICommand Close
		{
			get
			{
				return new MvxCommand(() =>
				{
					// Closes without the web session update that the damage and conditions screens
					// do.
					base.Close(this);
				});
			}
		}

		public ICommand OnConfigureCombatants
		{
			get
			{
				return new MvxCommand(() =>
				{
					ShowViewModel<CombatConfigureCombatantsViewModel>();
				});
			}
		}
		
		public ICommand OnDamageAndHealing
		{
			get
			{
				return new MvxCommand(() =>
				{
					ShowViewModel<CombatDamageHealingViewModel>();
				});
			}
		}

		public ICommand OnConditions
		{
			get
			{
				return new MvxCommand(() =>
				{
					ShowViewModel<CombatConditionsViewModel>();
				});
			}
		}

		public ICommand OnAddMonster
		{
			get
			{
				return new MvxCommand(() =>
				{
					ShowViewModel<CombatAddMonsterViewModel>();
				});
			}
		}

		public CombatOptionsListViewModel(BattleViewModel combatViewModel)
		{
			_battleViewModel = combatViewModel;
		}

		public string Title => "Combat Options";
	}
}
