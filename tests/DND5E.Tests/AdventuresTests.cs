/*
 * End-to-end tests of the adventure list screen, run through a TestApp harness built fresh in a
 * using block for each test. Each test creates adventures through the harness, taps the commands
 * on the AdventuresViewModel and its rows, and answers any dialog with app.Answer after the tap
 * that opened it. It then checks the last toast, the open dialog, the tab visibility in
 * Device.Tabs and the .5EA files written under the harness's Adventures folder. The open adventure
 * that the commands act on is read back through
 * AdventureController.GetInstance().CurrentAdventure. The cloud test waits on background work by
 * polling with TestApp.WaitFor. The report test runs its own SMTP listener on a loopback port and
 * points the app at it through environment variables.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Adventures;
using DND5E.Core.ViewModels.Monsters;
using DND5E.Core.ViewModels.Notes;
using DND5E.Core.ViewModels.Players;
using DND5E.Droid.Services;
using MvvmCross.Platform;
using Xunit;

namespace DND5E.Tests
{
    public class AdventuresTests
    {
        [Fact]
        public void CreatingAnAdventureWritesItsFileListsItAndShowsTheTabs()
        {
            using (var app = new TestApp())
            {
                // The file name is the upper-cased name with a .5EA extension, and the list shows
                // that upper-cased title, while the name inside the file keeps its case: "Keep"
                // gives KEEP.5EA, titled "KEEP", holding "Keep".
                var adventures = app.CreateAdventure("Keep");
                Assert.Equal("Adventure Keep Created!", app.LastToast);
                Assert.Contains("<Name><![CDATA[Keep]]></Name>", app.File("KEEP.5EA"));
                Assert.Contains(adventures.Adventures, a => a.Title == "KEEP");
                // Each Device.Tabs entry pairs a tab name (Item1) with whether it is shown
                // (Item2); with an adventure open, every tab is shown.
                Assert.All(Device.Tabs, t => Assert.True(t.Item2));
            }
        }

        /// <summary>
        /// Null and all-blank names hit the empty-name check, and "keep" collides with the existing
        /// "Keep" because both map to KEEP.5EA.
        /// </summary>
        [Theory]
        [InlineData(null, "ERROR: Adventure name cannot be empty.")]
        [InlineData("   ", "ERROR: Adventure name cannot be empty.")]
        [InlineData("keep", "ERROR: Adventure with the name already exists.")]
        public void CreateRefusesAnEmptyNameAndOneThatExistsInAnyCase(string name, string toast)
        {
            using (var app = new TestApp())
            {
                app.CreateAdventure("Keep");
                // The note exists only in memory at this point, so finding "Gate" in the file
                // afterwards shows the refused create still saved the open adventure.
                AdventureController.GetInstance().CurrentAdventure.AddNote(new Note(Mvx.Resolve<NotesViewModel>()) { Title = "Gate", Body = "", Type = Note.TEXT });
                app.CreateAdventure(name);
                Assert.Equal(toast, app.LastToast);
                Assert.Contains("<Name><![CDATA[Keep]]></Name>", app.File("KEEP.5EA"));
                Assert.Contains("Gate", app.File("KEEP.5EA"));
                // Exactly one file means the refused name created no second file.
                Assert.Single(Directory.GetFiles(Path.Combine(app.Home, "Adventures")));
            }
        }

        /// <summary>
        /// The file round trip: notes, a player and a monster with actions, traits and conditions,
        /// an encounter and the options come back when the adventure is loaded again.
        /// </summary>
        [Fact]
        public void LoadingAnAdventureBringsBackWhatWasSaved()
        {
            using (var app = new TestApp())
            {
                app.CreateAdventure("Keep");
                var controller = AdventureController.GetInstance();
                var adventure = controller.CurrentAdventure;
                adventure.AddNote(new Note(Mvx.Resolve<NotesViewModel>()) { Title = "Gate", Body = "locked", Type = Note.TEXT });
                // The player carries one entry in each list the file format stores: actions,
                // traits, trackers and conditions.
                var player = new Combatant(Mvx.Resolve<PlayersViewModel>()) { Name = "Ana", PlayerName = "Bo", Race = new Race { Name = "Elf" }, Dexterity = 16, MaxHitPoints = 12 };
                player.Actions.Add(new Action(player.Id) { Title = "Rapier", ToHit = 5, Damage = "1d8+3" });
                player.Traits.Add(new BasicInformation { Name = "Darkvision", Description = "60 ft" });
                player.Trackers.Add(new BasicInformation(true) { Name = "Arrows", Description = "20" });
                player.Conditions.Add(new Condition("Prone", "down"));
                controller.AddPlayer(player);
                // Both the wolf's "Bite" action and its "Pack Tactics" trait come from the
                // harness's monster entry, not from this test.
                app.AddMonsters("Dire Wolf");
                adventure.LabelAZ = true;
                // Creating a second adventure moves the open adventure away from Keep, so the load
                // below must read Keep back from its file.
                app.CreateAdventure("Cave");

                var adventures = app.Tab<AdventuresViewModel>("Adventures");
                app.Tap(adventures.Adventures.First(a => a.Title == "KEEP").LoadCommand);

                adventure = controller.CurrentAdventure;
                Assert.Equal("Keep", adventure.Title);
                Assert.True(adventure.LabelAZ);
                Assert.Equal("locked", adventure.Notes.Single().Body);
                var ana = adventure.Players.Single();
                // The five fields are compared as boxed object arrays in one assert; the ints 16
                // and 12 compare by value.
                Assert.Equal(new object[] { "Ana", "Bo", "Elf", 16, 12 }, new object[] { ana.Name, ana.PlayerName, ana.Race.Name, ana.Dexterity, ana.MaxHitPoints });
                Assert.Equal("1d8+3", ana.Actions.Single().Damage);
                Assert.Equal(ana.Id, ana.Actions.Single().CombatantId);
                Assert.Equal("Darkvision", ana.Traits.Single().Name);
                Assert.Equal("Arrows", ana.Trackers.Single().Name);
                var wolf = adventure.Monsters.Single();
                Assert.Equal(new[] { "Bite" }, wolf.Actions.Select(a => a.Title));
                Assert.Equal("Pack Tactics", wolf.Traits.Single().Name);
                // The condition is checked in the saved file rather than on the reloaded player.
                Assert.Contains("<Name><![CDATA[Prone]]></Name>", app.File("KEEP.5EA"));
            }
        }

        [Fact]
        public void AFileWithCharactersXmlRejectsIsFixedWhenLoaded()
        {
            using (var app = new TestApp())
            {
                var adventures = app.CreateAdventure("Keep");
                // The name becomes plain text, and a note with a raw & and < is injected, neither
                // of which an XML parser accepts. The Replace depends on "<Notes>" being followed
                // by CRLF in the written file: if that changes, nothing is injected and Single()
                // below fails.
                var old = app.File("KEEP.5EA").Replace("<Name><![CDATA[Keep]]></Name>", "<Name>Old</Name>")
                    .Replace("<Notes>\r\n", "<Notes>\r\n<Note><Title>Salt & pepper</Title><Type>Text</Type><Body>a < b</Body></Note>\r\n");
                File.WriteAllText(Path.Combine(app.Home, "Adventures", "OLD.5EA"), old);
                // The same, with the lines indented as an editor leaves them.
                File.WriteAllText(Path.Combine(app.Home, "Adventures", "INDENTED.5EA"), old.Replace("\r\n", "\r\n  "));
                // Rereads the folder, so the two files written by hand appear as rows.
                adventures.LoadAdventures();

                foreach (var title in new[] { "OLD", "INDENTED" })
                {
                    app.Tap(adventures.Adventures.First(a => a.Title == title).LoadCommand);

                    var note = AdventureController.GetInstance().CurrentAdventure.Notes.Single();
                    // Both special characters come back verbatim, from the flush-left file and
                    // from the indented one.
                    Assert.Equal(new[] { "Salt & pepper", "a < b" }, new[] { note.Title, note.Body });
                }

                // A torn file stays broken once fixed, and is reported. Not app.Tap, which fails a test on the Error dialog.
                File.WriteAllText(Path.Combine(app.Home, "Adventures", "TORN.5EA"), "<Adventure><Name>Salt & pepper");
                // The torn file lacks its closing tags, so the fix-up still leaves it unreadable
                // and loading ends in the error dialog.
                adventures.LoadAdventures();
                adventures.Adventures.First(a => a.Title == "TORN").LoadCommand.Execute(null);
                Assert.StartsWith("There was an error loading this file.", Device.OpenDialog.Message);
            }
        }

        [Fact]
        public void SavingFromAnyRowWritesTheOpenAdventureUnderItsOwnName()
        {
            using (var app = new TestApp())
            {
                app.CreateAdventure("Dragon");
                var adventures = app.CreateAdventure("Keep");
                // Snapshot of Dragon's file before the save, to prove later that it was left byte
                // for byte.
                var dragon = app.File("DRAGON.5EA");
                AdventureController.GetInstance().CurrentAdventure.AddNote(new Note(Mvx.Resolve<NotesViewModel>()) { Title = "Gate", Body = "", Type = Note.TEXT });

                // The Save tap is on the Dragon row, but the open adventure is Keep.
                app.Tap(adventures.Adventures.First(a => a.Title == "DRAGON").SaveCommand);

                // Both the toast and the write go to Keep, and Dragon's file is unchanged.
                Assert.Equal("Adventure Keep Saved!", app.LastToast);
                Assert.Equal(dragon, app.File("DRAGON.5EA"));
                Assert.Contains("Gate", app.File("KEEP.5EA"));
            }
        }

        [Fact]
        public void DeletingAsksFirstAndClosesTheOpenAdventure()
        {
            using (var app = new TestApp())
            {
                var adventures = app.CreateAdventure("Keep");
                var keep = adventures.Adventures.Single();

                app.Tap(keep.DeleteCommand);
                // "No" leaves the file in place.
                app.Answer("No");
                Assert.True(File.Exists(Path.Combine(app.Home, "Adventures", "KEEP.5EA")));

                app.Tap(keep.DeleteCommand);
                app.Answer("Yes");
                // Leaving the main screen saves the open adventure, as a later test shows. The
                // file still being gone afterwards proves the deleted adventure was closed and not
                // written back.
                app.Tap(adventures.ShowAdventureAddCommand);

                Assert.Empty(adventures.Adventures);
                Assert.Null(AdventureController.GetInstance().CurrentAdventure);
                Assert.False(File.Exists(Path.Combine(app.Home, "Adventures", "KEEP.5EA")));
            }
        }

        [Fact]
        public void DeletingTheOpenAdventureHidesItsTabsUntilAnotherOpens()
        {
            using (var app = new TestApp())
            {
                var adventures = app.CreateAdventure("Keep");
                app.Tap(adventures.Adventures.Single().DeleteCommand);
                app.Answer("Yes");
                // With no adventure open, only these two tabs stay shown, in this order.
                Assert.Equal(new[] { "Adventures", "Tools" }, Device.Tabs.Where(t => t.Item2).Select(t => t.Item1));
                app.CreateAdventure("Cave");
                Assert.All(Device.Tabs, t => Assert.True(t.Item2));
            }
        }

        [Fact]
        public void LeavingTheMainScreenSavesTheOpenAdventure()
        {
            using (var app = new TestApp())
            {
                var adventures = app.CreateAdventure("Keep");
                // The option is set in memory only, with nothing saved yet.
                AdventureController.GetInstance().CurrentAdventure.RollInitiativeEachRound = true;

                // Leaving for the add screen is the only step between the change and the check of
                // the file.
                app.Tap(adventures.ShowAdventureAddCommand);

                Assert.Contains("<RollInitiativeEachRound>True</RollInitiativeEachRound>", app.File("KEEP.5EA"));
            }
        }

        [Fact]
        public void TheCloudLogsInUploadsListsDownloadsAndForgetsTheTokenOnLogout()
        {
            using (var app = new TestApp())
            {
                var adventures = app.CreateAdventure("Keep");
                // The first tap logs in; the button text and a stored "dropboxAccessToken" setting
                // show the login took.
                app.Tap(adventures.DropboxLogin);
                Assert.Equal("LOGOUT", adventures.DropboxAuthenticationButtonText);
                Assert.False(string.IsNullOrEmpty(ApplicationSettings.GetAppSettingsFile("dropboxAccessToken")));
                app.Tap(adventures.Adventures.Single().UploadCommand);
                // The upload finishes in the background, so the test polls until its success toast
                // appears.
                TestApp.WaitFor(() => app.LastToast == "Adventure uploaded to dropbox!");
                // Removing the local copy means the later content check can only pass if the
                // download wrote the file.
                File.Delete(Path.Combine(app.Home, "Adventures", "KEEP.5EA"));

                app.Tap(adventures.ShowAdventureDownloadCommand);
                var download = app.Screen<AdventureDownloadViewModel>();
                // Files is null until the listing arrives, hence the ?. in the wait.
                TestApp.WaitFor(() => download.Files?.Count > 0);
                var kept = download.SelectedFile = download.Files.Single(f => f.Filename == "KEEP.5EA");
                app.Tap(download.Download);
                TestApp.WaitFor(() => app.LastToast == "Adventure Downloaded Successfully!");
                // A path for a file that was never uploaded must end in the failure toast rather
                // than an exception.
                download.SelectedFile = new DropboxFile { Filename = "GONE.5EA", DropboxFilePath = kept.DropboxFilePath.Replace("KEEP", "GONE") };
                app.Tap(download.Download);
                TestApp.WaitFor(() => app.LastToast == "ERROR: Dropbox File Failed to Download.");
                app.Tap(download.Close);

                Assert.Contains("Keep", app.File("KEEP.5EA"));
                // After the download screen closes, the list shows KEEP again.
                Assert.Contains(adventures.Adventures, a => a.Title == "KEEP");
                // The second tap logs out, which clears the stored token and puts the button back
                // to LOGIN.
                app.Tap(adventures.DropboxLogin);
                Assert.Equal("LOGIN", adventures.DropboxAuthenticationButtonText);
                Assert.True(string.IsNullOrEmpty(ApplicationSettings.GetAppSettingsFile("dropboxAccessToken")));
            }
        }

        /// <summary>An adventure whose file is gone fails to load; "Send Report" mails the error to the mail server.</summary>
        [Fact]
        public void SendReportMailsTheReportedError()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint
            // below.
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            // Both variables are set before the TestApp is built, and they point the app's mail
            // sending at this listener.
            System.Environment.SetEnvironmentVariable("SMTP_HOST", "127.0.0.1");
            System.Environment.SetEnvironmentVariable("SMTP_PORT", ((IPEndPoint)server.LocalEndpoint).Port.ToString());
            // A minimal SMTP server for one connection: a 220 greeting, then 250 to every command
            // until DATA, then 354, the message up to a line with a lone ".", and a final 250. It
            // returns the decoded message body.
            var mail = Task.Run(() =>
            {
                using (var client = server.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream()))
                using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                {
                    // The app leaves its mail client open, so no QUIT follows: the message is all.
                    writer.WriteLine("220 ready");
                    while (reader.ReadLine() != "DATA")
                        writer.WriteLine("250 ok");
                    writer.WriteLine("354 go on");
                    // Undone: the doubled leading dot, then quoted-printable (a line ending in "=" goes on; =XX is a byte).
                    var data = new StringBuilder();
                    for (var line = reader.ReadLine(); line != "."; line = reader.ReadLine())
                    {
                        // SMTP doubles a dot at the start of a line, so one dot is removed; the
                        // lone "." that ends the message has already stopped the loop.
                        line = line.StartsWith(".") ? line.Substring(1) : line;
                        // A trailing "=" marks a soft line break and is dropped with no CRLF
                        // added, so "ab=" followed by "cd" becomes "abcd\r\n".
                        data.Append(line.EndsWith("=") ? line[..^1] : line + "\r\n");
                    }
                    writer.WriteLine("250 ok");
                    // Each =XX becomes the character with that hex code, so "=3D" turns back into
                    // "=".
                    return Regex.Replace(data.ToString(), "=([0-9A-F]{2})", m => ((char)System.Convert.ToByte(m.Groups[1].Value, 16)).ToString());
                }
            });
            using (var app = new TestApp())
            {
                var adventures = app.CreateAdventure("Keep");
                app.CreateAdventure("Cave");
                // With its file gone, loading KEEP fails and opens the Error dialog.
                File.Delete(Path.Combine(app.Home, "Adventures", "KEEP.5EA"));
                // Not app.Tap, which fails a test on the Error dialog.
                adventures.Adventures.Single(a => a.Title == "KEEP").LoadCommand.Execute(null);
                Assert.Equal("Error", Device.OpenDialog.Title);
                var report = Device.OpenDialog.Message;
                app.Answer("Send Report");
                // The send gets up to ten seconds to reach the listener.
                Assert.True(mail.Wait(10000));
                // The whole dialog message must appear in the decoded mail body.
                Assert.Contains(report, mail.Result);

                // With no mail server listening, a toast says the send failed, and the app goes on.
                server.Stop();
                // The listener was stopped just before this, so the same failed load now leads to
                // a send that cannot connect.
                adventures.Adventures.Single(a => a.Title == "KEEP").LoadCommand.Execute(null);
                app.Answer("Send Report");
                // The failure shows only as a toast, and the test goes on.
                TestApp.WaitFor(() => app.LastToast == "ERROR: Report Failed to Send.");
            }
        }
    }
}
