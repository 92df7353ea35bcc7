/*
 * Holds one player or monster: its stat block, its hit-point and battle state, and the commands
 * the screens bind to for showing, editing, deleting or copying it into the open adventure, an
 * encounter or the running battle. The six ability properties read and write the Scores list, so
 * the saved data and the bound values always agree. Every copy into another list goes through
 * CloneMonster, which gives the copy a fresh Id and clears its battle label, initiative and,
 * unless asked, conditions. The commands reach shared state through
 * AdventureController.GetInstance() and BattleController.GetInstance(), and the ones that change
 * the adventure call SaveCurrentAdventure after the change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DND5E.Core.Controllers;
using DND5E.Core.Services;
using DND5E.Core.ViewModels;
using DND5E.Core.ViewModels.Actions;
using DND5E.Core.ViewModels.Combat;
using DND5E.Core.ViewModels.Monsters;
using DND5E.Core.ViewModels.Players;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace DND5E.Core.Models
{
    /// <summary>
    /// A player or a monster of the adventure, and its copies in encounters and battles. The six
    /// abilities live in Scores, which is what the adventure file saves and loads.
    /// </summary>
    public class Combatant : ViewModelBase
    {
        public enum CombatantType
        {
            Player,
            Monster
        }

        #region Backing Fields
        /// <summary>
        /// The public constructors set only the view model that matches Type; CloneMonster passes
        /// that same one to the copy.
        /// </summary>
        private readonly PlayersViewModel _playersViewModel;
        private readonly MonstersViewModel _monstersViewModel;
        private string _name;
        /// <summary>
        /// Empty outside a battle; AddToBattleCommand fills it in, and Name and CombatLabel both
        /// raise NameWithCombatLabel so bindings to it refresh.
        /// </summary>
        private string _combatLabel;
        private int _initiative;
        private bool _isTurnToGo;
        private int _currentHp;
        private int _currentTempHp;
        private int _maxHitPoints;
        private string _hitStatus;
        private bool _isSelected;
        private bool _isSelectedForDamage;
        private bool _isSelectedForConfiguration;
        private bool _includeInBattle;
        private bool _sendToProjector;
        private int _lastSaveRoll;
        /// <summary>
        /// How many of this monster an encounter row stands for; the encounter commands raise and
        /// lower it.
        /// </summary>
        private int _qty;
        private IMvxCommand _rollInitiative;
        private IMvxCommand _deleteCommand;
        #endregion

        /// <summary>
        /// The this() call runs first, so the defaults and a fresh Id are already set before the
        /// view model and Type are.
        /// </summary>
        public Combatant(PlayersViewModel playersViewModel) : this()
        {
            _playersViewModel = playersViewModel;
            Type = CombatantType.Player;
        }

        public Combatant(MonstersViewModel monstersViewModel) : this()
        {
            _monstersViewModel = monstersViewModel;
            Type = CombatantType.Monster;
        }

        /// <summary>
        /// Holds the defaults for every combatant: a new Guid, an empty label, included in battle,
        /// sent to the projector, and empty lists, so no collection is null after construction.
        /// </summary>
        private Combatant()
        {
            Id = Guid.NewGuid();
            CombatLabel = string.Empty;
            IncludeInBattle = true;
            SendToProjector = true;
            // Each ability starts at 10 with bonus 0; setScore works out the real bonus when a
            // value is set.
            Scores = new List<AbilityScore>
            {
                new AbilityScore(AbilityScore.STR, 10, 0),
                new AbilityScore(AbilityScore.DEX, 10, 0),
                new AbilityScore(AbilityScore.CON, 10, 0),
                new AbilityScore(AbilityScore.INT, 10, 0),
                new AbilityScore(AbilityScore.WIS, 10, 0),
                new AbilityScore(AbilityScore.CHA, 10, 0)
            };
            Classes = new List<Class>();
            Actions = new ObservableCollection<Action>();
            Traits = new ObservableCollection<BasicInformation>();
            Trackers = new ObservableCollection<BasicInformation>();
            Conditions = new ObservableCollection<Condition>();
            DamageResistances = new List<DamageResistanceBonus>();
            DamageImmunities = new List<string>();
            ConditionImmunities = new List<string>();
            DamageVulnerabilities = new List<string>();
            Languages = new List<string>();
        }

        #region Model

        /// <summary>
        /// A new Guid for every instance, clones included; the Show and Edit commands pass it to
        /// the next screen, and SavePlayerCommand finds the player being edited by it.
        /// </summary>
        public Guid Id { get; set; }
        public CombatantType Type { get; set; }
        public int MonsterId { get; set; }
        public int Order { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
                RaisePropertyChanged(() => NameWithCombatLabel);
            }
        }

        public string CombatLabel
        {
            get { return _combatLabel; }
            set
            {
                _combatLabel = value;
                RaisePropertyChanged(() => CombatLabel);
                RaisePropertyChanged(() => NameWithCombatLabel);
            }
        }

        /// <summary>
        /// The name with the label the battle gave it, e.g. "Goblin (B)"; just the name without one.
        /// </summary>
        public string NameWithCombatLabel => string.IsNullOrEmpty(CombatLabel) ? Name : $"{Name} ({CombatLabel})";

        public string PlayerName { get; set; }
        public string Level { get; set; }
        public string Alignment { get; set; }
        public Race Race { get; set; }
        public Subrace Subrace { get; set; }
        public List<Class> Classes { get; set; }
        public int ProficiencyBonus { get; set; }
        public int InitiativeBonus { get; set; }
        public int PassivePerception { get; set; }
        public string SpellAttribute { get; set; }
        public int SpellDc { get; set; }
        public int Speed { get; set; }
        public string Senses { get; set; }
        public string ImageUrl { get; set; }
        public int Xp { get; set; }

        public int Qty
        {
            get { return _qty; }
            set
            {
                _qty = value;
                RaisePropertyChanged(() => Qty);
            }
        }

        public string MonsterClass { get; set; }
        public string MonsterSize { get; set; }
        public string MonsterHitDie { get; set; }
        public string MonsterSkills { get; set; }
        public int CriticalDice { get; set; }
        public int ArmorClass { get; set; }
        public int ArmorClassOverride { get; set; }
        public int HitPointDamage { get; set; }
        public bool IsStabilized { get; set; }

        /// <summary>
        /// The six ability properties below read and write here, so replacing this list replaces
        /// what they return.
        /// </summary>
        public List<AbilityScore> Scores { get; set; }
        public ObservableCollection<Action> Actions { get; set; }
        public ObservableCollection<BasicInformation> Traits { get; set; }
        public ObservableCollection<BasicInformation> Trackers { get; set; }
        public ObservableCollection<Condition> Conditions { get; set; }
        public List<DamageResistanceBonus> DamageResistances { get; set; }
        public List<string> DamageImmunities { get; set; }
        public List<string> ConditionImmunities { get; set; }
        public List<string> DamageVulnerabilities { get; set; }
        public List<string> Languages { get; set; }

        /// <summary>
        /// Like the other five abilities, this reads 0 when Scores has no entry and adds the entry
        /// when set; these setters raise no change notification.
        /// </summary>
        public int Strength
        {
            get { return getScore(AbilityScore.STR); }
            set { setScore(AbilityScore.STR, value); }
        }

        public int Dexterity
        {
            get { return getScore(AbilityScore.DEX); }
            set { setScore(AbilityScore.DEX, value); }
        }

        public int Constitution
        {
            get { return getScore(AbilityScore.CON); }
            set { setScore(AbilityScore.CON, value); }
        }

        public int Intelligence
        {
            get { return getScore(AbilityScore.INT); }
            set { setScore(AbilityScore.INT, value); }
        }

        public int Wisdom
        {
            get { return getScore(AbilityScore.WIS); }
            set { setScore(AbilityScore.WIS, value); }
        }

        public int Charisma
        {
            get { return getScore(AbilityScore.CHA); }
            set { setScore(AbilityScore.CHA, value); }
        }

        #endregion

        #region Combat State

        public int Initiative
        {
            get { return _initiative; }
            set
            {
                _initiative = value;
                RaisePropertyChanged(() => Initiative);
            }
        }

        public bool IsTurnToGo
        {
            get { return _isTurnToGo; }
            set
            {
                _isTurnToGo = value;
                RaisePropertyChanged(() => IsTurnToGo);
            }
        }

        public int MaxHitPoints
        {
            get { return _maxHitPoints; }
            set
            {
                _maxHitPoints = value;
                RaisePropertyChanged(() => MaxHitPoints);
            }
        }

        public int CurrentHp
        {
            get { return _currentHp; }
            set
            {
                _currentHp = value;
                RaisePropertyChanged(() => CurrentHp);
            }
        }

        public int CurrentTempHp
        {
            get { return _currentTempHp; }
            set
            {
                _currentTempHp = value;
                RaisePropertyChanged(() => CurrentTempHp);
            }
        }

        public string HitStatus
        {
            get { return _hitStatus; }
            set
            {
                _hitStatus = value;
                RaisePropertyChanged(() => HitStatus);
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public bool IsSelectedForDamage
        {
            get { return _isSelectedForDamage; }
            set
            {
                _isSelectedForDamage = value;
                RaisePropertyChanged(() => IsSelectedForDamage);
            }
        }

        public bool IsSelectedForConfiguration
        {
            get { return _isSelectedForConfiguration; }
            set
            {
                _isSelectedForConfiguration = value;
                RaisePropertyChanged(() => IsSelectedForConfiguration);
            }
        }

        public bool IncludeInBattle
        {
            get { return _includeInBattle; }
            set
            {
                _includeInBattle = value;
                RaisePropertyChanged(() => IncludeInBattle);
            }
        }

        public bool SendToProjector
        {
            get { return _sendToProjector; }
            set
            {
                _sendToProjector = value;
                RaisePropertyChanged(() => SendToProjector);
            }
        }

        /// <summary>
        /// The save roll typed in on the save resolution screen.
        /// </summary>
        public int LastSaveRoll
        {
            get { return _lastSaveRoll; }
            set
            {
                _lastSaveRoll = value;
                RaisePropertyChanged(() => LastSaveRoll);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// d20 plus the Dexterity bonus, set at once so callers can read it on the next line.
        /// </summary>
        public IMvxCommand RollInitiative => _rollInitiative ?? (_rollInitiative = new MvxCommand(() =>
        {
            // GetBonusForAttribute matches on the first three letters, so the DEX name finds the
            // Dexterity score.
            Initiative = Dice.Roll(20, 1).Roll + GetBonusForAttribute(AbilityScore.DEX);
        }));

        /// <summary>
        /// These navigation commands are rebuilt on every get; only RollInitiative and
        /// RequestDeleteCommand are cached in fields.
        /// </summary>
        public IMvxCommand PreviewCombatantCommand => new MvxCommand(() => ShowViewModel<CombatantCardViewModel>(new { id = Id }));

        public IMvxCommand ShowActionsCommand => new MvxCommand(() => ShowViewModel<ActionsListViewModel>(new { id = Id }));

        public IMvxCommand ShowTraitsCommand => new MvxCommand(() => ShowViewModel<TraitsListViewModel>(new { id = Id }));

        public IMvxCommand ShowTrackersCommand => new MvxCommand(() => ShowViewModel<TrackablesListViewModel>(new { id = Id }));

        public IMvxCommand EditCommand => new MvxCommand(() =>
        {
            if (Type == CombatantType.Monster)
                ShowViewModel<MonsterMaintenanceViewModel>(new { id = Id });
            else
                ShowViewModel<PlayerMaintenanceViewModel>(new { id = Id });
        });

        /// <summary>
        /// Cached so the same command object is handed to every binding.
        /// </summary>
        public IMvxCommand RequestDeleteCommand => _deleteCommand ?? (_deleteCommand = new MvxCommand(deleteCombatant));

        /// <summary>
        /// Asks first, like the other deletes; "Yes" removes the combatant and saves the adventure.
        /// </summary>
        private async void deleteCombatant()
        {
            // Only the wording of the question and the removal call differ between the two kinds.
            var kind = Type == CombatantType.Monster ? "monster" : "player";
            var result = await AlertService.ShowMessageAsync("Delete?", $"Are you sure you want to delete this {kind}?", "No", "Yes");
            if (!result)
                return;

            var controller = AdventureController.GetInstance();
            // Monsters and players are kept in different lists of the adventure, so each kind goes
            // through its own remove call.
            if (Type == CombatantType.Monster)
                controller.CurrentAdventure.RemoveMonster(this);
            else
                controller.CurrentAdventure.Remove(this);
            // Saved straight away so the deletion is written to the adventure file.
            controller.SaveCurrentAdventure();
            AlertService.ShowToast($"{Name} Deleted!");
        }

        /// <summary>
        /// Adds one of this monster to the encounter being edited: one more of it when the
        /// encounter has it already, else a copy.
        /// </summary>
        public IMvxCommand AddToEncounterCommand => new MvxCommand(() =>
        {
            var encounter = AdventureController.GetInstance().CurrentAdventure.CurrentEncounter;
            // Rows are matched by Name, so any monster with the same name only raises that row's
            // Qty and is not added as a second row.
            var existing = encounter.Monsters.FirstOrDefault(x => x.Name == Name);
            if (existing != null)
            {
                existing.Qty++;
            }
            else
            {
                // A copy without conditions, so the encounter row is not the adventure's own
                // monster; Qty is then reset to 1 because CloneMonster copies this Qty.
                var copy = CloneMonster(false);
                copy.Qty = 1;
                encounter.Monsters.Add(copy);
            }
            // Recalculated after each change so the encounter XP total follows the new counts.
            encounter.CalculateXp();
            AlertService.ShowToast($"{Name} added to the encounter.");
        });

        /// <summary>
        /// Takes one of this monster out of the encounter being edited, and the row when none is
        /// left.
        /// </summary>
        public IMvxCommand RemoveFromEncounterCommand => new MvxCommand(() =>
        {
            var encounter = AdventureController.GetInstance().CurrentAdventure.CurrentEncounter;
            // Works on this instance, so it is bound to the encounter's row; for example Qty 2
            // becomes 1 and the row stays, then 1 becomes 0 and the row goes.
            Qty--;
            if (Qty <= 0)
                encounter.Monsters.Remove(this);
            encounter.CalculateXp();
        });

        /// <summary>
        /// Copies this player or monster from another adventure into the open one. A monster above
        /// challenge 3 offers no command, as from the database.
        /// </summary>
        public IMvxCommand AddFromOtherAdventureCommand
        {
            get
            {
                // A null command leaves the binding with no command; players never hit this, since
                // isAboveFreeLevel checks the monster type first.
                if (isAboveFreeLevel())
                    return null;

                return new MvxCommand(() =>
                {
                    var controller = AdventureController.GetInstance();
                    // The copy is made for both kinds, but a monster is only added when the open
                    // adventure has no monster of that name, so a second add is skipped while the
                    // save and the toast still happen.
                    var copy = CloneMonster(false);
                    if (Type == CombatantType.Monster)
                    {
                        if (controller.CurrentAdventure.Monsters.All(x => x.Name != Name))
                            controller.AddMonster(copy);
                    }
                    else
                        controller.AddPlayer(copy);
                    controller.SaveCurrentAdventure();
                    AlertService.ShowToast($"{Name} added to {controller.CurrentAdventure.Title}!");
                });
            }
        }

        /// <summary>
        /// Brings a copy of this monster into the running battle, with hit points and initiative
        /// rolled as the initiative screen does, after the combatants already there.
        /// </summary>
        public IMvxCommand AddToBattleCommand
        {
            get
            {
                if (isAboveFreeLevel())
                    return null;

                return new MvxCommand(() =>
                {
                    var adventure = AdventureController.GetInstance().CurrentAdventure;
                    var battle = adventure.ActiveBattle;
                    var monster = CloneMonster(false);

                    // With UseAvgHpForMonsters on, the average of the hit-die expression is taken,
                    // else it is rolled.
                    monster.MaxHitPoints = adventure.UseAvgHpForMonsters
                        ? Dice.GetAverageHp(monster.MonsterHitDie).Roll
                        : Dice.RollDiceExpression(monster.MonsterHitDie).Total;
                    // A hit-die expression that gives 0 would leave a monster with no hit points,
                    // so 1 is the floor.
                    if (monster.MaxHitPoints == 0)
                        monster.MaxHitPoints = 1;
                    monster.CurrentHp = monster.MaxHitPoints;
                    // With one initiative per group, a monster whose group is in the battle takes its roll.
                    var group = adventure.RollSingleInitForMonster ? battle.Combatants.FirstOrDefault(x => x.Type == CombatantType.Monster && x.Name == monster.Name) : null;
                    // Without a group roll this falls back to d20 plus the Dexterity bonus.
                    monster.Initiative = group?.Initiative ?? Dice.Roll(20, 1).Roll + AbilityScore.GetBonusForScore(monster.Dexterity);

                    // The label counts the monsters already in the battle; with two monsters there
                    // the new one gets 3, which is "C" under LabelAZ.
                    var label = battle.Combatants.Count(x => x.Type == CombatantType.Monster) + 1;
                    if (adventure.LabelAZ)
                        monster.CombatLabel = GetAZ(label);
                    // LabelN is checked after LabelAZ, so with both on the number wins; GroupN
                    // counts only combatants of the same name, so a third Goblin gets "3" however
                    // many other monsters there are.
                    if (adventure.LabelN)
                        monster.CombatLabel = adventure.GroupN
                            ? (battle.Combatants.Count(x => x.Name == monster.Name) + 1).ToString()
                            : label.ToString();
                    // Taken from the battle controller's setting, replacing the true that
                    // CloneMonster's constructor set.
                    monster.SendToProjector = BattleController.GetInstance().SendNewMonsterToProjector;

                    // Appended last, so it joins after the combatants already in the battle.
                    battle.Combatants.Add(monster);
                    battle.LogMessage($"{monster.NameWithCombatLabel} joins the battle.");
                    AlertService.ShowToast($"{monster.NameWithCombatLabel} added to the battle!");
                });
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The free edition's limit: monsters above challenge 3 are not added.
        /// </summary>
        private bool isAboveFreeLevel()
        {
            int level;
            // Level must parse as a whole number: "5" gives true, while "1/4" fails to parse and
            // gives false, so fractional challenges are always allowed.
            return Type == CombatantType.Monster && int.TryParse(Level, out level) && level > 3;
        }

        private int getScore(string name)
        {
            // A missing score reads as 0 rather than throwing.
            var score = Scores.FirstOrDefault(x => x.Name == name);
            return score?.Value ?? 0;
        }

        private void setScore(string name, int value)
        {
            var score = Scores.FirstOrDefault(x => x.Name == name);
            // A missing score is added first, so the value and bonus below always land in the
            // list.
            if (score == null)
                Scores.Add(score = new AbilityScore(name, value, 0));
            score.Value = value;
            // The bonus is rebuilt from the value on every set, so the two never disagree.
            score.Bonus = AbilityScore.GetBonusForScore(value);
        }

        /// <summary>
        /// The modifier of an ability given by name ("Dexterity", "DEX"); 0 for "None" or no
        /// ability.
        /// </summary>
        public int GetBonusForAttribute(string attribute)
        {
            // Fewer than three letters cannot be matched, so they give 0 as an empty name does.
            if (string.IsNullOrEmpty(attribute) || attribute.Length < 3)
                return 0;
            // The first three letters of the argument are compared with the start of each score's
            // Name, ignoring case; the first match wins.
            var score = Scores.FirstOrDefault(x => x.Name.StartsWith(attribute.Substring(0, 3), StringComparison.OrdinalIgnoreCase));
            return score == null ? 0 : AbilityScore.GetBonusForScore(score.Value);
        }

        public string GetStringArrayAsString(List<string> values)
        {
            // Joined with a bare comma and no spaces.
            return values == null ? string.Empty : string.Join(",", values);
        }

        /// <summary>
        /// The names are joined the same way SetDamageResistancesFromStrings splits them, so a list
        /// survives the round trip.
        /// </summary>
        public string GetDamageResistancesAsString => string.Join(",", DamageResistances.Select(x => x.Name));

        public void SetDamageResistancesFromStrings(string resistances)
        {
            // Entries are split on commas without trimming, so " cold" keeps its space; an empty
            // or null string gives an empty list.
            DamageResistances = string.IsNullOrEmpty(resistances)
                ? new List<DamageResistanceBonus>()
                : resistances.Split(',').Select(x => new DamageResistanceBonus(x, false)).ToList();
        }

        /// <summary>
        /// 1 is "A", 26 is "Z", 27 is "AA".
        /// </summary>
        public static string GetAZ(int number)
        {
            var label = string.Empty;
            // Each letter is a digit base 26 taken after subtracting one; for 28, 27 % 26 gives
            // "B" and 27 / 26 leaves 1, which gives "A", so the result is "AB".
            while (number > 0)
            {
                number--;
                label = (char)('A' + number % 26) + label;
                number /= 26;
            }
            return label;
        }

        public bool HasCondition(string name)
        {
            // Names are compared ignoring case, so "prone" and "Prone" are the same condition.
            return Conditions.Any(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Adds the condition unless the combatant has it already or is immune to it.
        /// </summary>
        public void AddCondition(Condition condition)
        {
            // Immunity names are trimmed before comparing, so an entry saved as " Poisoned" still
            // blocks "poisoned".
            if (HasCondition(condition.Name)
                || ConditionImmunities.Any(x => string.Equals(x.Trim(), condition.Name, StringComparison.OrdinalIgnoreCase)))
                return;
            Conditions.Add(condition);
        }

        /// <summary>
        /// Removes every condition of that name; announce writes it to the running battle's log.
        /// </summary>
        public void RemoveCondition(string name, bool announce)
        {
            // The matches are copied to a list first, because removing from the collection while
            // it is being enumerated would throw.
            foreach (var condition in Conditions.Where(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                Conditions.Remove(condition);
                // The log line is written only while a battle is running, so removing a condition
                // outside combat never reaches a battle.
                var adventure = AdventureController.GetInstance().CurrentAdventure;
                if (announce && adventure != null && adventure.BattleRunning)
                    adventure.ActiveBattle.LogMessage($"{NameWithCombatLabel} no longer has the {condition.Name} condition.");
            }
        }

        /// <summary>
        /// Reads "condition:Prone" parts (comma separated) and adds a copy of each named condition
        /// from the database, or a plain one the database lacks. Returns the last condition the
        /// combatant now has, or null when the script names none.
        /// </summary>
        public Condition AddConditionsFromScript(string script)
        {
            if (string.IsNullOrEmpty(script))
                return null;

            Condition added = null;
            // The condition list is read from the data service once per call, not once for each
            // part.
            var known = Mvx.Resolve<IDataService>().GetConditions();
            foreach (var part in script.Split(','))
            {
                var pieces = part.Split(':');
                // Parts without a colon or with another key are skipped; the key is trimmed and
                // lower-cased, so " Condition : Prone" still counts.
                if (pieces.Length < 2 || pieces[0].Trim().ToLowerInvariant() != "condition")
                    continue;
                var name = pieces[1].Trim();
                var source = known.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                // A name the database lacks becomes a condition with an empty description; a known
                // one is added through the Copy call on the database entry.
                var condition = source == null
                    ? new Condition(name, string.Empty)
                    : source.Copy();
                // AddCondition may refuse the condition for a duplicate or an immunity.
                AddCondition(condition);
                // Checked after the add, so a condition the combatant is immune to is never
                // returned: "condition:Prone,condition:Poisoned" with a poison immunity returns
                // the Prone condition.
                if (HasCondition(name))
                    added = condition;
            }
            return added;
        }

        /// <summary>
        /// An action for the spell, carrying the spell's action data; a spell attack hits with the
        /// proficiency and spell ability bonus, and a save uses the spell save DC.
        /// </summary>
        public Action BuildActionForSpell(Spell spell, SpellAction spellAction)
        {
            // The spell ability's modifier, 0 when SpellAttribute is empty or matches no score.
            var bonus = GetBonusForAttribute(SpellAttribute);
            var action = new Action(Id)
            {
                Title = spell.Name,
                FullDescription = spell.Description,
                Range = spell.Range,
                Charged = true,
                IsSpell = true,
                IsMagic = true
            };
            if (spellAction == null)
                return action;

            action.SubTitle = spellAction.SubTitle;
            // The action's own range wins; the spell's range is used when the action has none.
            action.Range = spellAction.Range ?? spell.Range;
            action.Target = spellAction.Target;
            action.Damage = spellAction.Damage;
            action.DamageType = spellAction.DamageType;
            action.SaveAttribute = spellAction.SaveAttribute;
            action.SaveSuccess = spellAction.SaveSuccess;
            action.SaveFail = spellAction.SaveFail;
            action.HitType = spellAction.HitType;
            action.IsHealing = spellAction.IsHealing;
            action.Script = spellAction.Script;
            // For example proficiency 3 and a spell ability bonus of 4 give +7 to hit.
            if (spellAction.HitType == "attack")
                action.ToHit = ProficiencyBonus + bonus;
            if (!string.IsNullOrEmpty(spellAction.SaveAttribute) && spellAction.SaveAttribute != "None")
                action.SaveDc = SpellDc > 0 ? SpellDc : 8 + ProficiencyBonus + bonus;
            return action;
        }

        /// <summary>
        /// A copy with its own Id, actions (pointing at the copy), traits, trackers and lists, no
        /// battle label and no initiative; conditions come along only when asked for.
        /// </summary>
        public Combatant CloneMonster(bool copyConditions)
        {
            // The constructor picks the view model and Type from this combatant and gives the copy
            // a new Id, an empty label, initiative 0, and inclusion in battle and projection.
            var clone = Type == CombatantType.Monster ? new Combatant(_monstersViewModel) : new Combatant(_playersViewModel);
            clone.MonsterId = MonsterId;
            clone.Name = Name;
            clone.PlayerName = PlayerName;
            clone.Level = Level;
            clone.Alignment = Alignment;
            clone.Race = Race;
            clone.Subrace = Subrace;
            // A new list, but the Class entries in it are the same objects, as are Race and
            // Subrace.
            clone.Classes = Classes.ToList();
            clone.ProficiencyBonus = ProficiencyBonus;
            clone.InitiativeBonus = InitiativeBonus;
            clone.PassivePerception = PassivePerception;
            clone.SpellAttribute = SpellAttribute;
            clone.SpellDc = SpellDc;
            clone.Speed = Speed;
            clone.Senses = Senses;
            clone.ImageUrl = ImageUrl;
            clone.Xp = Xp;
            clone.Qty = Qty;
            clone.MonsterClass = MonsterClass;
            clone.MonsterSize = MonsterSize;
            clone.MonsterHitDie = MonsterHitDie;
            clone.MonsterSkills = MonsterSkills;
            clone.CriticalDice = CriticalDice;
            clone.ArmorClass = ArmorClass;
            clone.ArmorClassOverride = ArmorClassOverride;
            // Hit points come across as they stand; Order, HitPointDamage, IsStabilized and
            // LastSaveRoll do not and start at their defaults.
            clone.MaxHitPoints = MaxHitPoints;
            clone.CurrentHp = CurrentHp;
            clone.CurrentTempHp = CurrentTempHp;
            // New score objects with the bonus and proficiency kept, so changing an ability on the
            // copy leaves this combatant alone.
            clone.Scores = Scores.Select(x => new AbilityScore(x.Name, x.Value, x.Bonus, x.Proficient)).ToList();
            // clone.Id is read here, after the constructor set it, so every copied action points
            // at the copy and not at this combatant.
            clone.Actions = new ObservableCollection<Action>(Actions.Select(x => copyAction(x, clone.Id)));
            clone.Traits = new ObservableCollection<BasicInformation>(Traits.Select(copyInformation));
            clone.Trackers = new ObservableCollection<BasicInformation>(Trackers.Select(copyInformation));
            clone.DamageResistances = DamageResistances.Select(x => new DamageResistanceBonus(x.Name, x.Removeable)).ToList();
            clone.DamageImmunities = DamageImmunities.ToList();
            clone.ConditionImmunities = ConditionImmunities.ToList();
            clone.DamageVulnerabilities = DamageVulnerabilities.ToList();
            clone.Languages = Languages.ToList();
            // Without copyConditions the copy keeps the empty list its constructor made.
            if (copyConditions)
                clone.Conditions = new ObservableCollection<Condition>(Conditions.Select(x => x.Copy()));
            return clone;
        }

        /// <summary>
        /// Keeps the action's own Id and only changes the combatant it belongs to.
        /// </summary>
        private static Action copyAction(Action source, Guid combatantId)
        {
            return new Action(combatantId)
            {
                Id = source.Id,
                Title = source.Title,
                SubTitle = source.SubTitle,
                Recharge = source.Recharge,
                Charged = source.Charged,
                ToHit = source.ToHit,
                Range = source.Range,
                Target = source.Target,
                Damage = source.Damage,
                DamageType = source.DamageType,
                FullDescription = source.FullDescription,
                SaveDc = source.SaveDc,
                SaveAttribute = source.SaveAttribute,
                SaveSuccess = source.SaveSuccess,
                SaveFail = source.SaveFail,
                Script = source.Script,
                IsHealing = source.IsHealing,
                IsSpell = source.IsSpell,
                HitType = source.HitType,
                IsMagic = source.IsMagic
            };
        }

        /// <summary>
        /// Keeps the Id and every field shown, so traits and trackers in the copy can be edited
        /// without touching the source.
        /// </summary>
        private static BasicInformation copyInformation(BasicInformation source)
        {
            return new BasicInformation
            {
                Id = source.Id,
                Name = source.Name,
                Description = source.Description,
                SpecialValue = source.SpecialValue,
                Value = source.Value,
                IsTracker = source.IsTracker
            };
        }

        #endregion
    }
}
