/*
 * Sets up the MvvmCross application. Initialize registers services, file stores and factories by
 * naming convention, then registers the screen view models as lazily built singletons and the
 * command classes as per-resolve types, and finally makes MainViewModel the start screen. The
 * class also holds static, settable process-wide values: screen sizes, a WPF flag and a shared log
 * list.
 */
using DND5E.Core.Services;
using DND5E.Core.ViewModels;
using DND5E.Core.ViewModels.Adventures;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using System.Collections.Generic;
using DND5E.Core.ViewModels.Adventures.Commands;
using DND5E.Core.ViewModels.Camp;
using DND5E.Core.ViewModels.Combat;
using DND5E.Core.ViewModels.Encounters;
using DND5E.Core.ViewModels.Encounters.Commands;
using DND5E.Core.ViewModels.Monsters;
using DND5E.Core.ViewModels.Monsters.Commands;
using DND5E.Core.ViewModels.Notes;
using DND5E.Core.ViewModels.Notes.Commands;
using DND5E.Core.ViewModels.Options;
using DND5E.Core.ViewModels.Players;
using DND5E.Core.ViewModels.Players.Commands;
using DND5E.Core.ViewModels.Tools;
using DND5E.Core.ViewModels.Actions.Commands;

namespace DND5E.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
           // Each creatable type in this assembly whose name ends in "Service" is registered under
           // every interface it implements. The instance is built on first resolve and reused
           // afterwards. The FileStore and Factory blocks below follow the same pattern.
           CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

           CreatableTypes()
                .EndingWith("FileStore")
                .AsInterfaces()
                .RegisterAsLazySingleton();

           CreatableTypes()
                .EndingWith("Factory")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            // Each view model is constructed on first resolve, and later resolves return that same
            // instance.
            Mvx.LazyConstructAndRegisterSingleton(() => new MainViewModel());
            // IDropboxService is resolved only when this view model is first built, which relies
            // on the convention registration above.
            Mvx.LazyConstructAndRegisterSingleton(() => new AdventuresViewModel(Mvx.Resolve<IDropboxService>()));
            Mvx.LazyConstructAndRegisterSingleton(() => new NotesViewModel());
            Mvx.LazyConstructAndRegisterSingleton(() => new PlayersViewModel());
            Mvx.LazyConstructAndRegisterSingleton(() => new MonstersViewModel());
            Mvx.LazyConstructAndRegisterSingleton(() => new EncountersViewModel());
            Mvx.LazyConstructAndRegisterSingleton(() => new OptionsViewModel());
            Mvx.LazyConstructAndRegisterSingleton(() => new CampViewModel());
            Mvx.LazyConstructAndRegisterSingleton(() => new BattleViewModel());
            Mvx.LazyConstructAndRegisterSingleton(() => new ToolsViewModel());

            // RegisterType with a factory builds a new command on each resolve, unlike the
            // singletons above. IAlertService is resolved at that moment.
            Mvx.RegisterType(() => new CreateAdventureCommand(Mvx.Resolve<IAlertService>()));
            Mvx.RegisterType(() => new SaveAdventureCommand(Mvx.Resolve<IAlertService>()));
            Mvx.RegisterType(() => new LoadAdventureCommand(Mvx.Resolve<IAlertService>()));
            Mvx.RegisterType(() => new UploadAdventureCommand(Mvx.Resolve<IAlertService>(), Mvx.Resolve<IDropboxService>()));
            Mvx.RegisterType(() => new SaveNoteCommand());
            Mvx.RegisterType(() => new SavePlayerCommand());
            Mvx.RegisterType(() => new SaveMonsterCommand());
            Mvx.RegisterType(() => new SaveEncounterCommand());
            Mvx.RegisterType(() => new SaveActionCommand());
            Mvx.RegisterType(() => new SaveTraitCommand());
            Mvx.RegisterType(() => new SaveTrackerCommand());
            // MainViewModel is the first view model shown at launch.
            RegisterAppStart<MainViewModel>();
        }

        public const bool IsFreeware = true;

        /// <summary>
        /// These static values are zero until assigned; nothing here checks them.
        /// </summary>
        public static int ScreenWidth { get; set; }
        
        public static int ScreenHeight { get; set; }
        
        public static int ScreenWidthInPx { get; set; }
        
        public static int ScreenHeightInPx { get; set; }

        public static bool IsWpf { get; set; }

        private static List<string> _log;
        /// <summary>
        /// _log stays null until a list is assigned, so callers must set it before adding entries.
        /// The setter replaces the reference only when the new value differs.
        /// </summary>
        public static List<string> Log
        {
            get { return _log; }
            set
            {
                if (value != _log)
                {
                    _log = value;
                }
            }
        }
    }
}
