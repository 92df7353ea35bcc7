/*
 * Holds one note's title, body and type as bindable properties and supplies the commands a note
 * needs. Delete asks for confirmation first and then removes the note through the
 * AdventureController singleton. The other two commands open the details view and the edit view,
 * passing the note's current values.
 */
using DND5E.Core.Controllers;
using DND5E.Core.ViewModels;
using DND5E.Core.ViewModels.Notes;
using MvvmCross.Core.ViewModels;
using System;

namespace DND5E.Core.Models
{
    public class Note: ViewModelBase
    {
        public static readonly string TEXT = "Text";
        public static readonly string URL = "URL Image";
        private readonly NotesViewModel _viewModel;

        private string _title;
        private string _body;
        private string _type;
        private IMvxCommand _deleteCommand;
        public IMvxCommand RequestDeleteCommand
        {
            get
            {
                // Built once on first read and reused, unlike the details and edit commands, which
                // are rebuilt on each read.
                _deleteCommand = _deleteCommand ?? new MvxCommand(deleteNote);
                return _deleteCommand;
            }
        }

        /// <summary>
        /// Runs from the command as async void, so the command returns at the first await. The note
        /// is deleted and the toast shown only when the dialog returns true; any other result
        /// leaves the note in place.
        /// </summary>
        private async void deleteNote()
        {
            var result = await AlertService.ShowMessageAsync("Delete?", "Are you sure you want to delete this note?", "No", new string[] { "Yes" });
            if (result == true)
            {
                var adventureController = AdventureController.GetInstance();
                adventureController.DeleteNote(this);
                AlertService.ShowToast(string.Format("Note {0} Deleted!", this.Title));
            }
        }

        public IMvxCommand ShowDetailsCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // The note object itself is the navigation parameter.
                    ShowViewModel<NoteDetailsViewModel>(this);
                });
            }
        }

        public IMvxCommand EditCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // isEditing 1 is passed to the maintenance view model together with the
                    // current field values.
                    ShowViewModel<NoteMaintenanceViewModel>(new { id = this.Id, title = this.Title, body = this.Body, type = this.Type, isEditing = 1 });
                });
            }
        }

        /// <summary>
        /// Both constructors assign a new Guid, so two notes with equal text still differ by Id;
        /// this one also keeps the NotesViewModel passed in.
        /// </summary>
        public Note(NotesViewModel viewModel)
        {
            _viewModel = viewModel;
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Private setter: in the shown code only the constructors set it.
        /// </summary>
        public Guid Id { get; private set; }
        public string Title
        {
            get { return _title; }
            // RaisePropertyChanged fires on every set, even when the value is unchanged; Body and
            // Type behave the same way.
            set { _title = value; RaisePropertyChanged(() => Title); }
        }
        public string Body
        {
            get { return _body; }
            set { _body = value; RaisePropertyChanged(() => Body); }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; RaisePropertyChanged(() => Type); }
        }

        public Note()
        {
            Id = Guid.NewGuid();
        }
    }
}
