/*
 * Lists the adventure's monsters for picking into an encounter, narrowed by a name search and a
 * level. The monster list is copied once at construction. Changing either search property raises a
 * change for FilteredMonsters, whose getter recomputes the result from that copy on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using DND5E.Core.Controllers;
using System.Windows.Input;
using DND5E.Core.Models;
using DND5E.Core.Data;

namespace DND5E.Core.ViewModels.Encounters
{
	public class EncounterMonstersViewModel : ViewModelBase
	{
		private string _searchText;
		private string _searchLevel;
		private readonly List<Combatant> _allMonsters;
		private List<Combatant> _filteredMonsters;

		public ICommand Back
		{
			get { return new MvxCommand(() => Close(this)); }
		}

		public EncounterMonstersViewModel()
		{
			_allMonsters = AdventureController.GetInstance().CurrentAdventure.Monsters.ToList();
		}
		
		public string Title
		{
			get { return "Monsters"; }
		}
		
		public string AddMessage { get; set; }

		/// <summary>
		/// Contains the value for the search text filter
		/// </summary>
		public string SearchText
		{
			get { return _searchText; }
			set
			{
				_searchText = value;
				RaisePropertyChanged(() => SearchText);
				RaisePropertyChanged(() => FilteredMonsters);
			}
		}

		/// <summary>
		/// Contains the value for the search level filter
		/// </summary>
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

		/// <summary>
		/// This contains the monsters that will be rendered on the view after any filtering is applied
		/// </summary>
		public List<Combatant> FilteredMonsters
		{
			get
			{
				// Name matching is a case-insensitive substring test, and level matching is an
				// exact string compare; an empty or null value turns that filter off. For example,
				// the text "GOB" with no level returns every monster whose name contains "gob",
				// and with both empty the full list comes back.
				string filter = "";
				if (!string.IsNullOrEmpty(_searchText))
				{
					filter = _searchText.ToLower();
				}
				if (!string.IsNullOrEmpty(SearchText) && string.IsNullOrEmpty(SearchLevel))
				{
					return _allMonsters.Where(x => x.Name.ToLower().Contains(filter)).ToList();
				}
				if (!string.IsNullOrEmpty(SearchText) && !string.IsNullOrEmpty(SearchLevel))
				{
					return _allMonsters.Where(x => x.Name.ToLower().Contains(filter) && x.Level == SearchLevel).ToList();
				}
				if (string.IsNullOrEmpty(SearchText) && !string.IsNullOrEmpty(SearchLevel))
				{
					return _allMonsters.Where(x => x.Level == SearchLevel).ToList();
				}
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
