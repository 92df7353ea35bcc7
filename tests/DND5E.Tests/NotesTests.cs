/*
 * These tests add, show, edit, delete and reload notes by driving the Notes tab through TestApp as
 * a user would. Each test creates an adventure first, then adds notes through the addNote helper,
 * which fills in the maintenance screen and saves. The helper returns the Notes tab view model,
 * and tests read its Notes list afterwards to see the result of later taps. Saved notes are
 * checked in the adventure's file, which the adventure "Keep" gets as upper-case "KEEP.5EA", or by
 * loading that adventure back.
 */
using System.Linq;
using DND5E.Core.Models;
using DND5E.Core.ViewModels.Adventures;
using DND5E.Core.ViewModels.Notes;
using Xunit;

namespace DND5E.Tests
{
    public class NotesTests
    {
        /// <summary>
        /// The choice indexes maintenance.Choices: 0 gives a note whose Type is "Text" and 1 gives
        /// one whose Type equals Note.URL, as the first test shows. The returned Notes tab view
        /// model is the one fetched before saving, and the saved notes appear in its list.
        /// </summary>
        private static NotesViewModel addNote(TestApp app, string title, string body, int choice = 0)
        {
            var notes = app.Tab<NotesViewModel>("Notes");
            app.Tap(notes.AddNoteCommand);
            var maintenance = app.Screen<NoteMaintenanceViewModel>();
            maintenance.NoteTitle = title;
            maintenance.NoteDetails = body;
            maintenance.SelectedChoice = maintenance.Choices[choice];
            app.Tap(maintenance.SaveCommand);
            return notes;
        }

        [Fact]
        public void TextAndImageNotesAreAddedAndAnEmptyTitleIsRefused()
        {
            using (var app = new TestApp())
            {
                app.CreateAdventure("Keep");
                // A title of a single space is refused like an empty one, so the title must
                // contain more than blanks.
                addNote(app, " ", "nothing");
                Assert.Equal("ERROR: Note Title cannot be empty.", app.LastToast);
                // The refused save leaves the maintenance screen open, and Back returns from it
                // before the next note is added.
                app.Back();

                addNote(app, "Gate", "locked");
                var notes = addNote(app, "Map", "http://example.invalid/map.png", 1);

                Assert.Equal("Note Map Saved!", app.LastToast);
                // The types follow the order the notes were added: "Gate" with choice 0, then
                // "Map" with choice 1.
                Assert.Equal(new[] { "Text", Note.URL }, notes.Notes.Select(n => n.Type));
                // The title is written inside a CDATA section of the adventure file.
                Assert.Contains("<Title><![CDATA[Map]]></Title>", app.File("KEEP.5EA"));
            }
        }

        [Fact]
        public void AnImageNoteShowsItsImageInTheDetails()
        {
            using (var app = new TestApp())
            {
                app.CreateAdventure("Keep");
                var notes = addNote(app, "Map", "http://example.invalid/map.png", 1);

                // Notes[0] is the only note, the image one added with choice 1.
                app.Tap(notes.Notes[0].ShowDetailsCommand);

                var details = app.Screen<NoteDetailsViewModel>();
                // IsImage is true because the note was saved with the URL choice; Body holds the
                // address unchanged.
                Assert.Equal(new object[] { "Map", "http://example.invalid/map.png", true }, new object[] { details.Title, details.Body, details.IsImage });
            }
        }

        [Fact]
        public void EditingANoteOpensItFilledInAndChangesThatNote()
        {
            using (var app = new TestApp())
            {
                app.CreateAdventure("Keep");
                var notes = addNote(app, "Gate", "locked");

                // The edit screen opens with the saved fields and IsEditing set.
                app.Tap(notes.Notes[0].EditCommand);
                var maintenance = app.Screen<NoteMaintenanceViewModel>();
                Assert.Equal(new object[] { "Gate", "locked", true }, new object[] { maintenance.NoteTitle, maintenance.NoteDetails, maintenance.IsEditing });
                maintenance.NoteDetails = "open";
                app.Tap(maintenance.SaveCommand);

                // Single proves that saving an edit changes the existing note rather than adding a
                // second one.
                Assert.Equal("open", notes.Notes.Single().Body);
            }
        }

        [Fact]
        public void DeletingANoteAsksFirst()
        {
            using (var app = new TestApp())
            {
                app.CreateAdventure("Keep");
                var notes = addNote(app, "Gate", "locked");

                app.Tap(notes.Notes[0].RequestDeleteCommand);
                // Answering "No" to the confirmation keeps the note, so the same command is tapped
                // again below.
                app.Answer("No");
                Assert.Single(notes.Notes);
                app.Tap(notes.Notes[0].RequestDeleteCommand);
                app.Answer("Yes");

                Assert.Empty(notes.Notes);
                Assert.Equal("Note Gate Deleted!", app.LastToast);
            }
        }

        [Fact]
        public void NotesWithMarkupCharactersSurviveSavingAndLoading()
        {
            using (var app = new TestApp())
            {
                app.CreateAdventure("Keep");
                // The title and body hold &, < and >, which XML markup must escape or enclose.
                addNote(app, "Salt & <pepper>", "a > b & c");
                // Creating "Cave" opens it in place of "Keep", so loading KEEP afterwards has to
                // rebuild the notes from its file.
                var adventures = app.CreateAdventure("Cave");

                // CreateAdventure returns the Adventures tab, where the adventure appears under
                // its upper-case title.
                app.Tap(adventures.Adventures.First(a => a.Title == "KEEP").LoadCommand);

                var note = app.Tab<NotesViewModel>("Notes").Notes.Single();
                Assert.Equal(new[] { "Salt & <pepper>", "a > b & c" }, new[] { note.Title, note.Body });
            }
        }
    }
}
