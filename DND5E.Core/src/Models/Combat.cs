/*
 * Applies the outcome of combat actions to combatants: misses, healing, temporary hit points and
 * damage. Each operation changes the target's hit points and conditions in place, and writes a
 * line to the battle log when a battle was active at construction. DealDamage runs in a fixed
 * order: it applies immunities, then resistances, then vulnerabilities, then absorbs the result
 * with temporary hit points, and then applies what remains to current hit points. After that it
 * handles death, unconsciousness, regeneration and splitting. A Split monster is replaced in the
 * battle view model's combatant list by two half-strength clones.
 */
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DND5E.Core.Models
{
    /// <summary>
    /// Carries a message string, such as a log line, for handlers of the CombatActionEventHandler
    /// delegate.
    /// </summary>
    public class CombatActionEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CombatAction
    {
        public delegate void CombatActionEventHandler(object source, CombatActionEventArgs args);
        public Battle Battle;

        /// <summary>
        /// The active battle is read once, here. A CombatAction created with no current adventure
        /// keeps a null Battle, so its methods change combatants but log nothing and never touch
        /// the battle view model.
        /// </summary>
        public CombatAction()
        {
            if (AdventureController.GetInstance().CurrentAdventure != null)
                Battle = AdventureController.GetInstance().CurrentAdventure.ActiveBattle;
        }

        public void Miss(Combatant combatant, Combatant actor, Action action)
        {
            // A missing action ends the method before the null Battle check, so a miss with no
            // action is not logged at all.
            if (action == null)
                return;

            if (this.Battle != null)
                this.Battle.LogMessage($"{actor.Name} misses {combatant.NameWithCombatLabel} with {action.Title}.");
        }

        /// <summary>
        /// A null actor falls back to the target, so the log can always name someone.
        /// </summary>
        public void HealDamage(Combatant combatant, int healValue, Combatant actor, Action action)
        {
            if (actor == null)
                actor = combatant;

            var conditionsToClear = new List<Condition>();

            // A dead or unconscious target is reset to zero before the heal is added, so healing
            // always counts from zero. For example, a target at -4 healed for 6 ends at 6, not 2.
            if (combatant.HasCondition("dead"))
            {
                combatant.CurrentHp = 0;
            }

            if (combatant.HasCondition("Unconscious"))
            {
                combatant.CurrentHp = 0;
            }

            combatant.CurrentHp += healValue;

            // The result is clamped to the maximum. At 18 of 20 hit points, a heal of 5 gives 20.
            if (combatant.CurrentHp > combatant.MaxHitPoints)
                combatant.CurrentHp = combatant.MaxHitPoints;

            // The conditions are lifted only if the heal leaves the target above zero. A heal of 0
            // on an unconscious target leaves it unconscious at 0.
            if (combatant.CurrentHp > 0)
            {
                combatant.RemoveCondition("Unconscious", false);
                combatant.RemoveCondition("dead", false);
                combatant.IsStabilized = true;
            }

            if (this.Battle != null)
                this.Battle.LogMessage(action != null ?
                    $"{combatant.NameWithCombatLabel} heals {healValue} hit points from {action.Name} ( {actor.Name} )." :
                    $"{combatant.NameWithCombatLabel} heals {healValue} hit points.");

            foreach (var condition in conditionsToClear)
                combatant.Conditions.Remove(condition);
        }

        public void AddTempHp(Combatant combatant, int value, Combatant actor, Action action)
        {
            if (actor == null)
                actor = combatant;


            // Temporary hit points do not stack. The larger pool is kept: with 8 current and 5
            // offered, it logs the 8 and returns unchanged. An equal value passes through and is
            // reassigned.
            if (combatant.CurrentTempHp > value)
            {
                if (this.Battle != null)
                    this.Battle.LogMessage($"{combatant.NameWithCombatLabel} has {combatant.CurrentTempHp} temp hit points!");
                return;
            }

            combatant.CurrentTempHp = value;

            if (this.Battle != null)
                this.Battle.LogMessage($"{combatant.NameWithCombatLabel} has {value} temp hit points!");


            if (this.Battle != null)
                this.Battle.LogMessage(action != null ?
                    $"{combatant.NameWithCombatLabel} added {value} temp hp from {action.Name} ( {actor.Name} )." :
                    $"{combatant.NameWithCombatLabel} added {value} temp hp.");
        }

        /// <summary>
        /// Passing saved only adds a "saved" tag to the log. Any reduction for a successful save
        /// must already be in value.
        /// </summary>
        public void DealDamage(Combatant combatant, int value, Combatant actor, Action action, string damageType,
            bool ignoreImmunities, bool ignoreResistances, bool saved = false)
        {
            if (actor == null)
                actor = combatant;

            var newValue = value;
            var verboseStrings = new List<string>();

            if (saved)
                verboseStrings.Add("saved");

            // Each matching immunity sets the damage to zero. Resistance and vulnerability still
            // run afterwards, but zero stays zero.
            if (!ignoreImmunities)
                foreach (var immunity in combatant.DamageImmunities) // damage immunities 'block' damage
                    if (immunity.Equals(damageType, StringComparison.OrdinalIgnoreCase))
                    {
                        newValue = 0;
                        verboseStrings.Add("immune");
                    }

            if (!ignoreResistances)
                foreach (var resistance in combatant.DamageResistances) // damage resistances half damage
                    if (resistance.Name.Equals(damageType, StringComparison.OrdinalIgnoreCase))
                    {
                        // Integer division rounds down, so 7 resisted becomes 3. Two matching
                        // resistance entries would halve twice, leaving 1.
                        newValue /= 2; // half
                        verboseStrings.Add("resisted");
                    }

            foreach (var vulnerability in combatant.DamageVulnerabilities) // damage vulnerabilities double damage
                if (vulnerability.Equals(damageType, StringComparison.OrdinalIgnoreCase))
                {
                    newValue *= 2;
                    verboseStrings.Add("vulnerable");
                }

            // Worked example: with 5 temporary and 8 incoming, temporary drops to -3, so
            // remainingDamage is 3. Temporary is then set to 0, the log reports 5 absorbed, and 3
            // reaches current hit points. With 10 temporary and 4 incoming, temporary ends at 6
            // and nothing gets through.
            if (combatant.CurrentTempHp > 0 && newValue > 0) // temp hp is applied before anything else.
            {
                combatant.CurrentTempHp -= newValue;

                // temp hp ran out, use remaining value from total damage.
                var remainingDamage = 0;
                if (combatant.CurrentTempHp <= 0)
                    remainingDamage = Math.Abs(combatant.CurrentTempHp);

                if (combatant.CurrentTempHp <= 0)
                    combatant.CurrentTempHp = 0;

                if (this.Battle != null)
                    this.Battle.LogMessage($"{combatant.NameWithCombatLabel} absorbed {newValue - remainingDamage} damage with temporary hitpoints!");

                newValue = remainingDamage;
            }

            // Fully absorbed, immune or zero damage skips the hit point change and the death
            // checks, and falls through to one of the zero-damage log lines below.
            if (newValue > 0)
            {
                combatant.CurrentHp -= newValue;

                // Generic damage is logged without the saved, immune, resisted or vulnerable tags.
                // Every other type includes them.
                switch (damageType.ToLower())
                {
                    case "generic":
                        if (this.Battle != null)
                            this.Battle.LogMessage($"{combatant.NameWithCombatLabel} takes {newValue} damage.");
                        break;
                    default:
                        if (this.Battle != null)
                            this.Battle.LogMessage(action != null ?
                                $"{combatant.NameWithCombatLabel} takes {newValue} {damageType.ToLower()} damage from {actor.Name}'s {action.Title}. {this.buildVerboseStringPart(verboseStrings)}" :
                            $"{combatant.NameWithCombatLabel} takes {newValue} {damageType.ToLower()}. {this.buildVerboseStringPart(verboseStrings)}");
                        break;
                }

                if (combatant.CurrentHp <= 0)
                {
                    // Monster and player are the only types handled here.
                    if (combatant.Type == Combatant.CombatantType.Monster) //Monsters die immediately
                    {
                        combatant.CurrentHp = 0;
                        combatant.AddCondition(new Condition("Dead", "This creature is dead.", 0, "", "", -1));
                        if (this.Battle != null)
                            this.Battle.LogMessage($"{combatant.NameWithCombatLabel} is now dead.");
                    }
                    if (combatant.Type == Combatant.CombatantType.Player)
                    {
                        // Massive damage kills a character when the overflow below zero equals or
                        // exceeds max hp. With max 20 and 5 hp, 25 damage leaves -20, and 20 >= 20
                        // means death.
                        if (Math.Abs(combatant.CurrentHp) >= combatant.MaxHitPoints)
                        {
                            combatant.CurrentHp = 0;
                            combatant.RemoveCondition("Unconscious", false);
                            combatant.AddCondition(new Condition("Dead", "This creature is dead.", 0, "", "", -1));
                            if (this.Battle != null)
                                this.Battle.LogMessage($"{combatant.NameWithCombatLabel} is now dead from massive damage.");
                        }
                        else
                        {
                            // A player below zero without massive damage is pinned at 0. The
                            // player is marked unconscious and prone only once, but is always
                            // marked not stabilized, even if already unconscious.
                            combatant.CurrentHp = 0;
                            if (!combatant.HasCondition("Unconscious"))
                            {
                                combatant.AddCondition(new Condition("Unconscious", "This player is unconscious", 0, "", "", -1));
                                combatant.AddConditionsFromScript("condition:Prone");
                                if (this.Battle != null)
                                    this.Battle.LogMessage($"{combatant.NameWithCombatLabel} falls unconscious and is prone.");
                            }
                            combatant.IsStabilized = false;
                        }
                    }
                }

                // if the combatant is regenerating and takes fire or acid, they can't regenerate that turn
                foreach (var condition in combatant.Conditions)
                {
                    // The Special text of a regeneration condition is read as a comma-separated
                    // list of damage types. Each entry is compared exactly and case-sensitively
                    // with damageType, so spaces after commas or capitals stop a match.
                    if (condition.Name.ToLower() == "regeneration")
                        foreach (var damage in condition.Special.Split(','))
                            if (damageType == damage)
                            {
                                condition.CanApply = false;
                                if (this.Battle != null)
                                    this.Battle.LogMessage($"{combatant.NameWithCombatLabel} takes {damageType} damage and is unable to regenerate this turn.");
                            }
                }
            }
            else if (action != null)
            {
                if (this.Battle != null)
                    this.Battle.LogMessage($"{combatant.NameWithCombatLabel} takes {newValue} damage from {actor.Name}'s {action.Name}. {this.buildVerboseStringPart(verboseStrings)}");
            }
            else
            {
                if (this.Battle != null)
                    this.Battle.LogMessage($"{combatant.NameWithCombatLabel} takes {newValue} damage from {actor.Name}. {this.buildVerboseStringPart(verboseStrings)}");
            }

            // if we still have enough hp and have a split action, split into two smaller copies
            foreach (var combatantAction in combatant.Actions)
            {
                // The split test uses hit points after the damage was applied. Damage that dropped
                // the combatant to 0 or below it cannot cause a split.
                if (combatant.CurrentHp >= 10 && combatantAction.Title == "Split")
                {
                    if (damageType == "lightning" || damageType == "slashing")
                    {
                        if (combatant.MonsterSize == "Large" || combatant.MonsterSize == "Medium")
                        {
                            var newCombatant = combatant.CloneMonster(false);
                            // Each clone gets half of the remaining hit points, rounded down, as
                            // both its maximum and its current value. A 25 hp original yields two
                            // 12 hp clones. Both keep the original's initiative.
                            newCombatant.MaxHitPoints = newCombatant.CurrentHp = combatant.CurrentHp/2;
                            newCombatant.Initiative = combatant.Initiative;

                            var newCombatant2 = combatant.CloneMonster(false);
                            newCombatant2.MaxHitPoints = newCombatant2.CurrentHp = combatant.CurrentHp/2;
                            newCombatant2.Initiative = combatant.Initiative;

                            // Each split drops the clones one size step, from Large to Medium or
                            // from Medium to Small. The damage type and size tests compare exact
                            // strings, so "Lightning" or "large" do not split.
                            if (combatant.MonsterSize == "Large")
                            {
                                newCombatant.MonsterSize = "Medium";
                                newCombatant2.MonsterSize = "Medium";
                            }
                            if (combatant.MonsterSize == "Medium")
                            {
                                newCombatant.MonsterSize = "Small";
                                newCombatant2.MonsterSize = "Small";
                            }

                            // swap out the monster in the needed places..
                            if (this.Battle != null)
                            {
                                var battleViewModel = BattleController.GetInstance().BattleViewModel;
                                var currentIndex = battleViewModel.Combatants.IndexOf(combatant);

                                // Both clones are inserted at the original's index, and the second
                                // insert lands ahead of the first. The original is then removed,
                                // so the pair takes its place in turn order. This list swap
                                // happens only when a Battle was captured at construction.
                                battleViewModel.Combatants.Insert(currentIndex, newCombatant);
                                battleViewModel.Combatants.Insert(currentIndex, newCombatant2);

                                battleViewModel.Combatants.Remove(combatant);
                            }

                            if (this.Battle != null)
                                this.Battle.LogMessage($"{combatant.NameWithCombatLabel} splits due to {damageType} damage.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Formats the collected tags for log lines. For example, ["saved", "resisted"] gives "(
        /// saved, resisted )", and an empty list gives an empty string, so no stray brackets
        /// appear.
        /// </summary>
        private string buildVerboseStringPart(List<string> verboseStrings)
        {
            return verboseStrings.Count == 0 ? string.Empty : $"( {string.Join(", ", verboseStrings)} )";
        }
    }
}
