/*
 * Shows the actions of one combatant in the current adventure, found by its Guid. Init records
 * that combatant as the current player or monster. SaveActionCommand later reads that record to
 * find the owner of a new action, and Close clears both records. AddCommand opens the action type
 * chooser.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using SQLite;
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using MvvmCross.Plugins.Sqlite;
using DND5E.Core.Controllers;
using Action = DND5E.Core.Models.Action;
using DND5E.Core.Models;
#pragma warning disable 618

namespace DND5E.Core.ViewModels.Actions
{
	public class ActionsListViewModel : ViewModelBase
	{
		#region instance fields

		private ObservableCollection<Action> _actions;

		#endregion instance fields

		#region Close

		public ICommand Close => new MvxCommand(onClose);

		/// <summary>
		/// Both records are cleared so a later save cannot attach an action to this combatant.
		/// </summary>
		private void onClose()
		{
			PlayerController.GetInstance().CurrentPlayer = null;
			MonsterController.GetInstance().CurrentMonster = null;

			base.Close(this);
		}

		#endregion Close

		public ICommand AddCommand
		{
			get
			{
				return new MvxCommand(() => {
					base.ShowViewModel<ActionsTypeSelectionViewModel>();
				});
			}
		}

		#region Constructor

		/// <summary>
		/// Combatant stays null until Init runs, and Title throws if it is read before then.
		/// </summary>
		public ActionsListViewModel() { }

		public ActionsListViewModel(System.Guid id)
		{
			Init(id);
		}

		public void Init(System.Guid id)
		{
			var controller = AdventureController.GetInstance();

			// Players are searched before monsters. If the Guid matches neither, the method
			// returns and leaves Combatant unset.
			var combatant = controller.CurrentAdventure.Players.FirstOrDefault(x => x.Id == id) ?? controller.CurrentAdventure.Monsters.FirstOrDefault(x => x.Id == id);

			if (combatant == null)
				return;

			Combatant = combatant;
			// Actions and Combatant.Actions are the same collection, so a delete made through
			// Combatant also appears in the bound list.
			_actions = Combatant.Actions;

			// Records the owner so SaveActionCommand knows which combatant to add new actions to.
			// The player is cleared first: the back key leaves a list without Close.
			PlayerController.GetInstance().CurrentPlayer = null;
			if (combatant.Type == Combatant.CombatantType.Player)
			{
				PlayerController.GetInstance().CurrentPlayer = combatant;
			}
			else
			{
				// In this branch the player record stays null, so the save command falls back to
				// this monster.
				MonsterController.GetInstance().CurrentMonster = combatant;
			}
		}

		#endregion Constructor

		#region Model

		public string Title => $"{Combatant.Name}'s Actions";

		public ObservableCollection<Action> Actions
		{
			get => _actions;
			set
			{
				_actions = value;
				RaisePropertyChanged(() => Actions);
			}
		}

		#endregion Model

		#region Timeline Model

		public Combatant Combatant
		{
			get; set;
		}

		#endregion Timeline Model

		public void DeleteAction(Action action)
		{
			// Changes only the collection held in memory. This method does not save the adventure.
			Combatant.Actions.Remove(action);
			AlertService.ShowToast("Action Deleted!");
		}

	}
}
