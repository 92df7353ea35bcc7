/*
 * Resolves an action that hits without an attack roll by letting the user pick targets and then
 * applying rolled damage to each of them. Init takes the active battle's combatants and the
 * current action from the controller singletons, builds one DamageViewModel row per
 * comma-separated damage expression, and rolls every row once. The view toggles targets through
 * SelectForDamage, can reroll, and can set the two ignore flags. Apply then passes each row's
 * total to the battle's combat action for every selected combatant, adds any script conditions,
 * clears each selection and closes. Init must run before Apply, because Apply reads the fields
 * that Init sets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Combat
{
    public class ActionResolutionAutoHitViewModel : ViewModelBase
    {
        private Battle _battle;
        private ObservableCollection<Combatant> _combatants;
        private AdventureController _adventureController;
        private Models.Action _action;
        private ObservableCollection<DamageViewModel> _damageRolls;
        /// <summary>
        /// Cached so that SelectForDamage hands back the same command instance on every read,
        /// unlike Close, Apply and RollDamages, which build a new MvxCommand each time they are
        /// read.
        /// </summary>
        private MvxCommand<Combatant> _itemSelectedCommand;
        private bool _ignoreImmunities;
        private bool _ignoreResistances;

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

        public ActionResolutionAutoHitViewModel()
        {
            DamageRolls = new ObservableCollection<DamageViewModel>();

            // Init is called here only on WPF, so on other platforms it must be called before any
            // command is used.
            if (App.IsWpf)
            {
                Init();
            }
        }

        /// <summary>
        /// The order matters: _action must be set before createDamageRolls reads its Damage and
        /// DamageType, and the rows must exist before rollDamage can fill in their totals. Rows are
        /// appended without clearing, so a second call to Init adds a second set of rows.
        /// </summary>
        public void Init()
        {
            _adventureController = AdventureController.GetInstance();
            Combatants = _adventureController.CurrentAdventure.ActiveBattle.Combatants;
            _battle = _adventureController.CurrentAdventure.ActiveBattle;
            _action = BattleController.GetInstance().CurrentAction;
            createDamageRolls();
            rollDamage();
        }

        public string Title
        {
            get { return "Action Resolution"; }
        }

        public Models.Action Action
        {
            get { return _action; }
            set
            {
                if (value == _action) return;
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

        public ObservableCollection<DamageViewModel> DamageRolls
        {
            get { return _damageRolls; }
            set
            {
                if (value == _damageRolls) return;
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

        private void onApply()
        {
            try
            {
                var combatAction = BattleController.GetInstance().CombatAction;
                var adventureController = AdventureController.GetInstance();

                // Combatants that are not selected are skipped entirely and keep their flags and
                // hit status.
                for (var i = 0; i < _combatants.Count; i++)
                {
                    var combatant = _combatants[i];
                    if (combatant.IsSelectedForDamage)
                    {
                        // The comparison ignores case because both sides are in upper case. For
                        // any other resolution type, or for a healing action, no damage is dealt,
                        // but the combatant's selection and hit status are still cleared below.
                        if (_action.ActionResolutionType.ToUpperInvariant() == "ALWAYSHITS")
                        {
                            if (!_action.IsHealing)
                            {
                                // Every row is applied to every selected target. For example,
                                // Damage "2d6,1d4" with three selected targets makes six
                                // DealDamage calls, and each target takes both totals.
                                foreach (var damageRoll in _damageRolls)
                                {
                                    // Each roll deals the damage type chosen on its row.
                                    combatAction.DealDamage(
                                        combatant,
                                        damageRoll.RollTotalValue,
                                        adventureController.CurrentAdventure.ActiveBattle.AttackingCombatant, _action,
                                        damageRoll.SelectedDamageType,
                                        _ignoreImmunities,
                                        _ignoreResistances,
                                        false);
                                }
                                // The script's conditions are added, and logged, once per combatant.
                                if (!string.IsNullOrEmpty(_action.Script))
                                {
                                    var condition = combatant.AddConditionsFromScript(_action.Script);
                                    if (condition != null && adventureController.CurrentAdventure.BattleRunning)
                                    {
                                        adventureController.CurrentAdventure.ActiveBattle.LogMessage(
                                            combatant.Name + " has the following condition: " + condition.Name);
                                    }
                                }
                                // A recharging action is spent once it is used.
                                if (_action.Recharge > 0)
                                {
                                    // This runs inside the loop over targets, so it is set once
                                    // for each selected combatant. It always ends with the action
                                    // uncharged whenever at least one target is hit.
                                    _action.Charged = false;
                                }
                            }
                        }
                        // Resetting these flags leaves no leftover selection for the next
                        // resolution.
                        combatant.IsSelectedForDamage = false;
                        combatant.HitStatus = string.Empty;
                    }
                }
                // This line is reached only if nothing threw. If an exception occurs, the view
                // stays open, AlertService reports the error, and any targets handled before the
                // failure have already taken their damage.
                base.Close(this);
            }
            catch (Exception ex)
            {
                AlertService.ReportError(ex.Message, ex.StackTrace);
            }
        }

        private void selectForDamage(Combatant combatant)
        {
            // Each call flips the flag, so a second tap deselects the combatant.
            combatant.IsSelectedForDamage = !combatant.IsSelectedForDamage;
        }

        private void rollDamage()
        {
            // Only the dice are rerolled. Each row keeps its expression and its chosen damage
            // type.
            foreach (var damageRoll in DamageRolls)
            {
                damageRoll.Roll();
            }
        }

        private void createDamageRolls()
        {
            // The number of rows comes from Damage alone. Every row is offered the full list of
            // types and is not paired with a type by position. For example, Damage "2d6,1d8" with
            // DamageType "fire,cold" gives two rows, each defaulting to fire. Split does not trim,
            // so " 1d8" keeps its leading space.
            var rolls = _action.Damage.Split(',');
            var damageTypes = _action.DamageType.Split(',').ToList();
            foreach (var damage in rolls)
                _damageRolls.Add(new DamageViewModel(damage, damageTypes));
        }

        private void close()
        {
            base.Close(this);
        }

        /// <summary>
        /// One damage row, holding its dice expression, the damage types the user can choose from,
        /// and the text and total of its last roll.
        /// </summary>
        public class DamageViewModel : ViewModelBase
        {
            private string _damageExpression;
            private ObservableCollection<string> _damageTypes;
            private string _rollText;
            private string _rollTotal;

            public DamageViewModel(string roll, IEnumerable<string> damageTypes)
            {
                DamageExpression = roll;
                DamageTypes = new ObservableCollection<string>(damageTypes);
                // String.Split always returns at least one element, so rows built by
                // createDamageRolls always have a first type to preselect.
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
                    if (value == _damageTypes) return;
                    _damageTypes = value;
                    RaisePropertyChanged(() => DamageTypes);
                }
            }

            /// <summary>
            /// This is a plain auto-property, so setting it from code raises no PropertyChanged.
            /// </summary>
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

            public int RollTotalValue
            {
                // The stored string is parsed on every read. It is null until Roll has run, and
                // int.Parse throws in that case.
                get { return int.Parse(_rollTotal); }
            }

            public void Roll()
            {
                // The total is kept as a string for display and converted back by RollTotalValue
                // when damage is applied. For example, the expression "2d6" produces RollText that
                // starts with "Roll: 2d6 = " and continues with the dice result string.
                var diceResults = Dice.RollDiceExpression(DamageExpression);
                RollText = string.Format("Roll: {0} = {1}", DamageExpression, diceResults.ResultString);
                RollTotal = diceResults.Total.ToString();
            }
        }
    }
}
