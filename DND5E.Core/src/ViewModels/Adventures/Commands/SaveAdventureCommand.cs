using DND5E.Core.Controllers;
using DND5E.Core.Services;

namespace DND5E.Core.ViewModels.Adventures.Commands
{
    /// <summary>
    /// Command for Saving an Adventure
    /// </summary>
    public class SaveAdventureCommand : ViewModelCommandBase<AdventureListItem>
    {
        private readonly IAlertService _alertService;
        public SaveAdventureCommand(IAlertService alertService)
        {
            _alertService = alertService;
        }
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // Runs against the shared controller instance, so it does nothing unless some
            // adventure is currently open.
            var controller = AdventureController.GetInstance();
            if (controller.CurrentAdventure == null)
            {
                return;
            }
            // Saves the open adventure under its own title, whichever row was tapped.
            controller.SaveCurrentAdventure();
            _alertService.ShowToast($"Adventure {controller.CurrentAdventure.Title} Saved!");
        }
    }
}
