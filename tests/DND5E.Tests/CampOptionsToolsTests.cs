/*
 * Drives the app through TestApp by tapping commands on tab and screen view models, then checks
 * view-model state, toasts and the saved adventure files. The Dice tests at the end call
 * Dice.RollDiceExpression directly instead. The UI tests each build their own TestApp inside a
 * using block. The session test also needs a real session server running in-process. The lazy
 * sessionServerLog starts that server, sends all console output into one shared log and sets
 * SESSION_SYNC_URL. The test reads that log to see what the server received.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using DND5E.Core.Models;
using DND5E.Core.ViewModels.Adventures;
using DND5E.Core.ViewModels.Camp;
using DND5E.Core.ViewModels.Combat;
using DND5E.Core.ViewModels.Encounters;
using DND5E.Core.ViewModels.Monsters;
using DND5E.Core.ViewModels.Options;
using DND5E.Core.ViewModels.Players;
using DND5E.Core.ViewModels.Tools;
using Xunit;

namespace DND5E.Tests
{
    public class CampOptionsToolsTests
    {
        /// <summary>
        /// The session server, started once per test process on a free loopback port: WebViewHelper
        /// reads SESSION_SYNC_URL once per process. What the server prints is kept here.
        /// </summary>
        private static readonly Lazy<StringWriter> sessionServerLog = new Lazy<StringWriter>(() =>
        {
            // Binding to port 0 lets the OS choose a free loopback port. The probe is stopped at
            // once so the server thread can bind that same port number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var log = new StringWriter();
            // Console output is replaced for the whole process, so anything the server prints ends
            // up in log. The Synchronized wrapper locks each write coming from the server thread.
            Console.SetOut(TextWriter.Synchronized(log));
            // This has to be in place before any TestApp reads it. That is why the session test
            // takes sessionServerLog.Value before it constructs its app.
            Environment.SetEnvironmentVariable("SESSION_SYNC_URL", $"http://127.0.0.1:{port}/");
            // The thread is a background thread, so the running server does not keep the test
            // process alive. The port number is the server's only argument.
            new Thread(() => SessionServer.Program.Main(new[] { port.ToString() })) { IsBackground = true }.Start();
            // The wait gives up after 10 seconds. If the startup line never appears, the assert
            // throws inside the Lazy factory, and with the default Lazy mode that exception is
            // cached and rethrown on every later read of Value.
            Assert.True(SpinWait.SpinUntil(() => log.ToString().Contains("session server on"), TimeSpan.FromSeconds(10)));
            return log;
        });

        /// <summary>
        /// Adds a player through the UI: open the maintenance screen from the Players tab, fill in
        /// a name and 10 maximum hit points, then save.
        /// </summary>
        private static void addPlayer(TestApp app, string name)
        {
            app.Tap(app.Tab<PlayersViewModel>("Players").AddPlayerCommand);
            app.Screen<PlayerMaintenanceViewModel>().Name = name;
            app.Screen<PlayerMaintenanceViewModel>().MaxHitPoints = 10;
            app.Tap(app.Screen<PlayerMaintenanceViewModel>().SaveCommand);
        }

        /// <summary>
        /// Camp lists players in the order they were added, which is Ana then Bo.
        /// </summary>
        [Fact]
        public void CampListsThePlayersSelectsOneAtATimeAndALongPressShowsTheCard()
        {
            using (var app = new TestApp())
            {
                app.CreateAdventure("Keep");
                addPlayer(app, "Ana");
                addPlayer(app, "Bo");
                var camp = app.Tab<CampViewModel>("Camp");
                Assert.Equal(new[] { "Ana", "Bo" }, camp.Players.Select(p => p.Name));

                // app.Do runs a text gesture against a list on the current screen.
                app.Do("select Players[0]");
                app.Do("select Players[1]");
                // Selecting Bo after Ana leaves only Bo selected, so at most one player is
                // selected at a time.
                Assert.Equal(new[] { false, true }, camp.Players.Select(p => p.IsSelected));

                app.Do("longpress Players[0]");
                Assert.Equal("Ana", app.Screen<CombatantCardViewModel>().Combatant.Name);
            }
        }

        /// <summary>
        /// Options are stored per adventure: switching adventures reloads them, and edits land in
        /// whichever adventure is open.
        /// </summary>
        [Fact]
        public void OptionsShowAndSaveTheOpenAdventuresOwnValues()
        {
            using (var app = new TestApp())
            {
                app.CreateAdventure("Keep");
                var options = app.Tab<OptionsViewModel>("Options");
                options.LabelByNumber = true;
                options.LabelByNumberByGroup = true;
                options.MonsterInitByGroup = false;
                options.UseAverageHitPointsForMonsters = true;
                options.RollInitiativeEachRound = true;
                options.ShowImagesOnMainCombatList = true;
                // Creating Cave makes it the open adventure, so the options go back to their
                // defaults for Cave.
                app.CreateAdventure("Cave");
                Assert.False(app.Tab<OptionsViewModel>("Options").LabelByNumber);
                // options is still the same instance (checked below), so this edit belongs to
                // Cave. That is why LabelAZ shows up in CAVE.5EA and LabelByAlpha is false once
                // Keep is back.
                options.LabelByAlpha = true;

                var adventures = app.Tab<AdventuresViewModel>("Adventures");
                // Adventure titles are listed in upper case, so "Keep" is found as "KEEP".
                app.Tap(adventures.Adventures.Single(a => a.Title == "KEEP").LoadCommand);
                var refreshed = false;
                // The handler is attached after the load. Showing the tab on the next line is what
                // raises PropertyChanged with an empty name, meaning all properties have changed.
                options.PropertyChanged += (s, e) => refreshed |= string.IsNullOrEmpty(e.PropertyName);
                Assert.Same(options, app.Tab<OptionsViewModel>("Options"));
                Assert.True(refreshed);
                Assert.Equal("Keep", options.AdventureName);
                // These are the values set on Keep at the start, read in the listed order.
                // LabelByAlpha is the only false among the ones set to true, because it was set
                // while Cave was open.
                Assert.Equal(new[] { false, true, true, false, true, true, true },
                    new[] { options.LabelByAlpha, options.LabelByNumber, options.LabelByNumberByGroup, options.MonsterInitByGroup,
                            options.UseAverageHitPointsForMonsters, options.RollInitiativeEachRound, options.ShowImagesOnMainCombatList });
                // The file elements have their own names, independent of the property names.
                Assert.Contains("<LabelAZ>True</LabelAZ>", app.File("CAVE.5EA"));
                Assert.Contains("<GroupN>True</GroupN>", app.File("KEEP.5EA"));
                Assert.Contains("<RollSingleInitForMonster>False</RollSingleInitForMonster>", app.File("KEEP.5EA"));
            }
        }

        /// <summary>
        /// Creates a session, confirms the second create is refused, checks the server receives the
        /// current combatant after Next, and checks it gets the delete when the session is removed.
        /// </summary>
        [Fact]
        public void ASessionIsCreatedOnceUpdatedOnEachBattleTurnAndRemoved()
        {
            // Reading Value first starts the server and sets the sync URL before the TestApp
            // exists.
            var server = sessionServerLog.Value;
            using (var app = new TestApp())
            {
                app.CreateAdventure("Keep");
                addPlayer(app, "Ana");
                var monsters = app.Tab<MonstersViewModel>("Monsters");
                app.Tap(monsters.FromDatabaseCommand);
                // Orc is the only monster added, so FilteredMonsters.Single() below picks it on
                // the encounter screen.
                app.Tap(app.Screen<MonsterDatabaseViewModel>().FilteredMonsters.Single(m => m.Name == "Orc").AddMonsterFromDatabaseCommand);
                app.Back();
                app.Tap(app.Tab<EncountersViewModel>("Encounters").AddEncounterCommand);
                app.Screen<EncounterMaintenanceViewModel>().Name = "Gate";
                app.Tap(app.Screen<EncounterMaintenanceViewModel>().ShowMonstersCommand);
                app.Tap(app.Screen<EncounterMonstersViewModel>().FilteredMonsters.Single().AddToEncounterCommand);
                app.Back();
                app.Tap(app.Screen<EncounterMaintenanceViewModel>().SaveCommand);

                var options = app.Tab<OptionsViewModel>("Options");
                // Creating a session is asynchronous. The toast count is taken first so WaitFor
                // can poll until a new toast arrives.
                var toasts = Device.Toasts.Count;
                // A fresh name on each run keeps the shared server from already holding a session
                // with that name.
                options.GameSyncSessionName = "table-" + Guid.NewGuid().ToString("N");
                app.Tap(options.CreateSessionCommand);
                TestApp.WaitFor(() => Device.Toasts.Count > toasts);
                Assert.Equal("Session Created Sucessfully!", app.LastToast);
                Assert.Equal("Active Session = " + options.GameSyncSessionName, options.ActiveSessionName);
                // Once a session is active, a second create is refused straight away, so the toast
                // is checked without waiting.
                app.Tap(options.CreateSessionCommand);
                Assert.Equal("GameSync Session Already Created!", app.LastToast);

                app.Tap(app.Tab<EncountersViewModel>("Encounters").Encounters.Single().StartEncounterCommand);
                // Ana is the only combatant on this screen. The test relies on 25 beating the
                // Orc's initiative, so Ana goes first and Next moves to the Orc.
                app.Screen<SetPlayerInitiativeViewModel>().Combatants.Single().Initiative = 25;
                app.Tap(app.Screen<SetPlayerInitiativeViewModel>().StartCombatCommand);
                var battle = app.Screen<BattleViewModel>();
                app.Tap(battle.Next);
                Assert.Equal("Orc", battle.CurrentCombatant.Name);
                // The server log shows the posted data as XML. The wait lasts until an update
                // naming Orc as the current combatant arrives.
                TestApp.WaitFor(() => server.ToString().Contains("<CurrentCombatant><![CDATA[Orc]]></CurrentCombatant>"));
                Assert.Contains("/Data/Update name=" + options.GameSyncSessionName + " -> Success", server.ToString());

                // Ending combat asks a question first and then shows a message. The two answers
                // close them in that order.
                app.Tap(battle.EndCombat);
                app.Answer("Yes");
                app.Answer("Ok");
                toasts = Device.Toasts.Count;
                // The name is captured before removal, and the later assertion checks the server's
                // delete log against it.
                var name = options.GameSyncSessionName;
                app.Tap(app.Tab<OptionsViewModel>("Options").RemoveSessionCommand);
                TestApp.WaitFor(() => Device.Toasts.Count > toasts);
                Assert.Equal("Session Deleted Sucessfully!", app.LastToast);
                Assert.Contains("/Data/Delete name=" + name + " -> Success", server.ToString());
                Assert.Equal("", options.ActiveSessionName);
            }
        }

        /// <summary>
        /// Expressions are normalised for display, each successful roll is added to the history,
        /// and a bad expression leaves the history unchanged.
        /// </summary>
        [Fact]
        public void TheDiceRollerRollsAnExpressionListsTheRollsAndRefusesABadOne()
        {
            using (var app = new TestApp())
            {
                app.Tap(app.Tab<ToolsViewModel>("Tools").ShowDiceRollerCommand);
                var roller = app.Screen<DiceRollerViewModel>();
                roller.Expression = "2d6+3";
                app.Tap(roller.RollCommand);
                // Case and spaces are normalised: the expression is shown as 1d4-1.
                roller.Expression = "1D4 - 1";
                app.Tap(roller.RollCommand);
                // 1d4-1 ranges from 1-1 = 0 to 4-1 = 3.
                Assert.InRange(roller.Total, 0, 3);
                // The die's face is Total + 1. For example, a 3 on the die gives "1d4-1 = 3-1 =
                // 2".
                Assert.Equal($"1d4-1 = {roller.Total + 1}-1 = {roller.Total}", roller.ResultText);
                Assert.Equal(2, roller.Rolls.Count);
                // The history puts the newest roll first, so index 1 holds the earlier 2d6+3 with
                // both dice faces listed.
                Assert.Matches(@"^2d6\+3 = \d\+\d\+3 = \d+$", roller.Rolls[1]);

                roller.Expression = "2x6";
                app.Tap(roller.RollCommand);
                Assert.Equal("ERROR: 2x6 is not a dice expression such as 2d6+3.", app.LastToast);
                Assert.Equal(2, roller.Rolls.Count);
            }
        }

        /// <summary>
        /// Checks the layout of the rolled text: CRLF line endings, and each coin code followed by
        /// a positive count.
        /// </summary>
        [Fact]
        public void TreasureIsRolledForAChallengeBand()
        {
            using (var app = new TestApp())
            {
                var tools = app.Tab<ToolsViewModel>("Tools");
                app.Tap(tools.ShowIndividualTreasureCommand);
                var single = app.Screen<IndividualTreasureViewModel>();
                single.SelectedChallenge = "5-10";
                app.Tap(single.RollCommand);
                Assert.Matches(@"^(\S+ (CP|SP|EP|GP|PP): [1-9]\d*\r\n)+$", single.Result);
                app.Tap(single.Close);
                app.Tap(tools.ShowHoardTreasureCommand);
                var hoard = app.Screen<HoardTreasureViewModel>();
                hoard.SelectedChallenge = "5-10";
                app.Tap(hoard.RollCommand);
                // The hoard result begins with a Coin: heading, then indented coin lines, then a
                // blank line before the Gemstones section.
                Assert.Matches(@"^Coin:\r\n(   (CP|SP|EP|GP|PP): [1-9]\d*\r\n)+\r\nGemstones:", hoard.Result);
            }
        }

        [Fact]
        public void AboutShowsItsTitleAndCloses()
        {
            using (var app = new TestApp())
            {
                app.Tap(app.Tab<ToolsViewModel>("Tools").ShowAboutCommand);
                Assert.Equal("About", app.Screen<AboutViewModel>().Title);
                app.Tap(app.Screen<AboutViewModel>().Close);
                // Closing About goes back to the Tools screen.
                Assert.Equal("Tools", app.Screen<ToolsViewModel>().Title);
            }
        }

        /// <summary>Each sign stays on its own term (a "0" term too), and the dice text adds up to the total.</summary>
        [Theory]
        [InlineData("10-2d4", 2, 8)]
        [InlineData("1d4+0-5", -4, -1)]
        [InlineData("3d6-1d6-1", -4, 16)]
        public void ADiceExpressionAddsAndSubtractsEachTerm(string expression, int min, int max)
        {
            // The rolls are random, so each expression is rolled 20 times to cover more outcomes.
            for (var i = 0; i < 20; i++)
            {
                var result = Dice.RollDiceExpression(expression);
                Assert.Equal(expression, result.Expression);
                // The bounds are the dice extremes. For 10-2d4 they are 10-8 = 2 and 10-2 = 8. For
                // 3d6-1d6-1 they are 3-6-1 = -4 and 18-1-1 = 16.
                Assert.InRange(result.Total, min, max);
                // Adds up every signed integer in ResultString. For this to equal Total, each
                // subtracted die has to carry its own minus sign. For example, 2d4 rolling 3 and 2
                // gives 10-3-2 = 5.
                Assert.Equal(result.Total, Regex.Matches(result.ResultString, @"[+-]?\d+").Sum(m => int.Parse(m.Value)));
            }
        }

        [Fact]
        public void ABadDiceExpressionComesBackAsOneOnOneDie()
        {
            // The dice count is missing, and the parser falls back to one roll of 1d1, which
            // always totals 1.
            var result = Dice.RollDiceExpression("d6+1");
            Assert.Equal("1d1", result.Expression);
            Assert.Equal(1, result.Total);
        }
    }
}
