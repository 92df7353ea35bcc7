/*
 * Lets the user apply a condition, picked from the data service's list sorted by name, to one
 * combatant in the active battle, which it takes from the AdventureController singleton when it is
 * built. AddCondition works on a copy of the condition. Unless EndManually is set, it first stamps
 * that copy with the screen's SaveAtEnd and Duration values, then adds it to the target. It logs
 * and toasts the change only when the target's Conditions end up holding that copy. Close pushes a
 * web session update before closing the screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using DND5E.Core.Services;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Combat
{
    public class CombatConditionsViewModel : ViewModelBase
    {

	    /// <summary>
	    /// Captured once in the constructor; Combatants reads and writes through this battle, so a
	    /// later switch of the active battle is not seen here.
	    /// </summary>
	    private readonly Battle _battle;
	    private int _value;
	    private List<Condition> _conditions;
	    private bool _endManually;
	    private bool _saveAtEnd;
	    private int _duration;
	    /// <summary>
	    /// Created on first get and cached, so every read of Close returns the same command.
	    /// </summary>
	    private IMvxCommand _close;

	    public IMvxCommand Close
	    {
		    get { return _close ?? (_close = new MvxCommand(close)); }
	    }

	    private void close()
	    {
			AdventureController.GetInstance().UpdateWebSession();
		    base.Close(this);
	    }

	    /// <summary>
	    /// With EndManually true, the copy keeps the TriggerSave and DurationInRounds it came with;
	    /// otherwise both are overwritten, e.g. Duration 3 and SaveAtEnd true give DurationInRounds
	    /// 3 and TriggerSave true.
	    /// </summary>
	    public void AddCondition(Condition condition, Combatant target)
	    {
		    try
		    {
			    // Each target gets its own copy, so durations and saves are not shared.
			    condition = condition.Copy();
			    if (_endManually)
			    {
					target.AddCondition(condition);
			    }
			    else
			    {
				    condition.TriggerSave = SaveAtEnd;
				    condition.DurationInRounds = Duration;
				    target.AddCondition(condition);
			    }
				// The log and the toast are only reached if AddCondition did not throw; a failure
				// is reported and nothing is logged. A target that already has the condition, or is
				// immune to it, is left as it was, and nothing is logged either.
				if (!target.Conditions.Contains(condition)) return;
				_battle.LogMessage($"{target.NameWithCombatLabel} now has the {condition.Name} condition.");
				AlertService.ShowToast($"{target.NameWithCombatLabel} now has the {condition.Name} condition.");

			}
		    catch (Exception e)
		    {
			    // Any exception in the block, including one from Copy, is reported with its stack
			    // trace and swallowed, so the screen stays open.
			    AlertService.ReportError(e.Message, e.StackTrace);
		    }
	    }

	    public CombatConditionsViewModel(IDataService dataService)
	    {
		    _battle = AdventureController.GetInstance().CurrentAdventure.ActiveBattle;
			// Loaded and sorted once; the list is not refreshed from the data service later.
			_conditions = dataService.GetConditions().OrderBy(x => x.Name).ToList();
		    // Set through the property: _duration starts at 0, so -1 passes the equality guard and
		    // raises a change notification.
		    Duration = -1;
	    }

        public string Title => "Conditions";

        public ObservableCollection<Combatant> Combatants
	    {
		    get { return _battle.Combatants; }
		    set
		    {
			    _battle.Combatants = value;
			    RaisePropertyChanged(() => Combatants);
		    }
	    }

		public List<Condition> Conditions
		{
			get { return _conditions; }
			set
			{
				_conditions = value;
				RaisePropertyChanged(() => Conditions);
			}
		}

	    /// <summary>
	    /// Unlike the guarded properties below, this setter notifies on every assignment, even when
	    /// the value is the same.
	    /// </summary>
	    public int Value
	    {
		    get { return _value; }
		    set
		    {
			    _value = value;
			    RaisePropertyChanged(() => Value);
		    }
	    }

	    public bool EndManually
	    {
		    get { return _endManually; }
		    set
		    {
			    if (value == _endManually) return;
			    _endManually = value;
			    RaisePropertyChanged(() => EndManually);
		    }
	    }

	    public bool SaveAtEnd
	    {
		    get { return _saveAtEnd; }
		    set
		    {
			    if (value == _saveAtEnd) return;
			    _saveAtEnd = value;
			    RaisePropertyChanged(() => SaveAtEnd);
		    }
	    }

	    public int Duration
	    {
		    get { return _duration; }
		    set
		    {
			    if (value == _duration) return;
			    _duration = value;
			    RaisePropertyChanged(() => Duration);
		    }
	    }
    }
}
