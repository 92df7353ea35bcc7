using System.Collections.ObjectModel;
using DND5E.Core.Controllers;
using DND5E.Core.Models;

namespace DND5E.Core.ViewModels.Camp
{
    public class CampViewModel : ViewModelBase
    {
        public string Title => "Camp";

        /// <summary>
        /// The open adventure's own collection, in its order, as the camp list indexes it.
        /// </summary>
        public ObservableCollection<Combatant> Players => AdventureController.GetInstance().CurrentAdventure?.Players ?? new ObservableCollection<Combatant>();

        public void EnsureDataIsCurrent()
        {
            RaisePropertyChanged(() => Players);
        }
    }
}
