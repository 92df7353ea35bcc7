using System.Linq;
using DND5E.Core.Controllers;
using DND5E.Core.Models;

namespace DND5E.Core.ViewModels.Monsters.Commands
{
    /// <summary>
    ///  Save the Trait as we go,
    /// this supports autosave 
    /// </summary>
    public class SaveTraitCommand : ViewModelCommandBase<TraitMaintenanceViewModel>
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
            // A current player takes precedence over a current monster, so the player must be
            // cleared when editing a monster's traits.
            Combatant character = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;

            // When editing, the trait is looked up by its unique id; if none matches, trait is
            // null and the assignments below throw.
            var trait = Model.IsEditing ? character.Traits.FirstOrDefault(x => x.UniqueId == Model.UniqueId) : new BasicInformation(false);
            trait.Name = Model.Name;
            trait.Description =Model.Description;

            if (!Model.IsEditing)
            {
                AlertService.ShowToast(string.Format("Trait {0} added to {1}!", trait.Name, character.Name));
                // Only new traits are added to the list; an edited trait is changed in place, so
                // it is already there.
                character.Traits.Add(trait);
            }
            else
                AlertService.ShowToast(string.Format("Trait {0} updated for {1}!", trait.Name, character.Name));
            // Saving after every change is what gives the autosave behaviour.
            AdventureController.GetInstance().SaveCurrentAdventure();
            Model.Close();
        }

        private bool isValid()
        {
            if (string.IsNullOrEmpty(Model.Name))
            {
                AlertService.ShowToast("Trait Name cannot be empty.");
                return false;
            }
            
            return true;
        }

    }
}
