/*
 * Menu for the Tools tab, where each command opens one tool screen through ShowViewModel without
 * parameters. Each screen therefore builds its own starting state when it opens.
 */
using System.Windows.Input;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Tools
{
    /// <summary>
    /// The Tools tab; its screens need no open adventure.
    /// </summary>
    public class ToolsViewModel : ViewModelBase
    {
        public string Title => "Tools";

        public ICommand ShowDiceRollerCommand => new MvxCommand(() => ShowViewModel<DiceRollerViewModel>());

        public ICommand ShowIndividualTreasureCommand => new MvxCommand(() => ShowViewModel<IndividualTreasureViewModel>());

        public ICommand ShowHoardTreasureCommand => new MvxCommand(() => ShowViewModel<HoardTreasureViewModel>());

        public ICommand ShowAboutCommand => new MvxCommand(() => ShowViewModel<AboutViewModel>());
    }
}
