/*
 * Holds the state of one battle: the combatant list and its turn order, the round counter, and a
 * message log. Combatants, Round and BattleLog raise change notices so views refresh. Order values
 * and the list order are kept in step by SetOrderToIndex, which writes list positions into Order,
 * and SortCombatantsByOrder, which rebuilds the list from Order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DND5E.Core.ViewModels;

namespace DND5E.Core.Models
{
    public class Battle : ViewModelBase
    {
        private ObservableCollection<Combatant> _combatants;
        public ObservableCollection<Combatant> PreStartList;

        public Encounter EncounterUsed;
        public Combatant CurrentCombatant;
        public Combatant CurrentActor;

        /// <summary>
        /// Starts at round 0 with empty lists and no encounter, current combatant or actor.
        /// </summary>
        public Battle()
        {
            PreStartList = new ObservableCollection<Combatant>();
            Combatants = new ObservableCollection<Combatant>();
            EncounterUsed = null;
            CurrentCombatant = null;
            CurrentActor = null;
            Round = 0;
            BattleLog = new ObservableCollection<string>();
        }

        public ObservableCollection<Combatant> Combatants
        {
            get
            {
                return _combatants;
            }
            set
            {
                _combatants = value;
                this.RaisePropertyChanged(() => Combatants);
            }
        }

        public Combatant SelectedCombatant { get; set; }
        private ObservableCollection<String> _battleLog;

        private int _round;

        public int Round
        {
            get { return _round; }
            // Setting the value it already holds raises no change notice.
            set
            {
                if (value == _round)
                    return;

                _round = value;
                this.RaisePropertyChanged(() => Round);
            }
        }

        public ObservableCollection<string> BattleLog
        {
            get
            {
                return _battleLog;
            }
            set
            {
                _battleLog = value;
                this.RaisePropertyChanged(() => BattleLog);
            }
        }

        public Combatant AttackingCombatant { get; set; }

        /// <summary>
        /// Adds the newest entry at the top and numbers it by the log size before insertion. After
        /// "a" then "b", the log reads "2: b", "1: a".
        /// </summary>
        public void LogMessage(string message)
        {
            BattleLog.Insert(0, (BattleLog.Count + 1) + ": " + message);
        }

        /// <summary>
        /// Replaces the collection instead of reordering it in place, so the Combatants setter
        /// raises its notice. OrderBy is stable, so entries with equal Order keep their relative
        /// order.
        /// </summary>
        public void SortCombatantsByOrder()
        {
            Combatants = new ObservableCollection<Combatant>(Combatants.OrderBy(x => x.Order).ToList());
        }

        /// <summary>
        /// Each combatant's Order becomes its current index, so later sorts keep this sequence. If
        /// one combatant appears twice, both entries get the index of the first.
        /// </summary>
        public void SetOrderToIndex()
        {
            foreach (var combatant in Combatants)
            {
                combatant.Order = Combatants.IndexOf(combatant);
            }
        }
    }
}
