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
		public override bool CanExecute(object parameter)
		{
			return true;
		}

		public override void Execute(object parameter)
		{
			if (!isValid())
			{
				return;
			}

			// The player takes precedence; a monster is used only when no current player is set.
			// If neither is set, Combatant is null and the code below throws.
			var Combatant = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;

			// When editing, the action is matched by UniqueId, not Id, because Id is overwritten
			// from the model below.
			var Action = Model.IsEditing ?
										Combatant.Actions.FirstOrDefault(x => x.UniqueId == Model.UniqueId) :
										new Action(Combatant.Id);

			Action.Id = Model.Id;
			Action.Title = Model.Title;
			Action.SubTitle = Model.SubTitle;
			Action.FullDescription = Model.FullDescription;
			Action.Range = Model.Range;
			Action.ToHit = Model.ToHit;
			Action.Damage = Model.Damage;
			Action.DamageType = Model.DamageType;
			Action.IsMagic = Model.IsMagic;
			Action.Target = Model.Target;
			Action.Recharge = Model.Recharge;
			Action.SaveDc = Model.SaveDc;
			Action.SaveAttribute = Model.SaveAttribute;
			Action.SaveSuccess = Model.SaveSuccess;
			Action.SaveFail = Model.SaveFail;
			Action.Script = Model.Script;

			// Only new actions are added; an edited one is already in the combatant's list and was
			// changed in place.
			if (!Model.IsEditing)
			{
				AlertService.ShowToast($"Custom Action {Action.Title} added to {Combatant.Name}!");
				Combatant.Actions.Add(Action);
			}
			else
			{
				AlertService.ShowToast($"Custom Action {Action.Title} updated for {Combatant.Name}!");
			}

			// Persisted before closing, so the change is saved whether it was an add or an edit.
			AdventureController.GetInstance().SaveCurrentAdventure();
			Model.Close();
		}

		private bool isValid()
		{
			// The title is the only field checked; all other fields may be empty.
			if (string.IsNullOrEmpty(Model.Title))
			{
				AlertService.ShowToast("Action Title cannot be empty.");
				return false;
			}
			return true;
		}
	}
}
