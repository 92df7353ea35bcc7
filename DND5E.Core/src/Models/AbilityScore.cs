/*
 * Holds one ability score entry (name, value, bonus, proficiency) and the static ability names,
 * and maps a raw score to its bonus. Abilities gives the display list headed by a "None" entry,
 * and GetBonusForScore is a table lookup that needs no instance state.
 */
using DND5E.Core.Models;
using System.Collections.Generic;
using MvvmCross.Plugins.Sqlite;
using MvvmCross.Plugins.File;
using MvvmCross.Core.ViewModels;
using System.Xml.Serialization;
using MvvmCross.Platform;

namespace DND5E.Core.Models
{
	public class AbilityScore
	{
		/// <summary>
		/// Name is expected to be one of the ability name constants below, though the constructor
		/// does not check it.
		/// </summary>
		public string Name;
		public int Value;
		public int Bonus;
		public bool Proficient;



        public static readonly string STR = "Strength";
        public static readonly string CON = "Constitution";
        public static readonly string DEX = "Dexterity";
        public static readonly string INT = "Intelligence";
        public static readonly string WIS = "Wisdom";
        public static readonly string CHA = "Charisma";

		/// <summary>
		/// Proficient defaults to false, so callers can pass only name, value and bonus.
		/// </summary>
		public AbilityScore(string name, int value, int bonus, bool proficient = false)
		{
            Name = name;
            Value = value;
            Bonus = bonus;
            Proficient = proficient;
		}
		/// <summary>
		/// Builds a fresh list on every get, so a caller that edits the result does not change
		/// later results. "None" sits at index 0, ahead of the six names in the order Strength,
		/// Dexterity, Constitution, Intelligence, Wisdom, Charisma, which differs from the order
		/// the constants are declared in.
		/// </summary>
		public static List<string> Abilities
		{
			get
            {
                List<string> abilities = new List<string>();
                abilities.Add("None");
                abilities.Add(STR);
                abilities.Add(DEX);
                abilities.Add(CON);
                abilities.Add(INT);
                abilities.Add(WIS);
                abilities.Add(CHA);
                return abilities;
            }
		}

        /// <summary>
        /// Each pair of scores shares one bonus, from -5 at 1 up to +10 at 30; for example 14 and
        /// 15 both give 2, and 9 gives -1. Any score outside 1 to 30, such as 0 or 31, hits the
        /// default and gives 0.
        /// </summary>
        public static int GetBonusForScore(int score)
        {
            switch (score)
            {
                case 1:
                    return -5;
                case 2:
                case 3:
                    return -4;
                case 4:
                case 5:
                    return -3;
                case 6:
                case 7:
                    return -2;
                case 8:
                case 9:
                    return -1;
                case 10:
                case 11:
                    return 0;
                case 12:
                case 13:
                    return 1;
                case 14:
                case 15:
                    return 2;
                case 16:
                case 17:
                    return 3;
                case 18:
                case 19:
                    return 4;
                case 20:
                case 21:
                    return 5;
                case 22:
                case 23:
                    return 6;
                case 24:
                case 25:
                    return 7;
                case 26:
                case 27:
                    return 8;
                case 28:
                case 29:
                    return 9;
                case 30:
                    return 10;
                default:
                    return 0;
            }

        }
    }
}
