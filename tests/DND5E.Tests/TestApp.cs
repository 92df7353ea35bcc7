using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using Android.App;
using DND5E.Core.ViewModels.Adventures;
using DND5E.Core.ViewModels.Monsters;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DND5E.Tests
{
    /// <summary>
    /// Boots the app as the start command does (HOME at a scratch folder, the Android stand-in
    /// launching the launcher activity), then acts as the user: tabs, typing, taps and dialog
    /// answers, each followed by the UI work the app posts.
    /// </summary>
    public sealed class TestApp : IDisposable
    {
        public string Home { get; } = Directory.CreateTempSubdirectory("app-test-").FullName;

        static TestApp()
        {
            // Each dialog's answer is awaited on a blocked pool thread; dialogs a test leaves open
            // keep theirs, so the pool gets room to start the next wait at once.
            ThreadPool.SetMinThreads(64, 64);
        }

        public TestApp()
        {
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("DROPBOX_STANDIN_DIR", Path.Combine(Home, "cloud"));
            // Work the app hands to other threads (dialogs, the cloud) may be busy a while on a loaded machine.
            Device.QuietPeriod = TimeSpan.FromMilliseconds(100);
            Device.Launch(Assembly.Load("DND5E.Droid"));
        }

        /// <summary>The view model of the screen the user sees (the current tab's on the main screen).</summary>
        public T Screen<T>() where T : class
        {
            var screen = (Device.ForegroundScreen as MvxActivity)?.ViewModel ?? (Device.ForegroundScreen as MvxTabActivity)?.ViewModel;
            return screen as T ?? throw new InvalidOperationException($"The screen shows {screen?.GetType().Name ?? Device.ForegroundScreen?.GetType().Name}, not {typeof(T).Name}");
        }

        public T Tab<T>(string name) where T : class
        {
            Device.TapTab(name);
            Run();
            return Screen<T>();
        }

        public void Tap(ICommand command)
        {
            Assert.NotNull(command);
            command.Execute(null);
            Run();
        }

        /// <summary>A line of the user's input to the device host (a gesture, typing into a field), as the start command reads it.</summary>
        public void Do(string line)
        {
            Program.Do(line);
            Run();
        }

        public void Answer(string button)
        {
            Device.Answer(button);
            // An awaited answer reaches the UI thread from a pool thread, which may start late.
            Device.WaitForPosted(TimeSpan.FromSeconds(1));
            Run();
        }

        public void Back()
        {
            Device.Back();
            Run();
        }

        public string LastToast => Device.Toasts.LastOrDefault();

        /// <summary>Creates an adventure on the Adventures tab, which opens it.</summary>
        public AdventuresViewModel CreateAdventure(string name)
        {
            var adventures = Tab<AdventuresViewModel>("Adventures");
            Tap(adventures.ShowAdventureAddCommand);
            var create = Screen<CreateAdventureViewModel>();
            create.AdventureName = name;
            Tap(create.CreateCommand);
            return adventures;
        }

        /// <summary>Adds each monster from the database on the Monsters tab.</summary>
        public MonstersViewModel AddMonsters(params string[] names)
        {
            var monsters = Tab<MonstersViewModel>("Monsters");
            Tap(monsters.FromDatabaseCommand);
            var database = Screen<MonsterDatabaseViewModel>();
            foreach (var name in names)
            {
                database.SearchText = name;
                Tap(database.FilteredMonsters.Single(m => m.Name == name).AddMonsterFromDatabaseCommand);
            }
            Back();
            return monsters;
        }

        /// <summary>Runs the app's UI work until the condition holds (work on other threads comes back on its own time).</summary>
        public static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
                Run();
            Assert.True(condition());
        }

        public string File(string name) => System.IO.File.ReadAllText(Path.Combine(Home, "Adventures", name));

        /// <summary>Runs the posted UI work; an error the app reports (its Error dialog) fails the test.</summary>
        private static void Run()
        {
            Device.RunPending();
            var dialog = Device.OpenDialog;
            Assert.False(dialog != null && dialog.Title == "Error", dialog?.Message);
        }

        public void Dispose()
        {
            Directory.Delete(Home, true);
        }
    }
}
