/*
 * Saves the encounter maintenance form into the current adventure. Execute checks that a name was
 * entered, then either updates the stored encounter whose Id matches the form or builds a new one
 * and adds it. It copies the form's fields onto that encounter, shows a toast, saves the adventure
 * and closes the form. Model must be set before Execute, which both maintenance view model
 * constructors do.
 */
using System;
using System.Linq;
using MvvmCross.Core.ViewModels;
using DND5E.Core.Controllers;
using DND5E.Core.Models;

namespace DND5E.Core.ViewModels.Encounters.Commands
{
	public class SaveEncounterCommand : ViewModelCommandBase<EncounterMaintenanceViewModel>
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
		    AdventureController controller = AdventureController.GetInstance();

		    // In editing mode First throws if no stored encounter has the form's Id.
		    Encounter encounter = Model.IsEditing
		        ? controller.CurrentAdventure.Encounters.First(x => x.Id == Model.Id)
		        : new Encounter(MvvmCross.Platform.Mvx.Resolve<EncountersViewModel>());

            encounter.Name = Model.Name;
		    encounter.Xp = Model.Xp;
		    encounter.Notes = Model.Notes;
            encounter.Treasure = Model.Treasure;
		    encounter.Monsters = Model.Monsters;

		    if (!Model.IsEditing)
            {
                controller.AddEncounter(encounter);    
            }
		    
		    AlertService.ShowToast(String.Format("Encounter {0} Saved!", encounter.Name));
		    AdventureController.GetInstance().SaveCurrentAdventure();

		    Model.Close();
		}

        private bool isValid()
        {

            if (String.IsNullOrWhiteSpace(Model.Name))
            {
                Model.ErrorMessage = "Encounter Name cannot be empty.";
                return false;
            }
            return true;
        }
	}	
}
