/*
 * Shows the monsters of the adventure open in the AdventureController singleton and offers
 * commands that open screens for adding monsters. CurrentAdventure and Monsters both read through
 * to the controller, so they follow whatever adventure it holds. EnsureDataIsCurrent and RaiseAll
 * push change notices to the view after that state changes elsewhere.
 */
using DND5E.Core.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DND5E.Core.ViewModels.Adventures;
using DND5E.Core.Controllers;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Monsters
{
    public class MonstersViewModel : ViewModelBase
    {
        private Adventure _currentAdventure;
        private string _errorMessage;
        private ObservableCollection<Combatant> _monsters;

        public MonstersViewModel()
        {
            _monsters = new ObservableCollection<Combatant>();
        }

        public ICommand AddMonsterCommand => new MvxCommand(() =>
        {
            ShowViewModel<FreewareViewModel>();
        });

        public ICommand FromDatabaseCommand => new MvxCommand(() =>
        {
            ShowViewModel<MonsterDatabaseViewModel>();
        });

        public ICommand AddMonsterFromAdventureCommand => new MvxCommand(() => {
            ShowViewModel<MonsterFromOtherAdventureViewModel>();
        });

        public string Title => "Monsters";

        public Adventure CurrentAdventure
        {
            // The getter always reads the controller. A value given to the setter is only stored
            // in a field, and the setter's visible effect is the AdventureName notice.
            get { return AdventureController.GetInstance().CurrentAdventure; }
            set
            {
                _currentAdventure = value;
                RaisePropertyChanged(() => AdventureName);
            }
        }

        public string AdventureName => CurrentAdventure.Title;

        public ObservableCollection<Combatant> Monsters
        {
            get
            {
                // With no adventure open, each read hands out a new empty collection, so anything
                // added to it is not kept.
                if (CurrentAdventure != null)
                {
                    return CurrentAdventure.Monsters;
                }
                return new ObservableCollection<Combatant>();
            }
            set
            {
                // This needs an open adventure, and the value becomes that adventure's own
                // collection.
                CurrentAdventure.Monsters = value;
                RaisePropertyChanged(() => Monsters);
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        public void EnsureDataIsCurrent()
        {
            if (CurrentAdventure == null)
            {
                // Returning early matters here, because the Monsters setter below writes onto the
                // current adventure.
                return;
            }
            // These self-assignments change no data. They are there to raise change notices for
            // Monsters and AdventureName.
            Monsters = CurrentAdventure.Monsters;
            CurrentAdventure = CurrentAdventure;
        }

        public void RaiseAll()
        {
            RaiseAllPropertiesChanged();
        }
    }
}
