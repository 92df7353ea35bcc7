/*
 * A view model for choosing a monster to add to a combat. It copies the current adventure's
 * monsters from AdventureController and holds the user's selection. Its game-sync toggle is passed
 * straight to BattleController. Closing first updates the web session, then closes. Both
 * controllers are reached through GetInstance, not owned here.
 */
using System.Collections.Generic;
using DND5E.Core.Models;
using MvvmCross.Core.ViewModels;
using System.Linq;
using DND5E.Core.Controllers;

namespace DND5E.Core.ViewModels.Combat
{
	public class CombatAddMonsterViewModel : ViewModelBase
	{
		private List<Combatant> _monsters;
		private AdventureController _controller;
		private IMvxCommand _close;
        private bool _sendToGameSync;
        public IMvxCommand Close
        {
            // Built on first read and reused, so every binding gets the same command instance.
            get { _close = _close ?? new MvxCommand(close); return _close; }
        }

        private void close()
        {
            // Runs before the view model closes, whether or not a monster was chosen.
            AdventureController.GetInstance().UpdateWebSession();
            base.Close(this);
        }

        public CombatAddMonsterViewModel()
        {
            // Init is also public, so calling it again rebuilds the list and resets SendToGameSync
            // to true.
            Init();
        }

        public void Init()
        {
            _controller = AdventureController.GetInstance();
            // ToList takes a snapshot, so monsters added to the adventure later do not appear in
            // this list.
            this._monsters = _controller.CurrentAdventure.Monsters.ToList();
            // Set through the property, so BattleController's SendNewMonsterToProjector follows it.
            SendToGameSync = true;
          
        }

        public string Title
        {
            get { return "Add Monster"; }
        }

        public string GameSyncOption
        {
            get { return "Send to Gamesync Screen?"; }
        }

        public List<Combatant> Monsters
        {
            get { return _monsters; }
            set
            {
                // Only replacing the whole list raises a notification; adding to or removing from
                // it does not.
                _monsters = value;
                RaisePropertyChanged(() => Monsters);
            }
        }

		private Combatant _selectedMonster;
		public Combatant SelectedMonster
		{
			get { return _selectedMonster; }
		    set
		    {
		        _selectedMonster = value;
                RaisePropertyChanged(() => SelectedMonster);
            }
		}

        public bool SendToGameSync
        {
            get { return _sendToGameSync; }
            set
            {
                _sendToGameSync = value;
                // The controller's flag follows every change, including the true that Init sets.
                BattleController.GetInstance().SendNewMonsterToProjector = value;
                RaisePropertyChanged(() => SendToGameSync);
            }
        }

    }
}
