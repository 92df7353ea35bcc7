/*
 * Builds the turn order for a new battle and starts it. Init takes the active battle and the
 * player list from the adventure controller. The start command runs setScreenList, which calls
 * combineMonstersAndPlayers to add the players and the monster clones, roll monster initiatives
 * and assign labels. setScreenList then gives monsters hit points and sorts everyone by
 * initiative. startCombat hands the first turn to the top of that list, logs the start and pushes
 * the state to the web session, so Init must run before any command.
 */
using MvvmCross.Core.ViewModels;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using DND5E.Core.Models;
using System.Windows.Input;
using DND5E.Core.Controllers;
using MvvmCross.Platform;
using DND5E.Core.Helpers;

namespace DND5E.Core.ViewModels.Combat
{
    public class SetPlayerInitiativeViewModel : ViewModelBase
    {
        /// <summary>
        /// The adventure's active battle; its Combatants collection is replaced several times while
        /// the roster is built.
        /// </summary>
        private Battle _battle;
        /// <summary>
        /// Backs Combatants, which Init points at the adventure's player list, so RollAll and the
        /// view work on players only.
        /// </summary>
        private ObservableCollection<Combatant> _combatants;
        /// <summary>
        /// Created on the first read of StartCombatCommand and reused after that.
        /// </summary>
        private IMvxCommand _startCombatCommand;
        private AdventureController _adventureController;
        private WebViewHelper _webHelper;
        /// <summary>
        /// Rebuilds the battle's roster from an empty collection, so running it again does not add
        /// the players and monsters a second time.
        /// </summary>
        private void setScreenList()
        {
            try
            {
                if (_battle == null)
                {
                    throw new Exception("Battle Was Null");
                }
                // combineMonstersAndPlayers adds to this fresh collection and then swaps in its
                // own name-sorted copy.
                _battle.Combatants = new ObservableCollection<Combatant>();
                combineMonstersAndPlayers();

                foreach (var combatant in _battle.Combatants)
                {
                    combatant.IsTurnToGo = false;
                    // Players keep the hit points they already carry; only non-player combatants
                    // get new values here.
                    if (combatant.Type != Combatant.CombatantType.Player)
                    {
                        if (AdventureController.GetInstance().CurrentAdventure.UseAvgHpForMonsters)
                        {
                            // Average mode uses the fixed average of the hit die expression; the
                            // else branch rolls the expression, so clones of one monster can end
                            // up with different hit points.
                            combatant.MaxHitPoints = Dice.GetAverageHp(combatant.MonsterHitDie).Roll;
                            // A result of zero is raised to one so that no monster enters combat
                            // already at zero hit points.
                            if (combatant.MaxHitPoints == 0)
                            {
                                combatant.MaxHitPoints = 1;
                            }
                            combatant.CurrentHp = combatant.MaxHitPoints;
                        }
                        else
                        {
                            combatant.MaxHitPoints = Dice.RollDiceExpression(combatant.MonsterHitDie).Total;
                            if (combatant.MaxHitPoints == 0)
                            {
                                combatant.MaxHitPoints = 1;
                            }
                            combatant.CurrentHp = combatant.MaxHitPoints;
                        }
                        

                    }
                }

                // Highest initiative comes first. LINQ's OrderByDescending is stable, so
                // combatants with equal initiative keep the name order from
                // combineMonstersAndPlayers; for example, two goblins tied at 14 stay next to each
                // other.
                _battle.Combatants = new ObservableCollection<Combatant>(_battle.Combatants.OrderByDescending(x => x.Initiative).ToList());


            }
            catch (Exception)
            {
                // A roster that could not be built is reported by startCombat, and combat does
                // not start.
                throw;
            }
        }

