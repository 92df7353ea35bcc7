/*
 * Saves the action form either as a new action or over an existing one, for whichever combatant
 * the action list recorded. The title is the only field checked. All form values are copied onto
 * the action, the whole current adventure is saved, and the form is closed.
 */
using System.Linq;
using DND5E.Core.Controllers;
using Action = DND5E.Core.Models.Action;
using DND5E.Core.Models;
using DND5E.Core.Services;
using Combatant = DND5E.Core.Models.Combatant;

namespace DND5E.Core.ViewModels.Actions.Commands
{
	public class SaveActionCommand :
			ViewModelCommandBase<ActionMaintenanceViewModel>

	{
		/// <summary>
		/// Always enabled; validation happens inside Execute and reports problems with a toast.
		/// </summary>
		public override bool CanExecute(object parameter)
		{
			return true;
		}

		public override void Execute(object parameter)
		{
			// An empty or null title stops the save, leaving the combatant and the adventure
			// unchanged.
			if (!isValid())
			{
				return;
			}

			// The player takes precedence; a monster is used only when no current player is set.
			// If neither is set, combatant is null and the code below throws.
			var combatant = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;

			// When editing, the action is looked up by UniqueId in the owner's list, and
			// FirstOrDefault gives null if nothing matches. A new action is given the owner's Id.
			var action = Model.IsEditing ?
										combatant.Actions.FirstOrDefault(x => x.UniqueId == Model.UniqueId) :
										new Action(combatant.Id);

			// The same values are copied in both modes, so an edited action is changed in place
			// within the owner's collection.
			action.Id = Model.Id;
			action.Title = Model.Title;
			action.SubTitle = Model.SubTitle;
			action.FullDescription = Model.FullDescription;
			action.Range = Model.Range;
			action.ToHit = Model.ToHit;
			action.Damage = Model.Damage;
			action.DamageType = Model.DamageType;
			action.IsMagic = Model.IsMagic;
			action.Target = Model.Target;
			action.Recharge = Model.Recharge;
			action.SaveDc = Model.SaveDc;
			action.SaveAttribute = Model.SaveAttribute;
			action.SaveSuccess = Model.SaveSuccess;
			action.SaveFail = Model.SaveFail;
			action.Script = Model.Script;

			// Only new actions are added here; an edited action is already in the collection.
			if (!Model.IsEditing)
			{
				AlertService.ShowToast($"Custom Action {action.Title} added to {combatant.Name}!");
				combatant.Actions.Add(action);
			}
			else
			{
				AlertService.ShowToast($"Custom Action {action.Title} updated for {combatant.Name}!");
			}

			// Runs after both paths, so adds and edits are both saved before the form closes.
			AdventureController.GetInstance().SaveCurrentAdventure();
			Model.Close();
		}

		private bool isValid()
		{
			if (string.IsNullOrEmpty(Model.Title))
			{
				AlertService.ShowToast("Action Title cannot be empty.");
				return false;
			}
			return true;
		}
	}
}
