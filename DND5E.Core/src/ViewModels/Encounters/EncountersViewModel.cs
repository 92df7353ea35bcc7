/*
 * Lists the encounters of the adventure the adventure controller currently holds, and opens the
 * maintenance screen for a new one. CurrentAdventure is read from the controller on every access,
 * so the list follows whichever adventure is loaded.
 */
using System.Collections.ObjectModel;
using MvvmCross.Core.ViewModels;
using DND5E.Core.Controllers;
using DND5E.Core.Data;
using DND5E.Core.ViewModels.Encounters.Commands;
using System.Windows.Input;
using DND5E.Core.Models;

namespace DND5E.Core.ViewModels.Encounters
{
	public class EncountersViewModel : ViewModelBase
	{
		private Adventure _currentAdventure;
		private string _errorMessage;
		private ObservableCollection<Encounter> _encounters;

		public EncountersViewModel()
		{
			_encounters = new ObservableCollection<Encounter>();
		}

		public string Title
		{
			get { return "Encounters"; }
		}

		public Adventure CurrentAdventure
		{
			get { return AdventureController.GetInstance().CurrentAdventure; }
			set
			{
				_currentAdventure = value;
				RaisePropertyChanged(() => AdventureName);
			}
		}

		public string AdventureName
		{
			get { return CurrentAdventure.Title; }
		}

		public ICommand AddEncounterCommand
		{
			get
			{
				return new MvxCommand( () => ShowViewModel<EncounterMaintenanceViewModel>());
			}
		}

		public ObservableCollection<Encounter> Encounters
		{
			// Without a loaded adventure, a new empty collection is returned and not stored.
			get { return CurrentAdventure == null ? new ObservableCollection<Encounter>() : CurrentAdventure.Encounters; }
			set
			{
				CurrentAdventure.Encounters = value;
				RaisePropertyChanged(() => Encounters);
			}
		}

		public string ErrorMessage
		{
			get{return _errorMessage;}
			set
			{
				_errorMessage = value;
				RaisePropertyChanged(() => ErrorMessage);
			}
		}

		/// <summary>
		/// Reassigning Encounters and CurrentAdventure raises change notifications for Encounters
		/// and AdventureName, so the view rereads them; nothing happens when no adventure is
		/// loaded.
		/// </summary>
		public void EnsureDataIsCurrent()
		{
			if (CurrentAdventure == null)
			{
				return;
			}
			Encounters = CurrentAdventure.Encounters;
			CurrentAdventure = CurrentAdventure;
		}
        public void RaiseAll()
        {
            this.RaiseAllPropertiesChanged();
        }
	}
}
