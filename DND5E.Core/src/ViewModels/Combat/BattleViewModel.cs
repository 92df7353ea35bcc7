/*
 * Runs the turn-by-turn flow of the adventure's active battle. It moves the turn marker forward
 * and back through the combatant list, and raises or lowers the round when the marker wraps past
 * the end or start. When the adventure asks for it, initiative is rerolled once per round. Each
 * turn also handles condition durations and saves, action recharges and regeneration, and combat
 * ends with a summary dialog. Init must run before anything else, because nearly every member goes
 * through Battle, which Init binds to the adventure's ActiveBattle. After each turn change the web
 * session is updated and WPF hosts are asked to scroll.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DND5E.Core.Controllers;
using DND5E.Core.Helpers;
using DND5E.Core.Models;
using DND5E.Core.Services;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Action = DND5E.Core.Models.Action;

namespace DND5E.Core.ViewModels.Combat
{
    public class BattleViewModel : ViewModelBase
    {
        #region fields

        private AdventureController _adventureController;
        /// <summary>
        /// Set to the combatant whose conditions are being worked through at the end of its turn.
        /// </summary>
        private Combatant _savingCombatant;
        /// <summary>
        /// Set to the condition currently being examined in that end-of-turn loop.
        /// </summary>
        private Condition _savingCondition;
        private Action _selectedActionForCurrentCombatant;
        /// <summary>
        /// Round numbers whose initiative has already been rerolled. Example: reaching round 3
        /// rerolls and records 3; stepping back to round 2 and forward again finds 3 here, so the
        /// order is not shuffled a second time.
        /// </summary>
        System.Collections.Generic.List<int> _rolledRounds;
        private IAlertService _alertService;
        private BattleController _battleController;
        private WebViewHelper _webHelper;

        #endregion

        #region events

        public event EventHandler WpfScrollIntoView;
        public event EventHandler WpfCloseBattleWindow;

        protected virtual void OnWpfScrollIntoView()
        {
            var handler = WpfScrollIntoView;
            handler?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnWpfCloseBattleWindow()
        {
            var handler = WpfCloseBattleWindow;
            handler?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Commands

        private IMvxCommand _next;

        /// <summary>
        /// The command is created on first read and cached, so bindings always get the same
        /// instance.
        /// </summary>
        public IMvxCommand Next => _next = _next ?? new MvxCommand(onNext);

        private IMvxCommand _back;

        public IMvxCommand Back => _back = _back ?? new MvxCommand(onBack);

        /// <summary>
        /// Unlike the other commands, this one is built anew on every read.
        /// </summary>
        public IMvxCommand ShowCombatOptions
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<CombatOptionsListViewModel>());
            }
        }

        private IMvxCommand _endCombat;

        public IMvxCommand EndCombat => _endCombat = _endCombat ?? new MvxCommand(endCombat);

        /// <summary>
        /// The order of steps matters here. The summary is built before resetCombatants because the
        /// reset clears the combatant list and nulls EncounterUsed on the same battle object that
        /// Battle points to, and that would break the XP lines. Awaiting the summary dialog holds
        /// the reset until the user dismisses it. The "Yes" button gives true, so any other answer
        /// leaves combat running.
        /// </summary>
        private async void endCombat()
        {
            try
            {
                var result =
                    await AlertService.ShowMessageAsync("End Combat?", "Are you sure you want to end this combat?", "No",
                        "Yes");

                if (result == false)
                {
                    return;
                }

                buildBattleSummary();

                var showBattleSummary =
                    await
                        AlertService.ShowMessageAsync("Encounter Stats?", buildBattleSummary(), string.Empty,
                            "Ok");

                resetCombatants();

                AdventureController.GetInstance().SaveCurrentAdventure();


                if (!App.IsWpf)
                {
                    Close(this);
                }
                else
                {
                    OnWpfCloseBattleWindow();
                }
            }
            catch (Exception ex)
            {
                AlertService.ReportError(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Example: round 4, encounter XP 450 and two dead 50 XP monsters give "Rounds: 4", "XP:
        /// 450", "XP (Killed): 100" and the treasure, each separated by a blank line. Any failure
        /// is reported, and an empty string is returned so the dialog still opens.
        /// </summary>
        private string buildBattleSummary()
        {
            try
            {
                if (Battle == null)
                    throw new Exception("Battle is null");


                var message = new System.Text.StringBuilder();

                message.AppendFormat("Rounds: {0}\r\n\r\n", Battle.Round);
                message.AppendFormat("XP: {0}\r\n\r\n", Battle.EncounterUsed.Xp);
                message.AppendFormat("XP (Killed): {0}\r\n\r\n", getKilledXp());
                message.AppendFormat("Treasure: {0}", Battle.EncounterUsed.Treasure);

                return message.ToString();

            }
            catch (Exception ex)
            {
                AlertService.ReportError(ex.Message, ex.StackTrace);
                return string.Empty;
            }
        }

        /// <summary>
        /// Only monsters that carry a condition named "dead" count. Example: two dead goblins worth
        /// 50 each and a living ogre worth 450 give 100.
        /// </summary>
        private int getKilledXp()
        {
            return Battle.Combatants.Where(m => m.Type == Combatant.CombatantType.Monster)?.Where(c => c.HasCondition("dead")).Sum(c => c.Xp) ?? 0;
        }

        #endregion

        #region constructors

        /// <summary>
        /// This constructor leaves everything unset, so Init must be called before any property or
        /// command is used.
        /// </summary>
        public BattleViewModel()
        {

        }

        public BattleViewModel(Guid id)
        {
            Init(id);
        }


        #endregion

        /// <summary>
        /// Registers this instance with the shared BattleController and points its CombatAction at
        /// the same Battle, so both controllers act on the battle shown here.
        /// </summary>
        public void Init(Guid id)
        {
            _adventureController = AdventureController.GetInstance();
            _battleController = BattleController.GetInstance();
            _battleController.BattleViewModel = this;
            Battle = _adventureController.CurrentAdventure.ActiveBattle;
            _battleController.CombatAction.Battle = Battle;
            _alertService = Mvx.Resolve<IAlertService>();
            _rolledRounds = new System.Collections.Generic.List<int>();
            _webHelper = new WebViewHelper();
        }


        #region Properties

        public string Title => Battle.EncounterUsed.Name;

        /// <summary>
        /// These properties pass through to Battle and raise change notifications only when they
        /// are assigned through the view model.
        /// </summary>
        public ObservableCollection<Combatant> Combatants
        {
            get { return Battle.Combatants; }
            set
            {
                Battle.Combatants = value;
                RaisePropertyChanged(() => Combatants);
            }
        }

        public Combatant CurrentCombatant
        {
            get { return Battle.CurrentCombatant; }
            set
            {
                Battle.CurrentCombatant = value;
                RaisePropertyChanged(() => CurrentCombatant);
            }
        }

        public Action SelectedActionForCurrentCombatant
        {
            get { return _selectedActionForCurrentCombatant; }
            set
            {
                _selectedActionForCurrentCombatant = value;
                RaisePropertyChanged(() => SelectedActionForCurrentCombatant);
            }
        }

        public Combatant SelectedCombatant
        {
            get { return Battle.SelectedCombatant; }
            set
            {
                Battle.SelectedCombatant = value;
                RaisePropertyChanged(() => SelectedCombatant);
            }
        }

        public ObservableCollection<string> Logs
        {
            get { return Battle.BattleLog; }
            set
            {
                Battle.BattleLog = value;
                RaisePropertyChanged(() => Logs);
            }
        }

        /// <summary>
        /// Assigning Round also notifies RoundInfo, because RoundInfo's getter is always computed
        /// from Round.
        /// </summary>
        public int Round
        {
            get
            {
                return Battle.Round;
            }
            set
            {
                Battle.Round = value;
                RaisePropertyChanged(() => Round);
                RaisePropertyChanged(() => RoundInfo);
            }
        }

        private string _roundInfo;
        public string RoundInfo
        {
            get { return "Round: " + Round; }
            set
            {
                if (value == _roundInfo) return;
                _roundInfo = value;
                RaisePropertyChanged(() => RoundInfo);
            }
        }

        #endregion

        /// <summary>
        /// Assigned only in Init. It keeps referring to the same object even after resetCombatants
        /// detaches it from the adventure.
        /// </summary>
        public Battle Battle { get; private set; }


        /// <summary>
        /// Exactly one combatant is expected to hold IsTurnToGo; Single throws on none or several,
        /// and the error is reported. If no other combatant is included in the battle, the round
        /// still advances and the turn returns to the same combatant. A wrap is detected by index.
        /// Example: with four combatants, going from index 3 to included index 0 means nextIndex
        /// &lt; currentIndex, so the round goes up by one.
        /// </summary>
        private void onNext()
        {
            try
            {
                if (Battle.Combatants.Count == 1)
                {
                    return;
                }

                var rollInit = false;

                var currentIndex =
                    Battle.Combatants.IndexOf(Battle.Combatants.Single(c => c.IsTurnToGo));
                var currentCombatant = Battle.Combatants.Single(c => c.IsTurnToGo);
                currentCombatant.IsTurnToGo = false;
                var nextCombatant = GetNextLivingCombatantAfterIndex(currentIndex);

                if (nextCombatant == null)
                {
                    Round = Round + 1;
                    currentCombatant.IsTurnToGo = true;
                    return;
                }

                var nextIndex = Battle.Combatants.IndexOf(nextCombatant);

                if (nextIndex < currentIndex)
                {
                    Round = Round + 1;

                    // Rerolling replaces Combatants with a newly sorted list, so nextIndex no
                    // longer matches. The combatant at the top of the new order takes the turn
                    // instead.
                    if (_adventureController.CurrentAdventure.RollInitiativeEachRound && !_rolledRounds.Contains(Battle.Round))
                    {
                        Combatants = ReRollInitiatives(Battle.Combatants);
                        _rolledRounds.Add(Battle.Round);
                        rollInit = true;
                    }

                }

                // Conditions are resolved for the outgoing combatant. The method is async void, so
                // once it shows a save dialog, this method carries on with the turn change without
                // waiting for the answer.
                resolveEndOfTurnConditionsForCombatant(currentCombatant);

                if (rollInit)
                {
                    Battle.CurrentCombatant = Battle.Combatants[0];
                    nextCombatant = Battle.CurrentCombatant;
                }
                else
                {
                    Battle.CurrentCombatant = Battle.Combatants[nextIndex];
                }

                CurrentCombatant = Battle.CurrentCombatant;
                Battle.LogMessage("Start of " + Battle.CurrentCombatant.NameWithCombatLabel + "s Turn.");

                //roll to recharge actions
                foreach (var a in Battle.CurrentCombatant.Actions)
                {
                    if (a.Recharge <= 0 || a.Charged) continue;

                    var recharge = Dice.Roll(6, 1).Roll;

                    if (recharge >= a.Recharge)
                    {
                        a.Charged = true;
                        Battle.LogMessage(Battle.CurrentCombatant.NameWithCombatLabel + " recharged " + a.Name);
                    }
                    else
                    {
                        Battle.LogMessage(Battle.CurrentCombatant.NameWithCombatLabel + " failed to recharge " + a.Name);
                    }
                }

                var combatAction = new CombatAction();


                nextCombatant.IsSelected = false;
                nextCombatant.IsTurnToGo = true;

                // Regeneration is checked only when the incoming combatant is below its maximum
                // HP. Each condition named regeneration, in any case, heals it by the condition's
                // Value. A condition with CanApply false skips healing this turn and is re-armed
                // for the next.
                if (nextCombatant.CurrentHp < nextCombatant.MaxHitPoints)
                {
                    foreach (var c in nextCombatant.Conditions)
                    {
                        if (c.Name.ToLowerInvariant() == "regeneration")
                        {
                            if (!c.CanApply)
                            {
                                Battle.LogMessage(nextCombatant.NameWithCombatLabel + " regeneration failed");
                                c.CanApply = true;
                                continue;
                            }
                            combatAction.HealDamage(nextCombatant, c.Value, nextCombatant, null);
                        }
                    }
                }


                Battle.CurrentActor = nextCombatant;

                _adventureController.UpdateWebSession();
                OnWpfScrollIntoView();

            }
            catch (Exception ex)
            {
                AlertService.ReportError(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Players always roll for themselves. With RollSingleInitForMonster on, the first
        /// non-player of each name rolls, and later ones with the same name copy that value.
        /// Example: three Goblins get 14, 14, 14. Because OrderByDescending is stable, tied
        /// combatants keep their previous relative order. On error the original collection is
        /// returned unchanged.
        /// </summary>
        private ObservableCollection<Combatant> ReRollInitiatives(ObservableCollection<Combatant> combatants)
        {
            try
            {
                var initiativeByName = new System.Collections.Generic.Dictionary<string, int>();
                foreach (var c in combatants)
                {
                    if (c.Type == Combatant.CombatantType.Player)
                    {
                        c.RollInitiative.Execute(null);
                    }
                    else
                    {
                        if (_adventureController.CurrentAdventure.RollSingleInitForMonster && initiativeByName.ContainsKey(c.Name))
                        {
                            var initiative = 0;
                            initiativeByName.TryGetValue(c.Name, out initiative);
                            c.Initiative = initiative;
                        }
                        else
                        {
                            c.RollInitiative.Execute(null);
                            initiativeByName[c.Name] = c.Initiative;
                        }
                    }
                }
                Battle.LogMessage("Rolling Initiatives for Round " + Battle.Round);

                return new ObservableCollection<Combatant>(
                        combatants.OrderByDescending(x => x.Initiative)
                            .ToList());
            }
            catch (Exception ex)
            {
                AlertService.ReportError(ex.Message, ex.StackTrace);
                return combatants;
            }

        }

        /// <summary>
        /// Walks forward in a circle, wrapping from Count back to 0, and skips combatants whose
        /// IncludeInBattle is false. It returns null when it comes back round to the starting
        /// index. Example: with four combatants, index 2 and index 3 excluded, index 3 is skipped
        /// and combatant 0 is returned.
        /// </summary>
        public Combatant GetNextLivingCombatantAfterIndex(int index)
        {
            try
            {
                var nextIndex = index;
                do
                {
                    nextIndex++;
                    if (nextIndex == _adventureController.CurrentAdventure.ActiveBattle.Combatants.Count)
                    {
                        nextIndex = 0;
                    }
                    if (nextIndex == index)
                    {
                        return null;
                    }
                } while (!_adventureController.CurrentAdventure.ActiveBattle.Combatants[nextIndex].IncludeInBattle);
                return _adventureController.CurrentAdventure.ActiveBattle.Combatants[nextIndex];
            }
            catch (Exception ex)
            {
                AlertService.ReportError(ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// A duration of 0 marks the condition for removal, and any condition with TriggerSave asks
        /// for a save whatever its duration. Positive durations then count down by one, so a
        /// duration of 1 becomes 0 now and is removed at the end of this combatant's next turn.
        /// Negative durations never count down. Removals are collected and applied after the loop
        /// because changing Conditions while it is being enumerated would throw.
        /// </summary>
        private async void resolveEndOfTurnConditionsForCombatant(Combatant currentCombatant)
        {
            try
            {
                var conditionsRemoved = new System.Collections.Generic.List<Condition>();
                if (currentCombatant.Conditions.Count > 0)
                {

                    _savingCombatant = currentCombatant;

                    foreach (var c in currentCombatant.Conditions)
                    {
                        _savingCondition = c;

                        if (c.DurationInRounds == 0)
                            conditionsRemoved.Add(c);
                        if (c.DurationInRounds > 0 && c.TriggerSave)
                        {
                            conditionsRemoved.AddRange(await showConditionSaveDialog(c, currentCombatant));
                        }
                        else if (c.TriggerSave)
                        {
                            conditionsRemoved.AddRange(await showConditionSaveDialog(c, currentCombatant));
                        }
                        if (c.DurationInRounds > 0)
                            c.DurationInRounds--;
                    }
                }

                foreach (var c in conditionsRemoved)
                {
                    currentCombatant.Conditions.Remove(c);
                    Battle.LogMessage(currentCombatant.NameWithCombatLabel + " no longer has the " + c.Name + " condition.");
                }

            }
            catch (Exception ex)
            {
                AlertService.ReportError(ex.Message, ex.StackTrace);

            }
        }

        /// <summary>
        /// Pressing "Saved" gives true and returns a list holding just this condition, while
        /// "Failed" returns an empty list. Either way the result is logged, and errors also yield
        /// an empty list so the caller's AddRange still works.
        /// </summary>
        async System.Threading.Tasks.Task<System.Collections.Generic.List<Condition>> showConditionSaveDialog(Condition condition, Combatant combatant)
        {
            try
            {
                var message = $"Roll save for {condition.Name}";

                var conditionsRemoved = new System.Collections.Generic.List<Condition>();

                var result =
                    await AlertService.ShowMessageAsync("Save for Condition", message, "Failed", "Saved");
                if (!result)
                {
                    Battle.LogMessage($"{combatant.Name} failed save for thier {condition.Name} condition.");
                    return new System.Collections.Generic.List<Condition>();
                }
                else
                {
                    conditionsRemoved.Add(condition);
                    Battle.LogMessage($"{combatant.Name} no longer has the {condition.Name} condition. (saved)");
                    return conditionsRemoved;
                }
            }
            catch (Exception ex)
            {
                AlertService.ReportError(ex.Message, ex.StackTrace);
                return new System.Collections.Generic.List<Condition>();
            }
        }



        /// <summary>
        /// Going back does nothing with a single combatant or on the very first turn, which is
        /// round 1 at index 0. Only the turn marker and the round move; the HP, conditions and
        /// recharges changed by onNext are left as they are.
        /// </summary>
        private void onBack()
        {
            try
            {
                if (Battle == null)
                    throw new Exception("Battle is null");

                if (Battle.Combatants.Count == 1)
                {
                    return;
                }

                var oldCurrentCombatant = Battle.Combatants.Single(x => x.IsTurnToGo);
                var currentIndex = Battle.Combatants.IndexOf(oldCurrentCombatant);

                if (Battle.Round == 1 && currentIndex == 0) return;

                oldCurrentCombatant.IsTurnToGo = false;

                var prevCombatant = GetPreviousLivingCombatantBeforeIndex(currentIndex);
                var prevIndex = Battle.Combatants.IndexOf(prevCombatant);

                // A previous index higher than the current one means the search wrapped backwards
                // past the start of the list, so the round drops by one, never below 1.
                if (prevIndex > currentIndex && Battle.Round > 1)
                {
                    Round = Round - 1;
                }

                Battle.CurrentCombatant = Battle.Combatants[prevIndex];
                CurrentCombatant = Battle.CurrentCombatant;

                prevCombatant.IsSelected = false;
                prevCombatant.IsTurnToGo = true;

                Battle.CurrentActor = prevCombatant;

                _adventureController.UpdateWebSession();
                OnWpfScrollIntoView();
            }
            catch (Exception ex)
            {
                AlertService.ReportError(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// This mirrors the forward search: it steps down from the index, wraps from -1 to the last
        /// position, skips excluded combatants, and returns null if it gets back to the start.
        /// </summary>
        public Combatant GetPreviousLivingCombatantBeforeIndex(int index)
        {
            try
            {
                var nextIndex = index;
                do
                {
                    nextIndex--;
                    if (nextIndex == -1)
                    {
                        nextIndex = Battle.Combatants.Count - 1;
                    }


                    if (nextIndex == index)
                    {
                        return null;
                    }
                } while (!Battle.Combatants[nextIndex].IncludeInBattle);
                return Battle.Combatants[nextIndex];
            }
            catch (Exception ex)
            {
                AlertService.ReportError(ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// ObservableCollection.Move removes the item and reinserts it at the dropped index.
        /// Example: dragging 4 onto 1 puts it at index 1, ahead of the former occupant, and logs
        /// "before". Dragging 1 onto 4 puts it at index 4, behind the item that was there, and logs
        /// "after".
        /// </summary>
        public void MoveToPosition(int draggedPos, string draggedName, int droppedPos, string droppedName)
        {
            try
            {
                if ((draggedPos - droppedPos) == 1)
                {
                    Combatants.Move(draggedPos, droppedPos);
                    Battle.LogMessage($"{draggedName} moved before {droppedName}.");
                    return;
                }
                else if (draggedPos > droppedPos)
                {
                    Combatants.Move(draggedPos, droppedPos);
                    Battle.LogMessage($"{draggedName} moved before {droppedName}.");

                }
                else
                {
                    Combatants.Move(draggedPos, droppedPos);
                    Battle.LogMessage($"{draggedName} moved after {droppedName}.");
                }
            }
            catch (Exception ex)
            {
                AlertService.ReportError(ex.Message, ex.StackTrace);
            }


        }

        /// <summary>
        /// The "Remove" button gives true. The current flag picks whether the condition is removed
        /// from the combatant whose turn it is or from the selected one.
        /// </summary>
        public async void ShowConditionDetail(Condition condition, bool current)
        {
            try
            {
                var detailText =
                    $"Condition: {condition.Name}\r\n\r\nDescription: {condition.Description}\r\n\r\nLasts Until: {condition.LastsUntil}";
                var result = await AlertService.ShowMessageAsync("Condition Detail", detailText, "Close", "Remove");

                if (result)
                {
                    var c = current ? CurrentCombatant : SelectedCombatant;
                    c.Conditions.Remove(condition);

                    Battle.LogMessage($"{c.Name} no longer has the {condition.Name} condition.");
                }

            }
            catch (Exception ex)
            {
                AlertService.ReportError(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// The turn markers are cleared first, while the list is still populated. "Combat Ended" is
        /// logged before ActiveBattle is nulled, because the log is reached through that reference.
        /// BattleRunning is then set to false, and the web session is refreshed to show that no
        /// battle is running.
        /// </summary>
        private void resetCombatants()
        {
            try
            {
                if (Battle == null)
                    throw new Exception("Battle is null");

                if (Combatants == null)
                    throw new Exception("Combatants is null");

                foreach (var c in Combatants)
                {
                    c.IsTurnToGo = false;
                }

                var adventureController = AdventureController.GetInstance();
                adventureController.CurrentAdventure.ActiveBattle.Combatants.Clear();
                adventureController.CurrentAdventure.ActiveBattle.EncounterUsed = null;
                adventureController.CurrentAdventure.ActiveBattle.LogMessage("Combat Ended");
                adventureController.CurrentAdventure.ActiveBattle = null;
                adventureController.CurrentAdventure.BattleRunning = false;

                _adventureController.UpdateWebSession();

            }
            catch (Exception ex)
            {
                AlertService.ReportError(ex.Message, ex.StackTrace);
            }
        }
    }
}
