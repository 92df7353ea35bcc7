/*
 * A view model that holds the editable fields of one action belonging to the current player or
 * monster. Init fills the fields, either by copying an existing action (edit mode) or by setting
 * defaults (new action). The injected constructor leaves Init to the caller, while the Guid
 * constructor resolves its own dependencies and calls Init itself. The save command receives a
 * reference to this model so it can act on these fields.
 */
using System;
using System.Linq;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Actions.Commands;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels.Actions
{
	public class ActionMaintenanceViewModel : ViewModelBase
	{
		IDataService _dataService;

		public SaveActionCommand SaveCommand { get; set; }

		public Guid UniqueId { get; set; }

		public int Id { get; set; }

		public string Title { get; set; }

		public string SubTitle { get; set; }

		public int Recharge { get; set; }

		public bool Charged { get; set; }

		public int ToHit { get; set; }

		public string Range { get; set; }

		public string Target { get; set; }

		public string Damage { get; set; }

		public string DamageType { get; set; }

		public string FullDescription { get; set; }

		public int SaveDc { get; set; }

		public string SaveAttribute { get; set; }

		public string SaveSuccess { get; set; }

		public string SaveFail { get; set; }

		public string Script { get; set; }

		public bool IsHealing { get; set; }

		public bool IsSpell { get; set; }

		public string HitType { get; set; }

		public bool IsMagic { get; set; }

		public string ErrorMessage { get; set; }

		/// <summary>
		/// True only after Init finds an existing action; false for a new one.
		/// </summary>
		public bool IsEditing { get; set; }

		public string WindowTitle
		{
			get { return "Action Maintenance"; }
		}

		public System.Windows.Input.ICommand Close
		{
			// Each read of this property builds a new MvxCommand that closes this view model.
			get { return new MvxCommand(() => base.Close(this)); }
		}

		public ActionMaintenanceViewModel(SaveActionCommand saveCommand, IDataService dataService)
		{
			_dataService = dataService;
			SaveCommand = saveCommand;
			// Links the command back to this instance; without it the command would have no model
			// to act on.
			SaveCommand.Model = this;
		}

		/// <summary>
		/// Used when no container injects dependencies; resolves them itself and loads the action
		/// at once.
		/// </summary>
		public ActionMaintenanceViewModel(Guid id)
		{
			_dataService = Mvx.Resolve<IDataService>();
			SaveCommand = Mvx.Resolve<SaveActionCommand>();
			SaveCommand.Model = this;

			Init(id);
		}

		/// <summary>
		/// Loads the action with this id from the current player, or the current monster when there
		/// is no player; throws if neither is set.
		/// </summary>
		public void Init(Guid id)
		{
            // A current player takes precedence over a current monster.
            var combatant = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;
		    // If several actions share the id, the first one in the list is used.
		    var action = combatant.Actions.FirstOrDefault(x => x.UniqueId == id);

			// Unknown id means a new action: defaults are filled in, with target "one target" and
			// save attribute "None".
			if (action == null)
			{
				// Id and UniqueId are not touched here, so they keep whatever values they already
				// had.
				IsEditing = false;
				Title = "";
				SubTitle = "";
				FullDescription = "";
				Range = "";
				ToHit = 0;
				Damage = "";
				DamageType = "";
				IsMagic = false;
				Target = "one target";
				Recharge = 0;
				SaveDc = 0;
				SaveAttribute = "None";
				SaveSuccess = "";
				SaveFail = "";
				Script = "";
				return;
			}

			// IsSpell, IsHealing, HitType, Charged and ErrorMessage are not loaded from the action
			// in either path.
			IsEditing = true;
			Id = action.Id;
			Title = action.Title;
			SubTitle = action.SubTitle;
			FullDescription = action.FullDescription;
			Range = action.Range;
			ToHit = action.ToHit;
			Damage = action.Damage;
			DamageType = action.DamageType;
			IsMagic = action.IsMagic;
			Target = action.Target;
			Recharge = action.Recharge;
			SaveDc = action.SaveDc;
			SaveAttribute = action.SaveAttribute;
			SaveSuccess = action.SaveSuccess;
			SaveFail = action.SaveFail;
			Script = action.Script;
			UniqueId = action.UniqueId;		
		}
	}
}