        /// <summary>
        /// Fills the roster, rolls monster initiatives and assigns monster labels; it expects
        /// _battle.Combatants to be an empty collection when called.
        /// </summary>
        private void combineMonstersAndPlayers()
        {
            try
            {
                foreach (var c in AdventureController.GetInstance().CurrentAdventure.Players)
                {
                    _battle.Combatants.Add(c);
                }
                foreach (var monster in _battle.EncounterUsed.Monsters)
                {
                    // Qty clones are added for each encounter monster; a Qty of zero or less adds
                    // none.
                    for (int i = 0; i < monster.Qty; i++)
                    {
                        var monster2Add = monster.CloneMonster(false);

                        foreach (var trait in monster2Add.Traits)
                        {
                            // A regeneration trait's SpecialValue is split on '|', with the first
                            // part as an integer value and the second as text; one typed by hand has
                            // no such value and regenerates nothing. A non-number first part
                            // throws, and combat does not start.
                            if (trait.Name.ToLower() == "regeneration" && trait.SpecialValue?.Contains('|') == true)
                            {
                                var condition = new Condition("Regeneration", trait.Description)
                                {
                                    Value = int.Parse(trait.SpecialValue.Split('|')[0]),
                                    Special = trait.SpecialValue.Split('|')[1]
                                };
                                monster2Add.Conditions.Add(condition);
                            }
                        }

                        _battle.Combatants.Add(monster2Add);
                    }
                }
                // Sorting by name puts same-named monsters next to each other, which the grouped
                // numbering below depends on.
                _battle.Combatants = new ObservableCollection<Combatant>(_battle.Combatants.OrderBy(x => x.Name));
                // One roll per monster name: the first monster of a name whose initiative is zero
                // rolls d20 plus its Dexterity bonus, and the inner loop copies that value to
                // every monster of the same name, so the rest of that group are no longer zero and
                // are skipped.
                if (AdventureController.GetInstance().CurrentAdventure.RollSingleInitForMonster)
                {
                    foreach (var combatant in _battle.Combatants)
                    {
                        if (combatant.Type == Combatant.CombatantType.Monster && combatant.Initiative == 0)
                        {
                            combatant.Initiative = Dice.Roll(20, 1).Roll + AbilityScore.GetBonusForScore(combatant.Dexterity);
                            foreach (var other in _battle.Combatants)
                            {
                                // Every monster with the same name gets the roll; a player of that
                                // name keeps its own initiative.
                                if (other.Type == Combatant.CombatantType.Monster && other.Name == combatant.Name)
                                {
                                    other.Initiative = combatant.Initiative;    
                                }
                                
                            }
                        }
                    }
                }
                else
                {
                    // Otherwise each monster rolls its own d20 plus Dexterity bonus, replacing any
                    // initiative it had.
                    foreach (var c in _battle.Combatants)
                    {
                        if (c.Type == Combatant.CombatantType.Monster)
                        {
                            c.Initiative = Dice.Roll(20, 1).Roll + AbilityScore.GetBonusForScore(c.Dexterity);
                        }
                    }
                    
                }
                
                // A single counter serves both letter and numeric labels and advances only for
                // monsters in roster order; with letters on and ungrouped numbers on, one monster
                // advances it twice, e.g. the letter for 1 and then the number 2.
                int labelCounter = 1;
                for (int i = 0; i < _battle.Combatants.Count; i++)
                {
                    if (_battle.Combatants[i].Type == Combatant.CombatantType.Monster)
                    {
                        if (AdventureController.GetInstance().CurrentAdventure.LabelAZ)
                        {
                            AdventureController.GetInstance().CurrentAdventure.ActiveBattle.Combatants[i].CombatLabel =
                                Combatant.GetAZ(labelCounter);
                            labelCounter++;
                        }
                        if (AdventureController.GetInstance().CurrentAdventure.LabelN)
                        {
                            if (AdventureController.GetInstance().CurrentAdventure.GroupN)
                            {
                                // Grouped numbers count separately for each name; see
                                // GetMonsterCountWithName.
                                _battle.Combatants[i].CombatLabel = GetMonsterCountWithName(_battle.Combatants[i].Name);
                            }
                            else
                            {
                                
                                _battle.Combatants[i].CombatLabel = labelCounter.ToString();
                                labelCounter++;
                            }
                            
                        }
                    }
                    
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Returns one plus the number of combatants with the given name whose label is not the
        /// empty string, as text. For example, if two goblins already hold labels, the next goblin
        /// gets "3". Any exception is reported and an empty string is returned.
        /// </summary>
        public string GetMonsterCountWithName(string name)
        {
            int counter;
            string retString;
            try
            {
                counter = 1;
                foreach (var combatant in _battle.Combatants)
                {
                    if (combatant.Name == name)
                    {
                        if (combatant.CombatLabel != "")
                        {
                            counter++;    
                        }
                        
                    }

                }
                retString = counter.ToString();
            }
            catch (Exception e)
            {
                AlertService.ReportError(e.Message, e.StackTrace);
                retString = String.Empty;
            }
            return retString;
        }

        /// <summary>
        /// Rolls d20 plus the Dexterity bonus for everyone in Combatants, overwriting initiatives
        /// typed in by hand. A new command object is built on each read.
        /// </summary>
        public ICommand RollAll
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(() =>
                {
                    foreach (var c in _combatants)
                    {
                        c.Initiative = Dice.Roll(20, 1).Roll + c.GetBonusForAttribute(AbilityScore.DEX);
                    }
                });
            }
        }

        public ICommand Close
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(() => base.Close(this));
            }
        }

