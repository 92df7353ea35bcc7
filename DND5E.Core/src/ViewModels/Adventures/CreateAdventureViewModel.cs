using DND5E.Core.ViewModels.Adventures.Commands;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Adventures
{
    /// <summary>
    /// Creation of a New Advenrure
    /// </summary>
    public class CreateAdventureViewModel : ViewModelBase
    {
        private string _adventureName;
        public CreateAdventureCommand CreateCommand { get; set; }
        public ICommand CloseCommand
        {
            get
            {
                // A new command object is built on every read of this property.
                return new MvxCommand(() => Close(this));
            }
        }
        /// <summary>
        /// return a new instance of CreateAdventureViewModel
        /// </summary>
        /// <param name="createCommand"></param>
        public CreateAdventureViewModel(CreateAdventureCommand createCommand)
        {
            CreateCommand = createCommand;
            // Binds the command to this view model so Execute can read AdventureName from it.
            CreateCommand.Model = this;
        }
        /// <summary>
        /// Title of the View.  Not bound to any controls
        /// </summary>
        public string Title
        {
            get
            {
                return "Create a New Adventure";
            }
        }
        /// <summary>
        /// name of the adventure being created
        /// </summary>
        public string AdventureName
        {
            get { return _adventureName; }
            set
            {
                // Raises a change notification on every set, even when the value is unchanged.
                _adventureName = value;
                RaisePropertyChanged(() => AdventureName);
            }
        }
    }
}
