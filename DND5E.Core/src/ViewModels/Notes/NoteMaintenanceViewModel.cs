/*
 * Backs the form for adding or editing a note of the current adventure. It feeds SaveNoteCommand,
 * which reads NoteTitle, NoteDetails, SelectedChoice, IsEditing and Id. The Guid constructor looks
 * the note up in the controller's current adventure. If the note is found, Init loads it with
 * editing switched on; otherwise the form stays blank and in add mode. NoteTitle, NoteDetails,
 * SelectedChoice and ErrorMessage raise change notices, while IsEditing and Id do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using DND5E.Core.ViewModels.Notes.Commands;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels.Notes
{
    public class NoteMaintenanceViewModel : ViewModelBase
    {
        private string _errorMessage;
        private string _noteTitle;
        private string _noteDetails;
        private string _selectedChoice;
        private readonly List<string> _choices;
        private bool _isEditing;
        private Guid _id;

        public NoteMaintenanceViewModel(SaveNoteCommand saveCommand)
        {
            // The order matters: index 0 must stay the text choice, because Init maps types by
            // index and SaveNoteCommand compares against "Text".
            _choices = new List<string> {"Text", "Image via URL"};
            SaveCommand = saveCommand;
            SaveCommand.Model = this;
        }

        public NoteMaintenanceViewModel(Guid id)
        {
            _choices = new List<string> { "Text", "Image via URL" };
            SaveCommand = Mvx.Resolve<SaveNoteCommand>();
            SaveCommand.Model = this;
            var note = AdventureController.GetInstance().CurrentAdventure.Notes.FirstOrDefault(x => x.Id == id);
            // Text is the default. A note that is not found opens as a new text note, with Id left
            // at the default Guid and IsEditing false.
            SelectedChoice = Choices[0];
            if (note != null)
            {
                Init(note.Id, note.Title, note.Body, note.Type, 1);
            }
        }

        /// <summary>
        /// isEditing is an int flag: 1 means editing, and any other value means adding.
        /// </summary>
        public void Init(Guid id, string title, string body, string type, int isEditing)
        {
            NoteTitle = title;
            NoteDetails = body;
            if (string.IsNullOrEmpty(type))
            {
                SelectedChoice = _choices[0];
            }
            else
            {
                // Any type other than Note.TEXT is shown as the image choice.
                SelectedChoice = type == Note.TEXT ? _choices[0] : _choices[1];                
            }
            _isEditing = (isEditing == 1);
            // The Id is kept so SaveNoteCommand can find the note again when editing.
            _id = id;
        }

        public string Title => "Note Maintenance";

        public string NoteTitle
        {
            get { return _noteTitle; }
            set
            {
                _noteTitle = value;
                RaisePropertyChanged(() => NoteTitle);
            }
        }

        public string NoteDetails
        {
            get { return _noteDetails; }
            set
            {
                _noteDetails = value;
                RaisePropertyChanged(() => NoteDetails);
            }
        }

        public List<string> Choices => _choices;

        public string SelectedChoice
        {
            get { return _selectedChoice; }
            set
            {
                _selectedChoice = value;
                RaisePropertyChanged(() => SelectedChoice);
            }
        }

        public SaveNoteCommand SaveCommand { get; private set; }

        public ICommand Close => new MvxCommand(() => Close(this));

        public bool IsEditing => _isEditing;

        public Guid Id => _id;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }
    }
}
