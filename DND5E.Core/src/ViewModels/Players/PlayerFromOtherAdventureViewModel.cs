/*
 * Lets the user pick another saved adventure and browse its players so one can be copied into the
 * open adventure. The constructor takes every adventure from the shared AdventureController,
 * leaving out the one now open. Setting SelectedAdventure loads that whole adventure through the
 * controller and shows its player list in Players. Adventures and Players both raise change
 * notification, so a bound view refreshes when either is replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using DND5E.Core.ViewModels.Adventures;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Players
{
    public class PlayerFromOtherAdventureViewModel : ViewModelBase
    {
        private readonly AdventureController _controller;
        private ObservableCollection<AdventureListItem> _adventures;
        private ObservableCollection<Combatant> _players;
        private AdventureListItem _selectedAdventure;

        public PlayerFromOtherAdventureViewModel()
        {
            // The same controller instance serves both the list and each later GetAdventure call,
            // so the open adventure it reports stays the one being excluded.
            _controller = AdventureController.GetInstance();
            // List titles are upper-cased file names, so the open adventure is left out ignoring
            // case. Needs a current adventure.
            Adventures = new ObservableCollection<AdventureListItem>(_controller.GetAdventures().Where(x => !string.Equals(x.Title, _controller.CurrentAdventure.Title, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// A new command object is built on every read of the property; each one closes this view
        /// model.
        /// </summary>
        public ICommand Close => new MvxCommand(() => Close(this));

        public string Title => "Add Player From Another Adventure";

        public ObservableCollection<AdventureListItem> Adventures
        {
            get { return _adventures; }
            set
            {
                _adventures = value;
                RaisePropertyChanged(() => Adventures);
            }
        }

        /// <summary>
        /// The chosen adventure's players; each row's AddFromOtherAdventureCommand copies one into
        /// the open adventure.
        /// </summary>
        public ObservableCollection<Combatant> Players
        {
            get { return _players; }
            set
            {
                _players = value;
                RaisePropertyChanged(() => Players);
            }
        }

        public AdventureListItem SelectedAdventure
        {
            get { return _selectedAdventure; }
            set
            {
                _selectedAdventure = value;
                RaisePropertyChanged(() => SelectedAdventure);
                // Each selection loads the chosen adventure again through GetAdventure. Clearing
                // the selection to null sets Players to null instead of calling the controller.
                Players = value == null ? null : _controller.GetAdventure(value).Players;
            }
        }
    }
}
