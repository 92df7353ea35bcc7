/*
 * Saves the note form held in Model. After checking the title, it either updates the note with
 * Model.Id in the current adventure or adds a new note through the controller. It then saves the
 * adventure and closes the form.
 */
using System;
using System.Linq;
using DND5E.Core.Models;
using DND5E.Core.ViewModels.Monsters;
using DND5E.Core.ViewModels.Notes.Commands;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels.Notes.Commands
{
    public class SaveNoteCommand : ViewModelCommandBase<NoteMaintenanceViewModel>
    {
        public override bool CanExecute(object parameter)
        {
            // The command is always enabled; the title check happens in Execute instead.
            return true;
        }

        public override void Execute(object parameter)
        {
            if (!isValid())
            {
                return;
            }
            var controller = Controllers.AdventureController.GetInstance();
            if (Model.IsEditing)
            {
                // Editing needs the note to still exist, since First throws when no note has that
                // Id.
                var noteToEdit = controller.CurrentAdventure.Notes.First(x => x.Id == Model.Id);
                noteToEdit.Title = Model.NoteTitle.Trim();
                noteToEdit.Body = Model.NoteDetails;
                // Only the choice "Text" gives a text note; any other choice is stored as a URL
                // note.
                noteToEdit.Type = Model.SelectedChoice == "Text" ? Note.TEXT : Note.URL;
            }
            else
            {
                var theNote = new Note(Mvx.Resolve<NotesViewModel>())
                {
                    Title = Model.NoteTitle.Trim(),
                    Body = Model.NoteDetails,
                    Type = Model.SelectedChoice == "Text" ? Note.TEXT : Note.URL,
                };
                controller.AddNote(theNote);
                AlertService.ShowToast(string.Format("Note {0} Saved!", Model.NoteTitle));
            }
            // Both paths save the adventure before the form closes.
            Controllers.AdventureController.GetInstance().SaveCurrentAdventure();
            Model.Close();
        }

        private bool isValid()
        {
            // A title of only whitespace also fails, and the saved title is trimmed.
            if (string.IsNullOrWhiteSpace(Model.NoteTitle))
            {
                AlertService.ShowToast("ERROR: Note Title cannot be empty.");
                return false;
            }
            return true;
        }
    }
}
