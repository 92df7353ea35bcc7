/*
 * Models one encounter as a bindable view model: a named set of monster combatants with an XP
 * total and commands to start, edit or delete it. Starting runs canEncounterRun, which refuses an
 * empty list, sends encounters whose highest numeric monster level exceeds 3 to FreewareViewModel,
 * and otherwise makes a Battle for this encounter the current adventure's ActiveBattle. Outside
 * WPF it then opens the initiative screen; StartCombatWpf runs the same checks without that
 * navigation. Deleting removes the entry from the current adventure's Encounters after the user
 * confirms.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using DND5E.Core.Controllers;
using DND5E.Core.Services;
using DND5E.Core.ViewModels;
using DND5E.Core.ViewModels.Combat;
using DND5E.Core.ViewModels.Encounters;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace DND5E.Core.Models
{
    public class Encounter : ViewModelBase
    {
        private readonly EncountersViewModel _viewModel;

        private string _name;
        private int _xp;
        private ObservableCollection<Combatant> _monsters;
        public string Notes;
        public string Treasure;
        private IMvxCommand _startEncounterCommand;
        private IMvxCommand _deleteEncounterCommand;

        /// <summary>
        /// Built once and cached, so every read returns the same command instance.
        /// </summary>
        public IMvxCommand StartEncounterCommand => _startEncounterCommand ?? (_startEncounterCommand = new MvxCommand(canEncounterRun));

        private void canEncounterRun()
        {
            try
            {
                if (Monsters.Count == 0)
                {
                    AlertService.ShowToast("No Monsters in Encounter!");
                    return;
                }

                // Levels above 3 stop here after showing FreewareViewModel; no Battle is created.
                if (MaxMonsterLevel > 3)
                {
                    ShowViewModel<FreewareViewModel>();
                    return;
                }

                var battleViewModel = new Battle() { EncounterUsed = this };
                // The new Battle replaces any ActiveBattle already set on the current adventure.
                AdventureController.GetInstance().CurrentAdventure.ActiveBattle = battleViewModel;
                if (!App.IsWpf)
                {
                    ShowViewModel<SetPlayerInitiativeViewModel>();
                }
            }
            catch (Exception ex)
            {
                // Errors are reported through the alert service resolved from the container rather
                // than passed on to the command caller.
                var alerts = Mvx.Resolve<IAlertService>();
                alerts.ReportError(ex.Message, ex.StackTrace);
            }
        }
        /// <summary>
        /// A new command is made on each read; the encounter's Id is passed as the navigation
        /// parameter id.
        /// </summary>
        public IMvxCommand EditEncounterCommand => new MvxCommand(() => ShowViewModel<EncounterMaintenanceViewModel>(new { id = Id }));
        public IMvxCommand RequestDeleteEncounterCommand => _deleteEncounterCommand ?? (_deleteEncounterCommand = new MvxCommand(deleteEncounter));

        /// <summary>
        /// Being async void, it returns to the command at the first await; removal and the toast
        /// happen only when the dialog result is true.
        /// </summary>
        private async void deleteEncounter()
        {
            bool confirmed = await AlertService.ShowMessageAsync("Delete?", "Are you sure you want to delete this encounter?", "No", "Yes");
            if (confirmed)
            {
                AdventureController.GetInstance().CurrentAdventure.Encounters.Remove(this);
                AlertService.ShowToast($"Encounter {Name} Deleted!");
            }
        }

        /// <summary>
        /// Each encounter gets a fresh Guid and an empty Monsters collection, so counts and sums
        /// start at zero.
        /// </summary>
        public Encounter(EncountersViewModel viewModel)
        {
            _viewModel = viewModel;
            Id = Guid.NewGuid();
            Monsters = new ObservableCollection<Combatant>();
        }

        public Guid Id { get; set; }
        public EncounterMaintenanceViewModel Parent { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }
        public ObservableCollection<Combatant> Monsters
        {
            get { return _monsters; }
            set
            {
                _monsters = value;
                RaisePropertyChanged(() => Monsters);
            }
        }

        public int Xp
        {
            get { return _xp; }
            set
            {
                _xp = value;
                RaisePropertyChanged(() => Xp);
            }
        }

        public void CalculateXp()
        {
            // Sums each monster's Xp times its Qty, e.g. one 100 XP monster and three 50 XP
            // monsters give 250, then copies it to Parent.Xp; Parent must be set first or the next
            // line throws a NullReferenceException.
            Xp = _monsters.Sum(m => m.Xp * m.Qty);
            Parent.Xp = Xp;
        }

        /// <summary>
        /// Highest numeric level among monsters. Non-integer levels such as "1/2" are skipped.
        /// </summary>
        public int MaxMonsterLevel
        {
            get
            {
                // Starting at 0 means an empty list, or one with only fractional levels, returns 0
                // and passes the level check.
                int max = 0;

                foreach (var monster in Monsters)
                {
                    var isInt = int.TryParse(monster.Level, out int level);
                    if (isInt == false)
                    {
                        continue;
                    }

                    if (max < level)
                    {
                        max = level;
                    }
                }
                
                return max;
            }
        }

        /// <summary>
        /// Runs the same checks and Battle setup as StartEncounterCommand, but on WPF no navigation
        /// follows.
        /// </summary>
        public void StartCombatWpf()
        {
            canEncounterRun();
        }
    }
}
