/*
 * Lets the user pick a spell from every spell, loaded once at construction and sorted by name.
 * FilteredSpells is computed from SearchText on each read rather than stored, so the view sees a
 * new result only when a change is raised for it.
 */
using System;
using System.Linq;
using System.Windows.Input;
using SQLite;
using MvvmCross.Core.ViewModels;
using DND5E.Core.ViewModels.Actions.Commands;
using DND5E.Core.Models;
using DND5E.Core.Services;
using System.Collections.Generic;

namespace DND5E.Core.ViewModels.Actions
{
	public class ActionFromSpellViewModel : ViewModelBase
	{
		private string _searchText;

		private List<Spell> _allSpells;

		private List<Spell> _filteredSpells;

		public ICommand Close => new MvxCommand(() => base.Close(this));

		public ActionFromSpellViewModel(IDataService dataService)
		{
			_allSpells = dataService.GetSpells().OrderBy(x => x.Name).ToList();
		}

		public string Title => "Select Spells";

		public string SearchText
		{
			get { return _searchText; }
			set
			{
				_searchText = value;
				RaisePropertyChanged(() => SearchText);
				// Raised here because FilteredSpells has no stored value of its own that could
				// change.
				RaisePropertyChanged(() => FilteredSpells);
			}
		}

		public List<Spell> FilteredSpells
		{
			get
			{
				// Matches substrings without regard to case, so "fire" matches "Fireball". A null
				// or empty search returns _allSpells itself, in name order.
				return !string.IsNullOrEmpty(SearchText) ?
							 _allSpells.Where(x => x.Name.ToLower().Contains(_searchText.ToLower())).ToList() :
							 _allSpells;

			}
			set
			{
				_filteredSpells = value;
				RaisePropertyChanged(() => FilteredSpells);
			}
		}
	}
}
