/*
 * Describes a piece of equipment, marked up for SQLite with an auto-incremented key, and turns
 * weapons into attack Actions for a Combatant. BuildActions calls buildAttackFromItem once per
 * attack type and once per versatile property, and each call works out to-hit and damage from the
 * combatant's Strength or Dexterity, its proficiency bonus, and the item's Properties, AttackBonus
 * and Damage. AddActionCommand adds a single such action to the current player, or to the current
 * monster when there is no player. Clone gives a one-unit unequipped copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DND5E.Core.Controllers;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Combat;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using SQLite;

namespace DND5E.Core.Models
{
    public class Item
    {
        [AutoIncrement, PrimaryKey]
        public int Id { get; set; }
        public static readonly string COIN = "Coin";
        public static readonly string ARMOR = "Armor";
        public static readonly string SHIELD = "Shield";
        public static readonly string WEAPON = "Weapon";
        public static readonly string GEAR = "Gear";

        public string Name { get; set; }
        public string Type { get; set; }
        public string AttackType { get; set; }
        public string AttackBonus { get; set; }
        public string Cost { get; set; }
        public string Damage { get; set; }
        public string DamageType { get; set; }
        public string Properties { get; set; }
        public string Weight { get; set; }
        public string Proficiencies { get; set; }
        public int Quantity { get; set; }
        public int ArmorClass { get; set; }
        public int BonusArmorClass { get; set; }
        public int MaxDex { get; set; }
        public bool Equiped { get; set; }
        public string Range { get; set; }
        private IMvxCommand _addActionCommand;
        public bool IsMagic;
        public IMvxCommand AddActionCommand => _addActionCommand ?? (_addActionCommand = new MvxCommand(addActionCommand));

        private void addActionCommand()
        {
            // The current player wins over the current monster; with neither there is nothing to
            // add to. The item's AttackType is used as is, so "Melee,Ranged" is not split here as
            // BuildActions does.
            var combatant = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;
            if (combatant == null)
            {
                return;
            }

            combatant.Actions.Add(buildAttackFromItem(combatant));
            var alertService = Mvx.Resolve<IAlertService>();
            alertService.ShowToast($"Action {Name} added to {combatant.Name}!");
        }

        /// <summary>
        /// Properties starts empty, so BuildActions stops after the attack actions; AttackBonus "0"
        /// keeps the later int.Parse working.
        /// </summary>
        public Item(string name, string type, int qty)
        {
            Name = name;
            Type = type;
            Quantity = qty;
            Properties = "";
            AttackBonus = "0";
            Range = "0";
        }

        /// <summary>
        /// Properties stays null here; both BuildActions and buildAttackFromItem treat null like
        /// empty.
        /// </summary>
        public Item()
        {
            AttackBonus = "0";
            Range = "0";
        }

        /// <summary>
        /// Copies the item as one unequipped unit.
        /// </summary>
        public Item Clone()
        {
            // Id is copied as well, so the copy carries the original's key.
            return new Item(this.Name, this.Type, 1)
            {
                Id = this.Id,
                Name = this.Name,
                Type = this.Type,
                AttackType = this.AttackType,
                Cost = this.Cost,
                Damage = this.Damage,
                DamageType = this.DamageType,
                Properties = this.Properties,
                Weight = this.Weight,
                Proficiencies = this.Proficiencies,
                Quantity = 1,
                ArmorClass = this.ArmorClass,
                BonusArmorClass = this.BonusArmorClass,
                MaxDex = this.MaxDex,
                Equiped = false,
                AttackBonus = this.AttackBonus,
                Range = this.Range,
                IsMagic = this.IsMagic
            };
        }

        /// <summary>
        /// Makes one action per attack type, plus a two-handed action for each
        /// "Versatile|<dice>" property. Only the exact string "Melee,Ranged" is split.
        /// </summary>
        public List<Action> BuildActions(Combatant c)
        {
            var actions = new List<Action>();
            if (AttackType == "Melee,Ranged")
            {
                // AttackType is set to each part in turn because buildAttackFromItem reads the
                // property, then it is restored.
                string[] attackTypes = AttackType.Split(',');
                string origAttackType = AttackType;
                foreach (var att in attackTypes)
                {
                    AttackType = att;
                    actions.Add(buildAttackFromItem(c));
                }
                AttackType = origAttackType;
            } else 
            {
                actions.Add(buildAttackFromItem(c));
            }

            if (string.IsNullOrEmpty(Properties))
            {
                return actions;
            }

            // Two-handed actions are built after AttackType is restored, so a "Melee,Ranged"
            // weapon takes the melee branch for them.
            var properties = Properties.Split(',');
            // A "Versatile|1d10" property gives the two-handed damage after the '|'; a plain
            // "Versatile" names none, so it builds no two-handed action.
            actions.AddRange(from prop in properties
                             where prop.StartsWith("Versatile|")
                             select buildAttackFromItem(c, true));
            return actions;
        }

        /// <summary>
        /// Builds an attack whose to-hit is the larger of the two bonuses plus AttackBonus. Damage
        /// adds the modifier of the ability that won: Dexterity for finesse and ranged weapons.
        /// </summary>
        private Action buildAttackFromItem(Combatant c, bool isVersatile = false)
        {
            var action = new Action(c.Id)
            {
                Title = Name,
                Charged = true,
                DamageType = DamageType,
                Target = "one target",
                SubTitle = AttackType,
                Range = "5",
                IsMagic = this.IsMagic
            };

            var props = string.IsNullOrEmpty(Properties) ? new string[0] : Properties.Split(',');


            // MinValue marks an ability that does not apply, so the other one always wins the
            // comparison below.
            var dexAttackBonus = int.MinValue;
            var strAttackBonus = int.MinValue;
            var modifier = 0;

            // Ranged weapons use Dexterity and their own Range; a "thrown" property also allows
            // Strength.
            if (AttackType == "Ranged")
            {
                action.Range = Range;
                dexAttackBonus = AbilityScore.GetBonusForScore(c.Dexterity) + c.ProficiencyBonus;
                modifier = AbilityScore.GetBonusForScore(c.Dexterity);
                foreach (string prop in props)
                {
                    if (prop.ToLower() == "thrown")
                    {
                        strAttackBonus = AbilityScore.GetBonusForScore(c.Strength) + c.ProficiencyBonus;
                    }
                }
            }
            else
            {
                // On melee weapons, finesse allows Dexterity and any other property sets Strength,
                // so a finesse weapon with a second property compares both.
                foreach (string prop in props)
                {
                    if (prop.ToLower() == "finesse")
                    {
                        dexAttackBonus = AbilityScore.GetBonusForScore(c.Dexterity) + c.ProficiencyBonus;
                    }
                    else
                    {
                        strAttackBonus = AbilityScore.GetBonusForScore(c.Strength) + c.ProficiencyBonus;
                    }
                }

                // With no properties the melee attack uses Strength only.
                if (props.Length == 0)
                {
                    strAttackBonus = AbilityScore.GetBonusForScore(c.Strength) + c.ProficiencyBonus;
                    modifier = AbilityScore.GetBonusForScore(c.Strength);
                }
            }

            // Ties go to Strength. Example: with a Dexterity bonus of +3, Strength +0 and
            // proficiency 2, a "Finesse,Light" weapon of Damage "1d4" compares 5 with 2, so ToHit
            // is 5 before AttackBonus and damage is "1d4+3".
            if (dexAttackBonus > strAttackBonus)
            {
                action.ToHit = dexAttackBonus;
                modifier = AbilityScore.GetBonusForScore(c.Dexterity);
            }
            else
            {
                action.ToHit = strAttackBonus;
                modifier = AbilityScore.GetBonusForScore(c.Strength);
            }

            if (isVersatile)
            {
                // The last "Versatile|" property wins; its text after '|' becomes the damage dice,
                // e.g. "Versatile|1d10" with +3 gives "1d10+3".
                string versatile = "";
                foreach (string prop in props)
                {
                    if (prop.StartsWith("Versatile|"))
                    {
                        versatile = prop;

                    }
                }
                action.SubTitle += ", Two Handed";
                action.Damage = $"{versatile.Split('|')[1]}{modifier:+0;-0}";
            }
            else
            {
                // The format writes the sign in every case: 3 gives "+3", -1 gives "-1" and 0
                // gives "+0".
                action.Damage = $"{Damage}{modifier:+0;-0}";
            }

            // A Fist used by a monk takes its die from the monk level (1-4 d4, 5-10 d6, 11-16 d8,
            // 17-20 d10). The die is written to this item's own Damage, so it stays after the
            // call.
            if (action.Title == "Fist")
            {
                foreach (var characterClass in c.Classes)
                {
                    if (characterClass.Name == Class.MONK)
                    {
                        if (characterClass.Level <= 4)
                        {
                            Damage = "1d4";
                        }
                        if (characterClass.Level >= 5 && characterClass.Level <= 10)
                        {
                            Damage = "1d6";
                        }
                        if (characterClass.Level >= 11 && characterClass.Level <= 16)
                        {
                            Damage = "1d8";
                        }
                        if (characterClass.Level >= 17 && characterClass.Level <= 20)
                        {
                            Damage = "1d10";
                        }
                    }
                }
                action.Damage = $"{Damage}{modifier:+0;-0}";
            }
            // A null AttackBonus is set to "0" on the item itself; non-numeric text makes
            // int.Parse throw.
            AttackBonus = AttackBonus ?? "0";
            action.ToHit += int.Parse(AttackBonus);
            // Range here is the item's Range for ranged attacks and "5" otherwise.
            action.FullDescription = $"+{action.ToHit},range {action.Range} ft., {action.Target}. Hit: {action.Damage} {action.DamageType} damage.";
            return action;
        }
    }
}
