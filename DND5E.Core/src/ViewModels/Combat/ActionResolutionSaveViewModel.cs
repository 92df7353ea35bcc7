/*
 * Lets the user resolve a saving-throw action against the active battle's combatants. Init loads
 * the battle and the current action from the controllers, builds one DamageViewModel per damage
 * entry in the action's SaveFail text, and rolls them all. The user toggles which combatants are
 * affected, can reroll, and Apply then deals full, halved or no damage, or adds conditions from
 * the action's script, depending on each combatant's LastSaveRoll against SaveDc. Apply clears
 * each selected combatant's selection flag and hit status and closes the view. The nested
 * ActionPanelViewModel formats the action's save details for display.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using MvvmCross.Core.ViewModels;
using Action = DND5E.Core.Models.Action;

namespace DND5E.Core.ViewModels.Combat
{
    /// <summary>
    /// The fields below stay null until Init runs; Apply, createDamageRolls and the panel all read
    /// _action.
    /// </summary>
    public class ActionResolutionSaveViewModel : ViewModelBase
    {
        private Battle _battle;
        private ObservableCollection<Combatant> _combatants;
        private AdventureController _adventureController;
        private Action _action;
        private ActionPanelViewModel _actionPanel;
        private ObservableCollection<DamageViewModel> _damageRolls;
        private MvxCommand<Combatant> _itemSelectedCommand;
        private bool _ignoreImmunities;
        private bool _ignoreResistances;

        /// <summary>
        /// Close, Apply and RollDamages build a new command on every get, while SelectForDamage
        /// keeps one instance in _itemSelectedCommand.
        /// </summary>
        public ICommand Close
        {
            get { return new MvxCommand(close); }
        }

        public MvxCommand Apply
        {
            get { return new MvxCommand(onApply); }
        }

        public MvxCommand RollDamages
        {
            get { return new MvxCommand(rollDamage); }
        }

        public ICommand SelectForDamage
        {
            get
            {
                _itemSelectedCommand = _itemSelectedCommand ?? new MvxCommand<Combatant>(selectForDamage);
                return _itemSelectedCommand;
            }
        }

        /// <summary>
        /// DamageRolls is created first so that Init's createDamageRolls has a collection to add
        /// to.
        /// </summary>
        public ActionResolutionSaveViewModel()
        {
            DamageRolls = new ObservableCollection<DamageViewModel>();

            // On other platforms Init is not called here, so the controller-backed fields stay
            // unset until something else calls it.
            if (App.IsWpf)
            {
                Init();
            }
        }

        /// <summary>
        /// createDamageRolls must run before rollDamage, because rollDamage only rolls the entries
        /// already in DamageRolls; the rolled totals are what Apply later reads through
        /// RollTotalValue.
        /// </summary>
        public void Init()
        {
            _adventureController = AdventureController.GetInstance();
            Combatants = _adventureController.CurrentAdventure.ActiveBattle.Combatants;
            _battle = _adventureController.CurrentAdventure.ActiveBattle;
            _action = BattleController.GetInstance().CurrentAction;
            _actionPanel = new ActionPanelViewModel(_action);

            createDamageRolls();
            rollDamage();
        }

        public string Title
        {
            get { return "Action Resolution"; }
        }

        public Action Action
        {
            get { return _action; }
            set
            {
                if (Equals(value, _action)) return;
                _action = value;
                RaisePropertyChanged(() => Action);
            }
        }

        public ObservableCollection<Combatant> Combatants
        {
            get { return _combatants; }
            set
            {
                _combatants = value;
                RaisePropertyChanged(() => Combatants);
            }
        }

        public ActionPanelViewModel ActionPanel
        {
            get { return _actionPanel; }
            set
            {
                _actionPanel = value;
                RaisePropertyChanged(() => ActionPanel);
            }
        }

        public ObservableCollection<DamageViewModel> DamageRolls
        {
            get { return _damageRolls; }
            set
            {
                if (Equals(value, _damageRolls)) return;
                _damageRolls = value;
                RaisePropertyChanged(() => DamageRolls);
            }
        }

        public bool IgnoreImmunities
        {
            get { return _ignoreImmunities; }
            set
            {
                if (value == _ignoreImmunities) return;
                _ignoreImmunities = value;
                RaisePropertyChanged(() => IgnoreImmunities);
            }
        }

        public bool IgnoreResistances
        {
            get { return _ignoreResistances; }
            set
            {
                if (value == _ignoreResistances) return;
                _ignoreResistances = value;
                RaisePropertyChanged(() => IgnoreResistances);
            }
        }

        public bool WasRolled { get; set; }

        /// <summary>
        /// Only combatants with IsSelectedForDamage are touched, and only for resolution types SAVE
        /// or BOTH_SAVE, compared without regard to case. Selected combatants of any other type
        /// just have their flag and hit status cleared.
        /// </summary>
        private void onApply()
        {
            try
            {
                var combatAction = BattleController.GetInstance().CombatAction;
                var adventureController = AdventureController.GetInstance();
                for (var i = 0; i < _combatants.Count; i++)
                {
                    var damaged = false;
                    var cbt = _combatants[i];
                    if (cbt.IsSelectedForDamage)
                    {
                        if (_action.ActionResolutionType.ToUpperInvariant() == "SAVE"
                            || _action.ActionResolutionType.ToUpperInvariant() == "BOTH_SAVE")
                        {
                            Condition condition;
                            // Non-empty SaveFail text that yielded no damage rolls means the
                            // action only imposes conditions: combatants whose LastSaveRoll is
                            // below SaveDc get conditions from the script, and nothing is dealt.
                            if (!string.IsNullOrEmpty(_action.SaveFail) && _damageRolls.Count == 0)
                            {
                                if (cbt.LastSaveRoll < _action.SaveDc)
                                {
                                    condition = cbt.AddConditionsFromScript(_action.Script);
                                    if (condition != null && adventureController.CurrentAdventure.BattleRunning)
                                        adventureController.CurrentAdventure.ActiveBattle.LogMessage(cbt.Name +
                                               " has the following condition: " +
                                               condition.Name);
                                }
                            }
                            else
                            {
                                // Every damage roll is applied on its own, so an action with two
                                // rolls deals damage twice to each combatant who failed.
                                foreach (var dmgRoll in _damageRolls)
                                {
                                    if (cbt.LastSaveRoll < _action.SaveDc)
                                    {
                                        combatAction.DealDamage(cbt, dmgRoll.RollTotalValue,
                                            adventureController.CurrentAdventure.ActiveBattle.AttackingCombatant,
                                            _action,
                                            dmgRoll.SelectedDamageType, _ignoreImmunities, _ignoreResistances, false);
                                        damaged = true;
                                    }
                                    else
                                    {
                                        // On a save with SaveSuccess "HALF", integer division
                                        // rounds down: a total of 7 deals 3. Any other SaveSuccess
                                        // text on a save reports a miss for that roll.
                                        if (_action.SaveSuccess.ToUpperInvariant() == "HALF")
                                        {
                                            combatAction.DealDamage(cbt, dmgRoll.RollTotalValue/2,
                                                adventureController.CurrentAdventure.ActiveBattle.AttackingCombatant,
                                                _action,
                                                dmgRoll.SelectedDamageType, _ignoreImmunities, _ignoreResistances, true);
                                        }
                                        else if (cbt.LastSaveRoll >= _action.SaveDc &&
                                                 _action.SaveSuccess.ToUpperInvariant() != "HALF")
                                        {
                                            combatAction.Miss(cbt,
                                                adventureController.CurrentAdventure.ActiveBattle.AttackingCombatant,
                                                _action);
                                        }

                                    }
                                    // This sits inside the roll loop, so Charged is cleared only
                                    // when at least one damage roll exists.
                                    if (_action.Recharge > 0) _action.Charged = false;
                                }

                                // With no damage rolls (and no fail text, handled above), every
                                // selected combatant counts as damaged, so the script step below
                                // still runs for them.
                                if (_damageRolls.Count == 0) damaged = true;
                            }

                            if (!string.IsNullOrEmpty(_action.Script))
                            {
                                // Combatants who saved skip the condition step.
                                if (damaged && cbt.LastSaveRoll < _action.SaveDc)
                                {
                                    condition = cbt.AddConditionsFromScript(_action.Script);
                                    if (condition != null && adventureController.CurrentAdventure.BattleRunning)
                                        adventureController.CurrentAdventure.ActiveBattle.LogMessage(cbt.NameWithCombatLabel +
                                               " has the following condition: " +
                                               condition.Name);
                                }
                            }
                        }
                        // Clearing the flag and hit status here means the next resolution starts
                        // with no combatant selected.
                        cbt.IsSelectedForDamage = false;
                        cbt.HitStatus = string.Empty;
                    }
                }
                // Close is reached only if every combatant was processed; after an exception the
                // view stays open, and damage already dealt to earlier combatants remains.
                base.Close(this);
            }
            catch (Exception ex)
            {
                AlertService.ReportError(ex.Message, ex.StackTrace);
            }
        }

        private void selectForDamage(Combatant combatant)
        {
            // Toggles, so a second tap on the same combatant removes it from the set Apply works
            // on.
            combatant.IsSelectedForDamage = !combatant.IsSelectedForDamage;
        }

        private void rollDamage()
        {
            // Each call replaces RollText and RollTotal on every entry, so Apply always uses the
            // most recent roll.
            foreach (var damageRoll in DamageRolls)
            {
                damageRoll.Roll();
            }
        }

        /// <summary>
        /// Parses SaveFail as comma-separated entries of "expression type". For example, "2d6
        /// fire,1d8 cold" yields two rolls: 2d6 with type fire and 1d8 with type cold.
        /// </summary>
        private void createDamageRolls()
        {
            if (_action.SaveFail == null) return;
            var entries = _action.SaveFail.Split(',');

            // An empty SaveFail splits into one empty entry, so no rolls are made and Apply takes
            // the conditions-only path.
            if (string.IsNullOrEmpty(entries[0]))
                return;

            foreach (var entry in entries)
            {
                var parts = entry.Split(' ');

                // A one-word entry stops parsing entirely, so later entries are ignored as well.
                // For example, in "2d6,1d8 cold" the first entry halts the loop and nothing is
                // added.
                if (parts.Length == 1)
                    break;

                var expression = parts[0];

                // An entry that begins with a space, such as " 1d8 cold" after "2d6 fire, ",
                // splits with an empty first part and also stops parsing.
                if (expression == string.Empty)
                    break;

                // parts[1] has no spaces left to split on, so each roll gets exactly one
                // damage type and words after the second one are dropped.
                var types = parts[1].Split(' ');
                
                DamageRolls.Add(new DamageViewModel(expression, types));
            }
        }

        /// <summary>
        /// Display texts for the action's save, each built fresh from the action on every read.
        /// </summary>
        public class ActionPanelViewModel : ViewModelBase
        {
            private readonly Action _action;
            private string _saveVsText;
            private string _saveVsDc;
            private string _saveText;
            private string _saveFailText;

            public ActionPanelViewModel(Action action)
            {
                _action = action;
            }

            /// <summary>
            /// The setters store values that the getters never read. Their effect is the change
            /// notification, which makes bindings reread the text formatted from the action.
            /// </summary>
            public string SaveVersusText
            {
                get { return string.Format("save vs. {0}", _action.SaveAttribute); }
                set
                {
                    if (value == _saveVsText) return;
                    _saveVsText = value;
                    RaisePropertyChanged(() => SaveVersusText);
                }
            }

            public string SaveVersusDc
            {
                get { return string.Format("DC {0}", _action.SaveDc); }
                set
                {
                    if (value == _saveVsDc) return;
                    _saveVsDc = value;
                    RaisePropertyChanged(() => SaveVersusDc);
                }
            }

            public string SaveText
            {
                get { return string.Format("save: {0}", _action.SaveSuccess); }
                set
                {
                    if (value == _saveText) return;
                    _saveText = value;
                    RaisePropertyChanged(() => SaveText);
                }
            }

            public string SaveFailText
            {
                // Compared here with exact case, unlike the upper-cased checks in onApply.
                get
                {
                    if (_action.ActionResolutionType == "BOTH_SAVE" 
                        && !string.IsNullOrEmpty(_action.Script))
                    {
                        // Takes the script text between the first and second colon. For example, a
                        // script "a:b:c" shows "fail: b".
                        var condition = _action.Script.Split(':')[1];
                        return string.Format("fail: {0}", condition);
                    }
                    return string.Format("fail: {0}", _action.SaveFail);
                }
                set
                {
                    if (value == _saveFailText) return;
                    _saveFailText = value;
                    RaisePropertyChanged(() => SaveFailText);
                }
            }
        }

        public class DamageViewModel : ViewModelBase
        {
            private string _damageExpression;
            private ObservableCollection<string> _damageTypes;
            private string _rollText;
            private string _rollTotal;

            /// <summary>
            /// SelectedDamageType starts as the first type given, so at least one type is needed.
            /// createDamageRolls always passes exactly one.
            /// </summary>
            public DamageViewModel(string roll, IEnumerable<string> damageTypes)
            {
                DamageExpression = roll;
                DamageTypes = new ObservableCollection<string>(damageTypes);
                SelectedDamageType = DamageTypes[0];
            }

            public string DamageExpression
            {
                get { return _damageExpression; }
                set
                {
                    if (value == _damageExpression) return;
                    _damageExpression = value;
                    RaisePropertyChanged(() => DamageExpression);
                }
            }

            public ObservableCollection<string> DamageTypes
            {
                get { return _damageTypes; }
                set
                {
                    if (Equals(value, _damageTypes)) return;
                    _damageTypes = value;
                    RaisePropertyChanged(() => DamageTypes);
                }
            }

            public string SelectedDamageType { get; set; }

            public string RollText
            {
                get { return _rollText; }
                set
                {
                    if (value == _rollText) return;
                    _rollText = value;
                    RaisePropertyChanged(() => RollText);
                }
            }

            public string RollTotal
            {
                get { return _rollTotal; }
                set
                {
                    if (value == _rollTotal) return;
                    _rollTotal = value;
                    RaisePropertyChanged(() => RollTotal);
                }
            }

            /// <summary>
            /// Parses the text stored by Roll, so it gives a number only after Roll has run at
            /// least once.
            /// </summary>
            public int RollTotalValue
            {
                get { return int.Parse(_rollTotal); }
            }

            public bool IsCritical { get; set; }

            /// <summary>
            /// The expression is evaluated by Dice.RollDiceExpression. RollText shows the
            /// expression with its per-die result string, and RollTotal holds the sum as text.
            /// </summary>
            public void Roll()
            {
                var results = Dice.RollDiceExpression(DamageExpression);
                RollText = string.Format("Roll: {0} = {1}", DamageExpression, results.ResultString);
                RollTotal = results.Total.ToString();
            }
        }

        private void close()
        {
            base.Close(this);
        }
    }
}
