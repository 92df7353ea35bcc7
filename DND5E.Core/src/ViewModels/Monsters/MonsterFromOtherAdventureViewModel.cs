/*
 * Lets the user browse monsters from adventures other than the one that is open. The constructor
 * fills Adventures from the shared AdventureController singleton. Choosing an entry in
 * SelectedAdventure asks the same controller to load that adventure and shows its monsters in
 * Monsters.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using DND5E.Core.ViewModels.Adventures;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Monsters
{
    public class MonsterFromOtherAdventureViewModel : ViewModelBase
    {
        /// <summary>
        /// This is the shared singleton, and it is also the source of the current adventure used to
        /// filter the list.
        /// </summary>
        private readonly AdventureController _controller;
        private ObservableCollection<AdventureListItem> _adventures;
        private ObservableCollection<Combatant> _monsters;
        private AdventureListItem _selectedAdventure;

        public MonsterFromOtherAdventureViewModel()
        {
            _controller = AdventureController.GetInstance();
            // List titles are upper-cased file names, so the open adventure is left out ignoring
            // case. Needs a current adventure.
            Adventures = new ObservableCollection<AdventureListItem>(_controller.GetAdventures().Where(x => !string.Equals(x.Title, _controller.CurrentAdventure.Title, System.StringComparison.OrdinalIgnoreCase)));
        }

        public ICommand Close => new MvxCommand(() => Close(this));

        public string Title => "Add Monster From Another Adventure";

        public ObservableCollection<AdventureListItem> Adventures
        {
            get { return _adventures; }
            set
            {
                _adventures = value;
                RaisePropertyChanged(() => Adventures);
            }
        }

        public ObservableCollection<Combatant> Monsters
        {
            get { return _monsters; }
            set
            {
                _monsters = value;
                RaisePropertyChanged(() => Monsters);
            }
        }

        public AdventureListItem SelectedAdventure
        {
            get { return _selectedAdventure; }
            set
            {
                _selectedAdventure = value;
                // The Monsters setter raises the change notice that refreshes the list on screen,
                // while SelectedAdventure raises none of its own.
                Monsters = _controller.GetAdventure(_selectedAdventure).Monsters;
            }
        }
    }
}
