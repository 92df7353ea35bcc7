/*
 * Lets the user pick combatants from the active battle and apply the current action to them as
 * healing or a buff. Init takes the combatants from the current adventure's active battle and the
 * action from BattleController.GetInstance(). On WPF the constructor runs Init; on other platforms
 * it has to be called before the view is used. SelectForDamage toggles each combatant's selection,
 * and Apply walks the selected ones, applies the action, clears their flags, then closes the view.
 */
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using Action = DND5E.Core.Models.Action;

namespace DND5E.Core.ViewModels.Combat
{
    public class ActionResolutionSimpleViewModel : ViewModelBase
    {
        private ObservableCollection<Combatant> _combatants;
        private AdventureController _adventureController;
        private Action _action;
        private MvxCommand<Combatant> _itemSelectedCommand;

        public ICommand Close => new MvxCommand(() => base.Close(this));

        public MvxCommand Apply => new MvxCommand(onApply);

        public ICommand SelectForDamage
        {
            get
            {
                // Created on first read and reused afterwards.
                _itemSelectedCommand = _itemSelectedCommand ?? new MvxCommand<Combatant>(selectForDamage);
                return _itemSelectedCommand;
            }
        }

        public ActionResolutionSimpleViewModel()
        {
            if (App.IsWpf)
            {
                Init();
            }
        }

        public void Init()
        {
            _adventureController = AdventureController.GetInstance();
            // Needs a current adventure with an active battle.
            Combatants = _adventureController.CurrentAdventure.ActiveBattle.Combatants;
            // The action to resolve is whatever BattleController holds as CurrentAction at this
            // moment.
            _action = BattleController.GetInstance().CurrentAction;
        }

        public string Title
        {
            get
            {
                return "Action Resolution";
            }
        }

        public Action Action
        {
            get
            {
                return _action;
            }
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

        private void onApply()
        {
            // Any exception, such as a heal script with no ':' making Split(':')[1] throw, is
            // reported through AlertService and the view stays open; combatants already handled
            // keep their changes.
            try
            {
                var combatAction = BattleController.GetInstance().CombatAction;
                var adventureController = AdventureController.GetInstance();
                // Only combatants flagged through SelectForDamage are processed; with none
                // selected, the view just closes.
                foreach (var combatant in _combatants.Where(x => x.IsSelectedForDamage))
                {
                    // if is heal spell and has a script
                    if (_action.ActionResolutionType.ToUpperInvariant() == "HEAL" && !string.IsNullOrEmpty(_action.Script))
                    {
                        // format of script is heal:1d4+1+MOD
                        var healExpression = _action.Script.Split(':')[1]; // should be 1d4+1+MOD
                        // For a script like "heal:1d4+1+MOD" this yields "1d4+1".
                        var diceExpression = healExpression.Replace("+MOD", "");
                        int mod = 0;
                        var modSetting = adventureController.CurrentAdventure.ActiveBattle.AttackingCombatant.SpellAttribute;
                        // Any '+' in the script turns on the check, but mod changes only when the
                        // last '+' token is MOD and the attacker has a non-empty SpellAttribute;
                        // otherwise it stays 0.
                        bool hasMod = _action.Script.IndexOf('+') != -1;
                        if (hasMod)
                        {
                            var modSettingExpression = _action.Script.Split(':')[1];
                            var modExpressionSign = modSettingExpression.Split('+').Last();
                            // Only the literal token "MOD" after the last '+' adds a bonus;
                            // anything else, such as "1d4+1", adds nothing more.
                            if (modExpressionSign != "MOD")
                            {
                                mod = 0;
                            }
                            else if (modSetting != "")
                            {
                                mod = adventureController.CurrentAdventure.ActiveBattle.AttackingCombatant.GetBonusForAttribute(modSetting);
                            }
                        }
                        // The heal is the rolled total plus mod. With "heal:1d4+1+MOD", if "1d4+1"
                        // totals 4 and the caster's bonus is 2, HealDamage restores 6, and it also
                        // receives the attacker and the action.
                        var healAmount = Dice.RollDiceExpression(diceExpression).Total;
                        combatAction.HealDamage(combatant, healAmount + mod, adventureController.CurrentAdventure.ActiveBattle.AttackingCombatant, _action);
                    }

                    // HEAL and BUFF are separate checks on the same type, so at most one of them
                    // runs per combatant. A script that is null or the text "null" adds no
                    // conditions.
                    if (_action.ActionResolutionType.ToUpperInvariant() == "BUFF")
                    {
                        if (_action.Script != "null" && _action.Script != null)
                        {
                            combatant.AddConditionsFromScript(_action.Script);
                            // The log line is written only while the adventure's battle is
                            // running.
                            if (adventureController.CurrentAdventure.BattleRunning)
                            {
                                adventureController.CurrentAdventure.ActiveBattle.LogMessage(combatant.Name + " is benefiting from: " + _action.Name);
                            }
                        }
                    }
                    // Every processed combatant is deselected and its HitStatus cleared, even when
                    // neither branch applied.
                    combatant.IsSelectedForDamage = false;
                    combatant.HitStatus = string.Empty;
                }
                base.Close(this);
            }
            catch (Exception e)
            {
                AlertService.ReportError(e.Message, e.StackTrace);
            }
        }

        private void selectForDamage(Combatant combatant)
        {
            // Toggles the flag, so a second tap deselects the combatant.
            combatant.IsSelectedForDamage = !combatant.IsSelectedForDamage;
        }
    }
}
