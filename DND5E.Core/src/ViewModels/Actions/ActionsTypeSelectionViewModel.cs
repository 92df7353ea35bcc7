/*
 * Offers three ways to add an action: from a weapon, from a spell, or as a custom action. Each
 * command is created once and then cached. When run, each one closes this chooser and then opens
 * the matching screen.
 */
using DND5E.Core.Controllers;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Sqlite;
using DND5E.Core.Models;
using System.Windows.Input;

namespace DND5E.Core.ViewModels.Actions
{
	public class ActionsTypeSelectionViewModel : ViewModelBase
	{
		public ICommand Close => new MvxCommand(() => base.Close(this));

		private ICommand _fromWeaponCommand;

		public ICommand FromWeaponCommand
		{
			get
			{
				// Later reads return the same instance, unlike Close, which builds a new command
				// on every read.
				_fromWeaponCommand = _fromWeaponCommand ?? new MvxCommand(showWeaponView);
				return _fromWeaponCommand;
			}
		}

		private void showWeaponView()
		{
			base.Close(this);
			ShowViewModel<ActionFromWeaponViewModel>();
		}

		private ICommand _fromSpellCommand;

		public ICommand FromSpellCommand
		{
			get
			{
				_fromSpellCommand = _fromSpellCommand ?? new MvxCommand(showSpellView);
				return _fromSpellCommand;
			}
		}

		private void showSpellView()
		{
			base.Close(this);
			ShowViewModel<ActionFromSpellViewModel>();
		}

		private ICommand _fromCustomCommand;

		public ICommand FromCustomCommand
		{
			get
			{
				_fromCustomCommand = _fromCustomCommand ?? new MvxCommand(showCustomView);
				return _fromCustomCommand;
			}
		}

		private void showCustomView()
		{
			base.Close(this);
			// The custom screen is the maintenance view, and SaveActionCommand saves its result.
			ShowViewModel<ActionMaintenanceViewModel>();
		}
	}
}
