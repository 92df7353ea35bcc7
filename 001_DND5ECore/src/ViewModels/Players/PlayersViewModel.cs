using DND5E.Core.Controllers;
using DND5E.Core.Models;

namespace DND5E.Core.ViewModels.Players
{
    public class PlayersViewModel : ViewModelBase
    {
        public Adventure CurrentAdventure => AdventureController.GetInstance().CurrentAdventure;
    }
}
