/*
 * Describes a character class in two forms: a fixed list of the twelve class names, and a class
 * record whose SQLite-mapped properties hold proficiencies as single strings while the public List
 * fields hold them item by item. The three proficiency getters read only the List fields, sort
 * each one in place and join it into one comma-separated line, so those lists must be set before
 * any getter is read or a NullReferenceException is thrown. Nothing in this class copies the
 * string properties into the lists or back.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Plugins.Sqlite;
using MvvmCross.Plugins.File;
using MvvmCross.Core.ViewModels;
using System.Linq;
using System.Xml.Serialization;

namespace DND5E.Core.Models
{
    public class Class
    {
        /// <summary>
        /// Member order matches the Classes list, so an enum value cast to int indexes the same
        /// name there; for example Cleric is 3 and Classes[3] is "Cleric".
        /// </summary>
        public enum ClassType
        {
            Fighter, Wizard, Rogue, Cleric, Bard, Paladin, Ranger, Sorcerer, Warlock, Druid, Monk, Barbarian
        }

        #region Statics

        /// <summary>
        /// These twelve names feed Classes; changing one changes the name every caller gets from
        /// the list.
        /// </summary>
        public static readonly string FIGHTER = "Fighter";
        public static readonly string WIZARD = "Wizard";
        public static readonly string ROGUE = "Rogue";
        public static readonly string CLERIC = "Cleric";
        public static readonly string BARD = "Bard";
        public static readonly string PALADIN = "Paladin";
        public static readonly string RANGER = "Ranger";
        public static readonly string SORCERER = "Sorcerer";
        public static readonly string WARLOCK = "Warlock";
        public static readonly string DRUID = "Druid";
        public static readonly string MONK = "Monk";
        public static readonly string BARBARIAN = "Barbarian";

	    public static List<string> Classes
	    {
	        get
	        {
	            var classes = new List<string>();
                classes.Add(FIGHTER);
                classes.Add(WIZARD);
                classes.Add(ROGUE);
                classes.Add(CLERIC);
                classes.Add(BARD);
                classes.Add(PALADIN);
                classes.Add(RANGER);
                classes.Add(SORCERER);
                classes.Add(WARLOCK);
                classes.Add(DRUID);
                classes.Add(MONK);
                classes.Add(BARBARIAN);

                // Returns a new copy of the twelve class names each time, in the same order as the
                // ClassType enum.
                return classes.ToList();
	        }
	    }
	    #endregion

        public int Level;
        public List<Feature> Features;
        public List<string> ArmorProfs;
        public List<string> WeaponProfs;
        public List<string> ToolProfs;
        public List<string> SavingThrows;
        public List<Skill> Skills;
        public bool IsSelected; 
        public string SpellAttribute;
        public string SneakAttackDice;

        /// <summary>
        /// Marked as an auto-increment primary key, so SQLite assigns the value when a new row is
        /// inserted.
        /// </summary>
        [SQLite.AutoIncrement, SQLite.PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string HitDie { get; set; }
        public string NumberOfSkills { get; set; }
        public string ArmorProficiencies { get; set; }
        public string WeaponProficiencies { get; set; }
        public string ToolProficiencies { get; set; }
        public string ImageUrl { get; set; }
        public string Spell_Attribute { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// For WeaponProfs of ["Simple weapons", "Martial weapons"] the result is "Martial weapons,
        /// Simple weapons"; an empty list gives "".
        /// </summary>
        public string GetWeaponProficiencies
        {
            get
            {
                var sb = "";
                // Sorts WeaponProfs in place, so reading this property reorders the underlying
                // list. The result is joined with ", ".
                WeaponProfs.Sort();
                for (int i = 0; i < WeaponProfs.Count; i++ )
                {
                    // Only the last item skips the separator, so no trailing ", " is left.
                    if (i == WeaponProfs.Count - 1)
                        sb += WeaponProfs[i];
                    else
                        sb += WeaponProfs[i] + ", ";
                }
                return sb;
            }
        }

        public string GetArmorProficiencies
        {
            get
            {
                var sb = "";
                // Sorts ArmorProfs in place before joining the items with ", ".
                ArmorProfs.Sort();
                for (int i = 0; i < ArmorProfs.Count; i++)
                {
                    if (i == ArmorProfs.Count - 1)
                        sb += ArmorProfs[i];
                    else
                        sb += ArmorProfs[i] + ", ";
                }
                return sb;
            }
        }

        public string GetToolProficiencies
        {
            get
            {
                var sb = "";
                // Sorts ToolProfs in place, like the other two getters.
                ToolProfs.Sort();
                for (int i = 0; i < ToolProfs.Count; i++)
                {
                    // The skip uses a case-sensitive match, so an item such as "Any one gaming
                    // set" is dropped but "any" in lower case is kept; with ["Thieves' tools",
                    // "Any one gaming set"] the sort puts the "Any" item first and the result is
                    // "Thieves' tools".
                    var item = ToolProfs[i];
                    // Items containing "Any" are skipped; a trailing ", " left by a skipped last
                    // item is trimmed.
                    if (item.IndexOf("Any") > -1)
                        continue;

                    if (i == ToolProfs.Count - 1)
                        sb += ToolProfs[i];
                    else
                        sb += ToolProfs[i] + ", ";
                }
                return sb.TrimEnd(',', ' ');
            }
        }
    }
}
