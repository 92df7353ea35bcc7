/*
 * Backs the screen that adds or edits a trait of the current player or, when there is none, the
 * current monster. Init looks the trait up by Guid on that combatant. If the trait is found, the
 * model switches to editing and copies the name and description; otherwise it stays in add mode.
 * The SaveTraitCommand it holds gets this model as its Model and reads Name, Description,
 * IsEditing and UniqueId from it.
 */
using System;
using System.Linq;
using MvvmCross.Core.ViewModels;
using System.Windows.Input;
using DND5E.Core.Controllers;
using DND5E.Core.ViewModels.Monsters.Commands;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels.Monsters
{
    public class TraitMaintenanceViewModel : ViewModelBase
    {
        private string _name;

        public int Id;
        public SaveTraitCommand SaveCommand { get; private set; }

        public ICommand Close {get { return new MvxCommand(() => Close(this)); }}

        public TraitMaintenanceViewModel(SaveTraitCommand saveCommand)
        {
            SaveCommand = saveCommand;
            SaveCommand.Model = this;
        }

        public TraitMaintenanceViewModel(Guid id)
        {
            SaveCommand = Mvx.Resolve<SaveTraitCommand>();
            SaveCommand.Model = this;
            Init(id);
        }


        public void Init(Guid id)
        {
            UniqueId = id;
            // One of the two controllers must have a current combatant, as
            // TraitsListViewModel.Init sets up; with both null this line throws.
            var combatant = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;
            var trait = combatant.Traits.FirstOrDefault(x => x.UniqueId == id);
            if (trait!=null)
            {
                IsEditing = true;
                Name = trait.Name;
                Description = trait.Description;
            }
        }

        public bool IsEditing { get; set; }
        public Guid UniqueId { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string Description { get; set; }

    }
}
