/*
 * Loads the adventure for the row set as Model and shows a toast only when AdventureController
 * reports success; a failed load shows nothing.
 */
using DND5E.Core.Controllers;
using DND5E.Core.Services;

namespace DND5E.Core.ViewModels.Adventures.Commands
{
    /// <summary>
    /// Command for loading an adventure
    /// </summary>
    public class LoadAdventureCommand : ViewModelCommandBase<AdventureListItem>
    {
        private readonly IAlertService _alertService;
        public LoadAdventureCommand(IAlertService alertService)
        {
            _alertService = alertService;
        }
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // Model is the AdventureListItem that assigned itself in its constructor.
            bool success = AdventureController.GetInstance().Load(Model);
            if (success)
            {
                _alertService.ShowToast($"Adventure {Model.Title} Loaded!");
            }
        }
    }
}
