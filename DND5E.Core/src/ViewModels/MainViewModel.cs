/*
 * Holds one view model for each tab of the main screen: adventures, notes, players, monsters,
 * encounters, camp, options and tools. The constructor fills them in, mostly through MvvmCross's
 * Mvx.Resolve. It then gives the instance a random Instance number and registers it with the
 * AdventureController singleton, so code holding that controller can reach it. Subscribers to
 * ShowTabsEvent and HideTabsEvent are notified when ShowTabs or HideTabs is called.
 * SaveCurrentAdventure passes saving on to the controller.
 */
using System;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using DND5E.Core.ViewModels.Adventures;
using DND5E.Core.ViewModels.Camp;
using DND5E.Core.ViewModels.Encounters;
using DND5E.Core.ViewModels.Monsters;
using DND5E.Core.ViewModels.Notes;
using DND5E.Core.ViewModels.Options;
using DND5E.Core.ViewModels.Players;
using DND5E.Core.ViewModels.Tools;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
		#region Event

		/// <summary>
		/// Both ShowTabsEvent and HideTabsEvent use this signature; their raisers pass this view
		/// model as source and null as args.
		/// </summary>
		public delegate void ShowTabsEventHandler(object source, EventArgs args);


		#endregion

        #region Fields

        private AdventuresViewModel _adventuresViewModel;
		private NotesViewModel _notesViewModel;
		private PlayersViewModel _playersViewModel;
		private MonstersViewModel _monstersViewModel;
		private EncountersViewModel _encountersViewModel;
		private CampViewModel _campViewModel;
		private OptionsViewModel _optionsViewModel;
        private ToolsViewModel _toolsViewModel;

        private string _message;
	    public bool DatabaseConfigured;

		#endregion

		#region Properties

        public event ShowTabsEventHandler ShowTabsEvent;

        public void ShowTabs()
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot leave a null to invoke; with no subscribers nothing
            // happens.
            var handler = ShowTabsEvent;
            if (handler != null)
                handler(this, null);
        }

        public event ShowTabsEventHandler HideTabsEvent;

        public void HideTabs()
        {
            var handler = HideTabsEvent;
            if (handler != null)
                handler(this, null);
        }


	    private string _currentAdventure;
	    public string CurrentAdventure
	    {
            get { return _currentAdventure; }
	        set
	        {
	            _currentAdventure = value;
                RaisePropertyChanged(()=>AdventuresViewModel.CurrentAdventure);
                RaisePropertyChanged(() => NotesViewModel.CurrentAdventure);
                RaisePropertyChanged(() => PlayersViewModel.CurrentAdventure);
                RaisePropertyChanged(()=>MonstersViewModel.CurrentAdventure);
                RaisePropertyChanged(() => EncountersViewModel.CurrentAdventure);
                RaisePropertyChanged(() => OptionsViewModel.CurrentAdventure);
	        }
	    }


        /// <summary>
        /// Unique ID of the menu.  Used to tell if an external menu is the same as this
        /// </summary>
		private int _id;
        /// <summary>
        /// Read-only outside the class; it is set once, in the constructor, from a dice roll.
        /// </summary>
        public int Instance { get { return _id; } }

        public AdventuresViewModel AdventuresViewModel
		{
			get { return _adventuresViewModel; }
			set
			{
				// Assigning the instance already held returns early with no change notification;
				// every tab setter except CampViewModel follows this rule.
				if (value == _adventuresViewModel) return;
				_adventuresViewModel = value;
				RaisePropertyChanged(() => AdventuresViewModel);
			}
		}

		public NotesViewModel NotesViewModel
		{
			get
			{
				return _notesViewModel;
			}
			set
			{
				if (value == _notesViewModel) return;
				_notesViewModel = value;
				RaisePropertyChanged(() => NotesViewModel);
			}
		}

		public PlayersViewModel PlayersViewModel
		{
			get { return _playersViewModel; }
			set
			{
				if (value == _playersViewModel) return;
				_playersViewModel = value;
				RaisePropertyChanged(() => PlayersViewModel);
			}
		}

		public MonstersViewModel MonstersViewModel
		{
			get { return _monstersViewModel; }
			set
			{
				if (value == _monstersViewModel) return;
				_monstersViewModel = value;
				RaisePropertyChanged(() => MonstersViewModel);
			}
		}

		public EncountersViewModel EncountersViewModel
		{
			get { return _encountersViewModel; }
			set
			{
				if (value == _encountersViewModel) return;
				_encountersViewModel = value;
				RaisePropertyChanged(() => EncountersViewModel);
			}
		}

		public CampViewModel CampViewModel
		{
			get { return _campViewModel; }
		    set
		    {
		        // Unlike the other tab setters, this one raises a notification even when the same
		        // instance is assigned again.
		        _campViewModel = value;
                RaisePropertyChanged(()=>CampViewModel);
		    }
		}

		public OptionsViewModel OptionsViewModel
		{
			get { return _optionsViewModel; }
			set
			{
				if (value == _optionsViewModel) return;
				_optionsViewModel = value;
				RaisePropertyChanged(() => OptionsViewModel);
			}
		}

        public ToolsViewModel ToolsViewModel
        {
            get { return _toolsViewModel; }
            set
            {
                if (value == _toolsViewModel) return;
                _toolsViewModel = value;
                RaisePropertyChanged(() => ToolsViewModel);
            }
        }

        public string Message
		{
			get { return _message; }
			set
			{
				if (value == _message) return;
				_message = value;
			}
		}

		#endregion

		public MainViewModel()
        {
			// The first six tab view models come from the MvvmCross container, so their lifetime
			// follows how each type is registered there; Options and Tools are created new for
			// each MainViewModel.
			AdventuresViewModel = Mvx.Resolve<AdventuresViewModel>();
			NotesViewModel = Mvx.Resolve<NotesViewModel>();
			PlayersViewModel = Mvx.Resolve<PlayersViewModel>();
			MonstersViewModel = Mvx.Resolve<MonstersViewModel>();
			EncountersViewModel = Mvx.Resolve<EncountersViewModel>();
			CampViewModel = Mvx.Resolve<CampViewModel>();
			OptionsViewModel = new OptionsViewModel();
		    ToolsViewModel = new ToolsViewModel();
			// A newly built instance has _id 0 at this point, so it takes the roll's result.
			if(_id==0) _id = Dice.Roll(100, 1).Roll;
            // Registration comes last, after every tab view model is in place; each new
            // MainViewModel replaces the one the controller held before.
            AdventureController.GetInstance().MainViewModel = this;
        }

        /// <summary>
        /// Do Save if its possible
        /// </summary>
        public void SaveCurrentAdventure()
        {
            // With no current adventure nothing is saved and the controller is not called.
            if (AdventureController.GetInstance().CurrentAdventure != null)
                AdventureController.GetInstance().SaveCurrentAdventure();
        }
    }
}
