/*
 * Creates a new adventure from the name typed into CreateAdventureViewModel, after checking that
 * it is present, not blank and not already taken. A failed check shows an error toast and leaves
 * the view open. On success it creates the adventure through AdventureController and shows a
 * toast, then goes to MainViewModel on WPF or closes the view on other platforms.
 */
using DND5E.Core.Controllers;
using DND5E.Core.Services;
using System;
using DND5E.Core.Models;

namespace DND5E.Core.ViewModels.Adventures.Commands
{
    /// <summary>
    /// Command for creating an Adventure
    /// </summary>
    public class CreateAdventureCommand : ViewModelCommandBase<CreateAdventureViewModel>
    {
        private readonly IAlertService _alertService;
        public CreateAdventureCommand(IAlertService alertService)
        {
            _alertService = alertService;
        }
        public override bool CanExecute(object parameter)
        {
            // Always enabled; every check runs inside Execute instead.
            return true;
        }

        public override void Execute(object parameter)
        {
            var controller = AdventureController.GetInstance();
            if (!isValid(controller))
            {
                return;
            }
            // The name is trimmed before storing, so "  Goblin Cave " becomes "Goblin Cave", the
            // same form that CanCreate checked.
            var adventure = new Adventure {Title = Model.AdventureName.Trim()};
            controller.Create(adventure);
            _alertService.ShowToast($"Adventure {adventure.Title} Created!");
            if (App.IsWpf)
            {
                Model.NavigateTo<MainViewModel>();
            }
            else
            {
                Model.Close();
            }
        }

        private bool isValid(AdventureController controller)
        {
            // Null is checked first because calling Trim on null would throw.
            if (Model.AdventureName == null)
            {
                _alertService.ShowToast("ERROR: Adventure name cannot be empty.");
                return false;
            }

            // A whitespace-only name trims to empty and is rejected here.
            if (string.IsNullOrEmpty(Model.AdventureName.Trim()))
            {
                _alertService.ShowToast("ERROR: Adventure name cannot be empty.");
                return false;
            }
            if (!controller.CanCreate(Model.AdventureName.Trim()))
            {
                _alertService.ShowToast("ERROR: Adventure with the name already exists.");
                return false;
            }
            return true;
        }
    }
}
