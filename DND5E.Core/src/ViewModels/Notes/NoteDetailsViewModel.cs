/*
 * Shows one note read-only. Title, Body and IsImage all read the note given to Init or to the
 * one-argument constructor, so none of them may be read before that.
 */
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using MvvmCross.Core.ViewModels;
using System.Windows.Input;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels.Notes
{
    public class NoteDetailsViewModel : ViewModelBase
    {
        private Note _note;

        /// <summary>
        /// Leaves the note unset until Init is called.
        /// </summary>
        public NoteDetailsViewModel()
        {

        }
        public NoteDetailsViewModel(Note note)
        {
            Init(note);
        }

        public void Init(Note note)
        {
            _note = note;
        }

        public ICommand Close => new MvxCommand(()=>Close(this));

        public string Title => _note.Title;
        public string Body => _note.Body;

        public bool IsImage
        {
            // A note without a type is text, as the maintenance screen shows it.
            get { return !string.IsNullOrEmpty(_note.Type) && _note.Type != Note.TEXT; }
        }
    }
}
