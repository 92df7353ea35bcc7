/*
 * Holds the monster list from the data service and offers a filtered view of it for searching by
 * name and by challenge level. The list is read and sorted once, when the view model is built.
 * FilteredMonsters is computed again on each read rather than stored. Changing either search field
 * also raises a change notice for FilteredMonsters, and that notice is what makes a bound list
 * read the getter again and refresh.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DND5E.Core.Data;
using DND5E.Core.Services;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Monsters
{
    public class MonsterDatabaseViewModel : ViewModelBase
    {
        private string _searchText;
        private string _searchLevel;

        public MonsterDatabaseViewModel(IDataService dataService)
        {
            // Sorting here is enough for every filtered result, because Where keeps the source
            // order.
            _allMonsters = dataService.GetMonsters().OrderBy(x => x.Name).ToList();
        }

        private readonly List<Monster> _allMonsters;
        private List<Monster> _filteredMonsters;

        public ICommand Back => new MvxCommand(Close);

        public string Title => "Monster Database";
        public string AddMessage { get; set; }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                // Without this second notice the screen would keep the old results, since nothing
                // else signals that the computed value changed.
                RaisePropertyChanged(() => SearchText);
                RaisePropertyChanged(() => FilteredMonsters);
            }
        }

        public string SearchLevel
        {
            get { return _searchLevel; }
            set
            {
                _searchLevel = value;
                RaisePropertyChanged(() => SearchLevel);
                RaisePropertyChanged(() => FilteredMonsters);
            }
        }

        public List<Monster> FilteredMonsters
        {
            get
            {
                var filter = "";
                if (!string.IsNullOrEmpty(_searchText))
                {
                    // Both sides are lower-cased, so the match ignores case: "gob" finds both
                    // "Goblin" and "Hobgoblin".
                    filter = _searchText.ToLower();
                }
                // The branch depends on which search fields are set. The level must equal
                // Challenge exactly, so "1" does not match "10".
                if (!string.IsNullOrEmpty(SearchText) && string.IsNullOrEmpty(SearchLevel))
                {
                    return _allMonsters.Where(x => x.Name.ToLower().Contains(filter)).ToList();
                }
                if (!string.IsNullOrEmpty(SearchText) && !string.IsNullOrEmpty(SearchLevel))
                {
                    return
                        _allMonsters.Where(x => x.Name.ToLower().Contains(filter) && x.Challenge == SearchLevel).ToList();
                }
                if (string.IsNullOrEmpty(SearchText) && !string.IsNullOrEmpty(SearchLevel))
                {
                    return _allMonsters.Where(x => x.Challenge == SearchLevel).ToList();
                }
                // With neither field set, the full sorted list itself is returned, not a new copy.
                return _allMonsters;
            }
            set
            {
                _filteredMonsters = value;
                RaisePropertyChanged(() => FilteredMonsters);
            }
        }

        public Monster ItemToAdd { get; set; }
    }
}
