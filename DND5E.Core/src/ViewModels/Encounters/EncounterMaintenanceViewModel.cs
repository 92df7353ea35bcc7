/*
 * Backs the form for adding or editing an encounter. Init looks up the id in the current
 * adventure: a match puts the form in editing mode with its values loaded, and otherwise a new
 * encounter is made. Either way the encounter becomes the adventure's current encounter. Xp and
 * Monsters read and write that encounter directly, while Name, Notes and Treasure stay on the form
 * until SaveEncounterCommand copies them over.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DND5E.Core.ViewModels.Encounters.Commands;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using DND5E.Core.Data;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels.Encounters
{
	public class EncounterMaintenanceViewModel : ViewModelBase
	{
		public Encounter CurrentEncounter;

		public EncounterMaintenanceViewModel(SaveEncounterCommand saveCommand)
		{
			SaveCommand = saveCommand;
			// Both constructors point the save command back at this form, which the command reads
			// when it runs.
			SaveCommand.Model = this;
		}

		public EncounterMaintenanceViewModel(Guid id)
		{
		    SaveCommand = Mvx.Resolve<SaveEncounterCommand>();
		    SaveCommand.Model = this;
			Init(id);
		}

	    public SaveEncounterCommand SaveCommand { get; set; }

		public void Init(Guid id)
		{
			AdventureController controller = AdventureController.GetInstance();
			var stored = controller.CurrentAdventure.Encounters.FirstOrDefault(x => x.Id == id);
			CurrentEncounter = stored ?? new Encounter(Mvx.Resolve<EncountersViewModel>());
			CurrentEncounter.Parent = this;
			// Editing mode follows whether the id was found, so a stored encounter is updated.
			if (stored != null)
			{
				IsEditing = true;
				Name = CurrentEncounter.Name;
				Xp = CurrentEncounter.Xp;
				Notes = CurrentEncounter.Notes;
				Treasure = CurrentEncounter.Treasure;
                Monsters = CurrentEncounter.Monsters;
			}
			// The form keeps the encounter's Id even for a new encounter, and the save command
			// matches on it when editing.
			Id = CurrentEncounter.Id;
			controller.CurrentAdventure.CurrentEncounter = CurrentEncounter;
		}

		public string Title
		{
			get { return "Encounter Maintenance"; }
		}

		public bool IsEditing { get; set; }

		public Guid Id { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// Xp and Monsters go through CurrentEncounter, so they cannot be read before Init has run.
		/// </summary>
		public int Xp
		{
			get { return CurrentEncounter.Xp; }
			set
			{
				CurrentEncounter.Xp = value;
				RaisePropertyChanged(() => Xp);
			}
		}

		public string Notes { get; set; }

		public string Treasure { get; set; }

		public ObservableCollection<Combatant> Monsters
		{
			get { return CurrentEncounter.Monsters; }
			set
			{
				CurrentEncounter.Monsters = value;
				RaisePropertyChanged(() => Monsters);
			}
		}

		public string ErrorMessage { get; set; }

		public ICommand Back
		{
			get
			{
				return new MvxCommand(() => Close(this));
			}
		}

		public ICommand ShowMonstersCommand
		{
			get
			{
				return new MvxCommand( () => this.ShowViewModel<EncounterMonstersViewModel>());
			}
		}
	}
}