        public IMvxCommand StartCombatCommand
        {
            get
            {
                return _startCombatCommand ??
                       (_startCombatCommand = new MvvmCross.Core.ViewModels.MvxCommand(() => startCombat()));
            }
        }

        /// <summary>
        /// Errors from any step are caught and shown through AlertService, and the battle view is
        /// then not opened. This includes an empty roster, where index zero does not exist.
        /// </summary>
        private void startCombat()
        {
            try
            {
                setScreenList();
                _adventureController.CurrentAdventure.BattleRunning = true;
                if (_battle == null)
                {
                    throw new Exception("Battle is null");
                }
                // Round one begins with the highest-initiative combatant, which is the first entry
                // after the sort in setScreenList.
                _battle.Round = 1;
                _battle.Combatants[0].IsTurnToGo = true;
                var firstCombatant = _battle.Combatants[0];
                _battle.CurrentCombatant = firstCombatant;
                _battle.CurrentActor = firstCombatant;
                _battle.LogMessage("Combat Started");
                _battle.LogMessage("Start of " + firstCombatant.NameWithCombatLabel + "s Turn.");
                // Sent after the battle state is set, so the web session receives the started
                // battle.
                _adventureController.UpdateWebSession();

                // On WPF this screen stays open and navigation is left to the caller of
                // StartCombatWpf; on other platforms it closes and opens the battle view.
                if (!App.IsWpf)
                {
                    base.Close(this);
                    ShowViewModel<BattleViewModel>();    
                }
            }
            catch (Exception e)
            {
                AlertService.ReportError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Leaves every field unset; Init must be called before the view model is used.
        /// </summary>
        public SetPlayerInitiativeViewModel()
        {
            
        }

        public void Init(Guid id)
        {
            _adventureController = AdventureController.GetInstance();
            Combatants = _adventureController.CurrentAdventure.Players;
            _battle = _adventureController.CurrentAdventure.ActiveBattle;
            _webHelper = new WebViewHelper();
        }

        public SetPlayerInitiativeViewModel(Guid id)
        {
            Init(id);
        }

        public string Title
        {
            get {  return "Set Player Initiatives";}
        }

        public ObservableCollection<Combatant> Combatants
        {
            get { return _combatants;}
            set
            {
                _combatants = value;
                RaisePropertyChanged(() => Combatants);
            }
        }

        public void StartCombatWpf()
        {
            startCombat();
        }
    }
}
