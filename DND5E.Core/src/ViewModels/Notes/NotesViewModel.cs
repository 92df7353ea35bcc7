/*
 * Shows the notes of the adventure held by the AdventureController singleton and offers a command
 * that navigates to note maintenance. Each property reads the controller's current adventure on
 * every access, so the view model keeps no copy of it. EnsureDataIsCurrent re-assigns properties
 * so that the view receives change notifications after the adventure may have changed.
 */
using System.Collections.ObjectModel;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Notes
{
    public class NotesViewModel : ViewModelBase
    {
        ObservableCollection<Models.Note> _notes;
        Models.Adventure _currentAdventure;

        public NotesViewModel()
        {
            _notes = new ObservableCollection<Models.Note>();
        }

        /// <summary>
        /// The getter always reads from the controller, so assigning this property only raises the
        /// AdventureName change and stores the value in the field.
        /// </summary>
        public Models.Adventure CurrentAdventure
        {
            get
            { return AdventureController.GetInstance().CurrentAdventure; }

            set
            {
                _currentAdventure = value;
                RaisePropertyChanged(() => AdventureName);
            }
        }

        public string AdventureName
        {
            get { return CurrentAdventure.Title; }
        }

        /// <summary>
        /// With no current adventure, each read returns a fresh empty collection. The setter
        /// assumes an adventure exists.
        /// </summary>
        public new ObservableCollection<Models.Note> Notes
        {
            get
            {
                if (CurrentAdventure != null)
                    return CurrentAdventure.Notes;

                return new ObservableCollection<Models.Note>();
            }
            set
            {
                CurrentAdventure.Notes = value;
                RaisePropertyChanged(() => Notes);
            }
        }

	    public new string Title { get { return "Notes"; } }                

        /// <summary>
        /// Self-assignment raises Notes and AdventureName changes so that bound views refresh.
        /// </summary>
        public void EnsureDataIsCurrent()
        {
            if (CurrentAdventure == null)
                return;

            Notes = CurrentAdventure.Notes;
            CurrentAdventure = CurrentAdventure;
        }

        /// <summary>
        /// A new command is built on each read, and each one navigates to NoteMaintenanceViewModel.
        /// </summary>
        public System.Windows.Input.ICommand AddNoteCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<NoteMaintenanceViewModel>());
            }
        }
    }
}
