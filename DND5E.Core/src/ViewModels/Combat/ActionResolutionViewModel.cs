/*
 * Resolves one combat action. It rolls a d20 to hit (plain, with advantage or disadvantage, or
 * from a typed value) and rolls each damage expression of the action. It adds extra critical
 * damage rows and marks the combatants selected as targets Hit or Miss against their armor class.
 * On Apply it deals damage or logs misses through the battle controller's combat action. The
 * nested ActionPanelViewModel owns the to-hit numbers and calls back into the outer view model to
 * reset or add critical rows, so both work on the same DamageRolls collection. Init must run
 * before any command, since every command uses the fields it sets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using MvvmCross.Core.ViewModels;
using Action = DND5E.Core.Models.Action;

namespace DND5E.Core.ViewModels.Combat
{
	/// <summary>
	/// Its commands route to the private handlers below. ActionPanel.ToHitValue is the one number
	/// compared with armor class, both for the Hit/Miss labels and for Apply.
	/// </summary>
	public class ActionResolutionViewModel : ViewModelBase
	{
		private Battle _battle;
		private ObservableCollection<Combatant> _combatants;
		private AdventureController _adventureController;
		private Action _action;
		private ActionPanelViewModel _actionPanel;
		private ObservableCollection<DamageViewModel> _damageRolls;
		/// <summary>
		/// True when the last plain roll from Roll reported a critical; set only by rollAttack.
		/// </summary>
		private bool _wasCritical;
		/// <summary>
		/// Cached so SelectForDamage hands bindings the same command on each read, unlike the other
		/// command properties.
		/// </summary>
		private MvxCommand<Combatant> _itemSelectedCommand;
		private bool _ignoreImmunities;
		private bool _ignoreResistances;

		/// <summary>
		/// Holds the to-hit roll state. RollValue is the text form of the first roll's total, which
		/// advantage and disadvantage parse back.
		/// </summary>
		public class ActionPanelViewModel : ViewModelBase
		{
			private readonly Action _action;
			private readonly ActionResolutionViewModel _mainVm;
			private string _toHit;
			private string _rollResult;
			private string _rollValue;
			private string _extraText;
			private string _extraRollText;
			private string _extraRollTotal;

			public ActionPanelViewModel(Action action, ActionResolutionViewModel mainVm)
			{
				_action = action;
				_mainVm = mainVm;
			}

			public string ToHit
			{
				// Built from the action on every read. ToHit 5 on a NORMAL or BOTH_NORMAL action
				// gives "+5", HEAL gives a fixed text, and any other type gives an empty string.
				get
				{
					switch (_action.ActionResolutionType)
					{
						case "BOTH_NORMAL":
						case "NORMAL":
							return string.Format("+{0}", _action.ToHit);
						case "HEAL":
							return "applies healing to target.";
						default:
							return string.Empty;
					}
				}
				set
				{
					if (value == _toHit)
					{
						return;
					}
					
					if (_action.ActionResolutionType == "NORMAL")
					{
						_toHit = value;
					}
					if (_action.ActionResolutionType == "HEAL")
					{
						_toHit = value;
					}
					RaisePropertyChanged(() => ToHit);
				}
			}

			public string RollResult
			{
				get
				{
					return _rollResult;
				}
				set
				{
					if (value == _rollResult)
					{
						return;
					}
					_rollResult = value;
					RaisePropertyChanged(() => RollResult);
				}
			}

			/// <summary>
			/// Natural d20 value of the first roll, without the bonus; this is the value checked
			/// against the critical threshold.
			/// </summary>
			public int ToHitRoll { get; set; }

			public string RollValue
			{
				get
				{
					return _rollValue;
				}
				set
				{
					if (value == _rollValue)
					{
						return;
					}
					_rollValue = value;
					RaisePropertyChanged(() => RollValue);
				}
			}

            /// <summary>
            /// Total compared with armor class; under advantage or disadvantage it is the kept
            /// total of the two rolls.
            /// </summary>
            public int ToHitValue { get; set; }

			public string ExtraText
			{
				get
				{
					return _extraText;
				}
				set
				{
					if (value == _extraText)
					{
						return;
					}
					_extraText = value;
					RaisePropertyChanged(() => ExtraText);
				}
			}

			public string ExtraRollText
			{
				get
				{
					return _extraRollText;
				}
				set
				{
					if (value == _extraRollText)
					{
						return;
					}
					_extraRollText = value;
					RaisePropertyChanged(() => ExtraRollText);
				}
			}

			public string ExtraRollTotal
			{
				get
				{
					return _extraRollTotal;
				}
				set
				{
					if (value == _extraRollTotal)
					{
						return;
					}
					_extraRollTotal = value;
					RaisePropertyChanged(() => ExtraRollTotal);
				}
			}

			public bool RollVisible { get; set; }

			public bool RollResultVisible { get; set; }

			public bool RerollButtonVisible { get; set; }

			public bool ShowAdvantage { get; set; }

			public bool ShowDisadvantage { get; set; }

			/// <summary>
			/// Returns whether the roll is critical. With CriticalDice above 0 and not 20, a
			/// natural die at or above it counts; otherwise the total must equal the maximum Dice
			/// reports for "1d20+bonus". Example: bonus 4, CriticalDice 19 and a natural 19 give
			/// total 23 and true.
			/// </summary>
			public bool Roll()
			{
				var result = Dice.RollDiceExpression("1d20");
				var combatant = AdventureController.GetInstance().CurrentAdventure.ActiveBattle.AttackingCombatant;

				var crit = 20;
				if (combatant.CriticalDice > 0)
				{
					crit = combatant.CriticalDice;
				}

				var checkExpression = string.Format("1d20+{0}", _action.ToHit);
				
				RollResult = string.Format("Roll: {0} = {1}+{2}", checkExpression, result.ResultString, _action.ToHit);
				ToHitRoll = result.Total;
				RollValue = (result.Total + _action.ToHit).ToString();
				// Parsed back from RollValue so the numeric and text totals start out equal.
				ToHitValue = int.Parse(RollValue);
				
				// Clears any advantage or disadvantage text left from an earlier roll.
				clearExtraText();

				if (crit != 20 && (result.Total >= crit))
				{
					return true;
				}
				else
				{
					var maxRoll = Dice.GetMaxRollFromDiceExpression(checkExpression).Roll;
					return ((result.Total + _action.ToHit) == maxRoll);
				}
			}

			public void SetManualRoll()
			{
				RollResult = "manual roll";
				// An empty box counts as 0; text that is not a whole number makes int.Parse throw.
				ToHitValue = (!string.IsNullOrEmpty(RollValue)) ? int.Parse(RollValue) : 0;
				clearExtraText();
				var combatant = AdventureController.GetInstance().CurrentAdventure.ActiveBattle.AttackingCombatant;
				// The natural die is the typed total less the bonus; it is compared with
				// CriticalDice, 20 when it is 0 as in Roll. Criticals are reset first so each edit
				// leaves at most one set of critical rolls.
				ToHitRoll = ToHitValue - _action.ToHit;
				if (ToHitRoll >= (combatant.CriticalDice > 0 ? combatant.CriticalDice : 20))
				{
					// resetCriticals also rerolls every remaining damage row, so each manual edit
					// produces fresh damage.
					_mainVm.resetCriticals();
					_mainVm.addCriticalRoll();
				}
				else
				{
					_mainVm.resetCriticals();
				}
			}

			/// <summary>
			/// Rolls a second d20 and keeps the higher total against RollValue, which still holds
			/// the first roll's total (or the typed one), so pressing again replaces only the
			/// second die. Example: bonus 3 and a first natural 12 make RollValue "15"; a second
			/// natural 18 gives 21, so ToHitValue becomes 21. RollValue must hold a number, or
			/// int.Parse throws.
			/// </summary>
			public void RollAdvantage()
			{
				var result1 = Dice.RollDiceExpression("1d20");
				var checkExpression = string.Format("1d20+{0}", _action.ToHit);
				var total = result1.Total + _action.ToHit;
					
				ExtraText = "advantage";
				ExtraRollText = string.Format("Roll: {0} = {1}+{2}", checkExpression, result1.ResultString, _action.ToHit);
				ExtraRollTotal = total.ToString();
				ToHitValue = Math.Max(total, int.Parse(RollValue));
				
				var combatant = AdventureController.GetInstance().CurrentAdventure.ActiveBattle.AttackingCombatant;
				var crit = combatant.CriticalDice > 0 ? combatant.CriticalDice : 20;
				// Either natural die reaching the threshold counts as critical; ToHitRoll stays
				// the first die.
				if (ToHitRoll >= crit || result1.Total >= crit)
				{
					_mainVm.resetCriticals();
					_mainVm.addCriticalRoll();
				}
				else
				{
					_mainVm.resetCriticals();
				}
			}

			/// <summary>
			/// Works like RollAdvantage but keeps the lower total: a first total of 15 and a second
			/// total of 9 give ToHitValue 9.
			/// </summary>
			public void RollDisadvantage()
			{
				var result1 = Dice.RollDiceExpression("1d20");
				var checkExpression = string.Format("1d20+{0}", _action.ToHit);
				var total = result1.Total + _action.ToHit;

				ExtraText = "disadvantage";
				ExtraRollText = string.Format("Roll: {0} = {1}+{2}", checkExpression, result1.ResultString, _action.ToHit);
				ExtraRollTotal = total.ToString();
				ToHitValue = Math.Min(total, int.Parse(RollValue));
				
				var combatant = AdventureController.GetInstance().CurrentAdventure.ActiveBattle.AttackingCombatant;
				// Under disadvantage the lower die decides, so both dice must reach the threshold.
				if (Math.Min(ToHitRoll, result1.Total) >= (combatant.CriticalDice > 0 ? combatant.CriticalDice : 20))
				{
					_mainVm.resetCriticals();
					_mainVm.addCriticalRoll();
				}
				else
				{
					_mainVm.resetCriticals();
				}
			}

			private void clearExtraText()
			{
				ExtraText = string.Empty;
				ExtraRollText = string.Empty;
				ExtraRollTotal = string.Empty;
			}
		}

		/// <summary>
		/// One damage row: the dice expression, the damage types offered for it, the chosen type
		/// and the last rolled result.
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
				// The first offered type is chosen by default; an empty type list makes this index
				// throw.
				SelectedDamageType = DamageTypes[0];
			}

			public string DamageExpression
			{
				get
				{
					return _damageExpression;
				}
				set
				{
					if (value == _damageExpression)
					{
						return;
					}
					_damageExpression = value;
					RaisePropertyChanged(() => DamageExpression);
				}
			}

			public ObservableCollection<string> DamageTypes
			{
				get
				{
					return _damageTypes;
				}
				set
				{
					if (value == _damageTypes)
					{
						return;
					}
					_damageTypes = value;
					RaisePropertyChanged(() => DamageTypes);
				}
			}

			public string SelectedDamageType { get; set; }

			public string RollText
			{
				get
				{
					return _rollText;
				}
				set
				{
					if (value == _rollText)
					{
						return;
					}
					_rollText = value;
					RaisePropertyChanged(() => RollText);
				}
			}

			public string RollTotal
			{
				get
				{
					return _rollTotal;
				}
				set
				{
					if (value == _rollTotal)
					{
						return;
					}
					_rollTotal = value;
					RaisePropertyChanged(() => RollTotal);
				}
			}

			/// <summary>
			/// Parses the shown total, so it throws until Roll has run at least once.
			/// </summary>
			public int RollTotalValue
			{
				get
				{
					return int.Parse(_rollTotal);
				}
			}

			public bool IsCritical { get; set; }

			public void Roll()
			{
				DiceResults diceResults;
				diceResults = Dice.RollDiceExpression(DamageExpression);
					
				RollText = string.Format("Roll: {0} = {1}", DamageExpression, diceResults.ResultString);
				RollTotal = diceResults.Total.ToString();
			}
		}
		/// <summary>
		/// Each read of these command properties builds a new MvxCommand.
		/// </summary>
		public ICommand Close
		{
			get
			{
				return new MvxCommand(() => onClose());
			}
		}

	    public MvxCommand Apply
	    {
	        get { return new MvxCommand(onApply); }
	    }

		public MvxCommand RollAction
		{
			get
			{
				return new MvxCommand(rollAttack);
			}
		}

		public MvxCommand RollAdvantage
		{
			get
			{
				return new MvxCommand(onRollAdvantage);
			}
		}

		public MvxCommand RollDisadvantage
		{
			get
			{
				return new MvxCommand(onRollDisadvantage);
			}
		}

		public MvxCommand RollDamages
		{
			get
			{
				return new MvxCommand(rollDamage);
			}
		}

		public ICommand SelectForDamage
		{
			get
			{
				_itemSelectedCommand = _itemSelectedCommand ?? new MvxCommand<Combatant>(selectForDamage);
				return _itemSelectedCommand;
			}
		}

		public ActionResolutionViewModel()
		{
			// Created before Init because createDamageRolls adds to this collection.
			DamageRolls = new ObservableCollection<DamageViewModel>();
			// On WPF Init runs here; elsewhere it has to be called separately before the view
			// model is used.
			if (App.IsWpf)
			{
				Init();
			}
		}

		/// <summary>
		/// _action must be set before the panel and damage rows are built. Both must exist before
		/// rollAttack, which may add critical rows. rollDamage then rolls every row, critical ones
		/// included.
		/// </summary>
		public void Init()
		{
			_adventureController = AdventureController.GetInstance();
			Combatants = _adventureController.CurrentAdventure.ActiveBattle.Combatants;
			_battle = _adventureController.CurrentAdventure.ActiveBattle;

			_action = BattleController.GetInstance().CurrentAction;

			_actionPanel = new ActionPanelViewModel(_action, this);
			createDamageRolls();
            rollAttack();
			rollDamage();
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
				if (value == _action)
				{
					return;
				}
				_action = value;
				RaisePropertyChanged(() => Action);
			}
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
				RaisePropertyChanged(() => Combatants);
			}
		}

		public ActionPanelViewModel ActionPanel
		{
			get
			{
				return _actionPanel;
			}
			set
			{
				_actionPanel = value;
				RaisePropertyChanged(() => ActionPanel);
			}
		}

		public ObservableCollection<DamageViewModel> DamageRolls
		{
			get
			{
				return _damageRolls;
			}
			set
			{
				if (value == _damageRolls)
				{
					return;
				}
				_damageRolls = value;
				RaisePropertyChanged(() => DamageRolls);
			}
		}

		public bool IgnoreImmunities
		{
			get
			{
				return _ignoreImmunities;
			}
			set
			{
				if (value == _ignoreImmunities)
				{
					return;
				}
				_ignoreImmunities = value;
				RaisePropertyChanged(() => IgnoreImmunities);
			}
		}

		public bool IgnoreResistances
		{
			get
			{
				return _ignoreResistances;
			}
			set
			{
				if (value == _ignoreResistances)
				{
					return;
				}
				_ignoreResistances = value;
				RaisePropertyChanged(() => IgnoreResistances);
			}
		}

		/// <summary>
		/// Set by the roll handlers so that the SetManualRoll call following their change to
		/// RollValue is skipped once.
		/// </summary>
		public bool WasRolled { get; set; }

		private void onApply()
		{
			var combatAction = BattleController.GetInstance().CombatAction;
			var adventureController = AdventureController.GetInstance();
			var anyHit = false;
			
			// Only combatants marked for damage are touched; the action type is compared here
			// without regard to case.
			for (var i = 0; i < _combatants.Count; ++i)
			{
				var combatant = _combatants[i];
				if (!combatant.IsSelectedForDamage)
				{
					continue;
				}
				// For NORMAL, each damage roll is applied on its own; the condition script runs, and
				// a miss is logged, only with the first roll, so once per target. Recharge is then
				// cleared for each one.
				if (_action.ActionResolutionType.ToUpperInvariant() == "NORMAL")
				{
					foreach (var damage in _damageRolls)
					{
						// A tie hits, matching the Hit label: AC 15 against ToHitValue 15 deals
						// damage.
						if (combatant.ArmorClass <= _actionPanel.ToHitValue)
						{
							combatAction.DealDamage(combatant, damage.RollTotalValue, 
								adventureController.CurrentAdventure.ActiveBattle.AttackingCombatant, 
								_action, damage.SelectedDamageType, _ignoreImmunities, _ignoreResistances, saved: false);

							if (!string.IsNullOrEmpty(_action.Script) && damage == _damageRolls[0])
							{
								var condition = combatant.AddConditionsFromScript(_action.Script);
								if (condition != null && adventureController.CurrentAdventure.BattleRunning)
								{
									adventureController.CurrentAdventure.ActiveBattle.LogMessage(
										string.Concat(combatant.Name, " has the following condition: ",  condition.Name));
								}
							}
						}
						else if (combatant.ArmorClass > _actionPanel.ToHitValue && damage == _damageRolls[0])
						{
							combatAction.Miss(combatant,
								adventureController.CurrentAdventure.ActiveBattle.AttackingCombatant,
								_action);
						}
						// An action with a recharge is marked spent once it has been applied to a
						// target.
						if (_action.Recharge > 0)
						{
							_action.Charged = false;
						}
					}
				}
				else if (_action.ActionResolutionType.ToUpperInvariant() == "BOTH_NORMAL")
				{
					// A hit depends only on armor class and ToHitValue, so for one target either
					// every damage row lands or none does.
					var hit = false;

					foreach (var damage in _damageRolls)
					{
						if (combatant.ArmorClass <= _actionPanel.ToHitValue)
						{
							combatAction.DealDamage(combatant, damage.RollTotalValue, 
								adventureController.CurrentAdventure.ActiveBattle.AttackingCombatant, 
								_action, damage.SelectedDamageType, _ignoreImmunities, _ignoreResistances, saved:false);
							hit = true;
						}
						else if (combatant.ArmorClass > _actionPanel.ToHitValue && damage == _damageRolls[0])
						{
							combatAction.Miss(combatant,
								adventureController.CurrentAdventure.ActiveBattle.AttackingCombatant,
								_action);
						}
						
						if (_action.Recharge > 0)
						{
							_action.Charged = false;
						}
					}

					// Every selected combatant is processed; those hit stay selected for the save.
					if (hit)
					{
						BattleController.GetInstance().LastActionHit = true;
						anyHit = true;
						combatant.HitStatus = string.Empty;
					}
					else
					{
						combatant.IsSelectedForDamage = false;
						combatant.HitStatus = string.Empty;
					}

					continue;
				}

				// Reached for NORMAL and for any type other than BOTH_NORMAL. Types other than
				// NORMAL deal no damage here; the target is deselected and its label cleared.
				combatant.IsSelectedForDamage = false;
				combatant.HitStatus = string.Empty;
			}

			// The view closes first. When any BOTH_NORMAL target was hit, the shared action is
			// switched to BOTH_SAVE before the save view model is shown, and the targets that were
			// hit are left selected.
			onClose();
			if (anyHit)
			{
				_action.ActionResolutionType = "BOTH_SAVE";
				ShowViewModel<ActionResolutionSaveViewModel>();
			}
		}

		/// <summary>
		/// Called when the typed roll changes; re-derives the critical rows and the Hit/Miss labels
		/// from that value.
		/// </summary>
		public void SetManualRoll()
		{
			//reset our rolls only on update, otherwise this code will fire each time a manual roll
			//is rolled (on PropertyUpdated)...destroying crits
			if (!WasRolled)
			{
				_actionPanel.SetManualRoll();

				setHitStatusForCombatants();
			}
			//reset WasRolled
			WasRolled = false;
		}

        private void selectForDamage(Combatant combatant)
        {
            // Toggles the target and refreshes only its own label.
            combatant.IsSelectedForDamage = !combatant.IsSelectedForDamage;
            setHitStatusForCombatant(combatant);
        }

		private void setHitStatusForCombatant(Combatant combatant)
		{
			if (combatant.IsSelectedForDamage)
			{
				// Hit when ToHitValue reaches armor class: ToHitValue 14 against AC 15 shows
				// "Miss".
				combatant.HitStatus = _actionPanel.ToHitValue >= combatant.ArmorClass ? "Hit" : "Miss";
			}
			else
			{
				combatant.HitStatus = string.Empty;
			}
		}


		/// <summary>
		/// HEAL actions are not rolled to hit. Critical rows are removed from the end backward so
		/// RemoveAt does not shift rows still to be checked. Unlike resetCriticals, the normal rows
		/// keep their earlier results here.
		/// </summary>
		private void rollAttack()
		{
			if (_action.ActionResolutionType == "HEAL")
			{
				return;
			}
			WasRolled = true;
			_wasCritical = _actionPanel.Roll();
			//remove previous crits
			for (var i = DamageRolls.Count - 1; i >= 0; --i)
			{
				var damageRoll = DamageRolls[i];
				if (damageRoll.IsCritical)
				{
					DamageRolls.RemoveAt(i);
				}
			}
			if (_wasCritical)
			{
				addCriticalRoll();
			}

			setHitStatusForCombatants();
		}

		private void onRollAdvantage()
		{
			if (_action.ActionResolutionType == "HEAL")
			{
				return;
			}
			WasRolled = true;
			_actionPanel.RollAdvantage();

			setHitStatusForCombatants();
		}

		private void onRollDisadvantage()
		{
			if (_action.ActionResolutionType == "HEAL")
			{
				return;
			}
			WasRolled = true;
			_actionPanel.RollDisadvantage();

			setHitStatusForCombatants();
		}

		/// <summary>
		/// Unselected combatants keep their empty label, so only selected ones are updated.
		/// </summary>
		private void setHitStatusForCombatants()
		{
			var selectedCombatants = _combatants.Where(x => x.IsSelectedForDamage);
			foreach (var combatant in selectedCombatants)
			{
				setHitStatusForCombatant(combatant);
			}
		}

		private void rollDamage()
		{
			foreach (var damage in _damageRolls)
			{
				damage.Roll();
			}
		}

		/// <summary>
		/// Builds the new rows in a separate list first, since adding to _damageRolls while looping
		/// over it would make the enumerator throw. Each copy keeps only the text before the first
		/// '+', so "2d6+3" gives a critical row of "2d6" with the same chosen type. Callers clear
		/// old critical rows first so they are not doubled.
		/// </summary>
		private void addCriticalRoll()
		{
			var critRolls = new ObservableCollection<DamageViewModel>();
			foreach (var damageVm in _damageRolls)
			{
				critRolls.Add(new DamageViewModel(damageVm.DamageExpression.Split('+')[0], damageVm.DamageTypes) {IsCritical = true, SelectedDamageType = damageVm.SelectedDamageType});
			}
			foreach (var damageVm in critRolls)
			{
				_damageRolls.Add(damageVm);
				damageVm.Roll();
			}
		}

		/// <summary>
		/// Replaces the collection instead of removing items, so the DamageRolls setter notifies
		/// bindings; then rerolls every remaining row.
		/// </summary>
		private void resetCriticals()
		{
			var noCrits = new ObservableCollection<DamageViewModel>();
			foreach (var damageRoll in _damageRolls)
			{
				if (!damageRoll.IsCritical)
				{
					noCrits.Add(damageRoll);
				}
			}
			DamageRolls = noCrits;
			foreach (var damageRoll in _damageRolls)
			{
				damageRoll.Roll();
			}
		}

		/// <summary>
		/// Damage "1d8+2,1d6" with DamageType "slashing,fire" gives two rows, each offered both
		/// types, with row 0 set to slashing and row 1 to fire. With only "slashing", row 1's index
		/// is out of range and the catch falls back to the first type.
		/// </summary>
		private void createDamageRolls()
		{
            var damageItems = _action.Damage.Split(',');

            var damageTypes = _action.DamageType.Split(',').ToList();

            foreach (var d in damageItems)
                _damageRolls.Add(new DamageViewModel(d, damageTypes));

            foreach (var damageRoll in _damageRolls)
            {
                int i = _damageRolls.IndexOf(damageRoll);
                try
                {
                    damageRoll.SelectedDamageType = damageRoll.DamageTypes[i];
                }
                catch
                {
                    damageRoll.SelectedDamageType = damageRoll.DamageTypes[0];
                }
            }
		}

		private void onClose()
		{
			// Asks the MvvmCross base view model to close this view model.
			base.Close(this);
		}
	}
}
