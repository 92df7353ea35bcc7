/*
 * Lets the user pick a weapon, using the same search and filter pattern as the spell picker. The
 * weapons are loaded once into an ObservableCollection sorted by name, and FilteredWeapons
 * recomputes its result from SearchText on each read.
 */
using MvvmCross.Core.ViewModels;
using SQLite;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DND5E.Core.Models;
using DND5E.Core.Services;

namespace DND5E.Core.ViewModels.Actions
{
	public class ActionFromWeaponViewModel : ViewModelBase
	{
		private string _searchText;

		private ObservableCollection<Item> _allWeapons;

		private ObservableCollection<Item> _filteredWeapons;

		public ICommand Close => new MvxCommand(() => base.Close(this));

		public ActionFromWeaponViewModel(IDataService dataService)
		{
			_allWeapons = new ObservableCollection<Item>(dataService.GetWeapons().OrderBy(x => x.Name).ToList());
		}

		public string Title => "Select Weapons";

		public string SearchText
		{
			get { return _searchText; }
			set
			{
				_searchText = value;
				RaisePropertyChanged(() => SearchText);
				// Without this change notice the bound list would keep showing the old matches.
				RaisePropertyChanged(() => FilteredWeapons);
			}
		}

		public ObservableCollection<Item> FilteredWeapons
		{
			get
			{
				// With search text, each read builds a new collection of case-insensitive name
				// matches, so "bow" matches "Longbow". With no text, it returns the shared full
				// collection.
				return !string.IsNullOrEmpty(SearchText) ?
							 new ObservableCollection<Item>(_allWeapons.Where(x => x.Name.ToLower().Contains(_searchText.ToLower())).ToList()) :
							 _allWeapons;

			}
			set
			{
				_filteredWeapons = value;
				RaisePropertyChanged(() => FilteredWeapons);
			}
		}
	}
}
