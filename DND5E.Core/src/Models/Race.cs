/*
 * Describes a race. SQLite-mapped properties carry the stored columns, including one integer bonus
 * per ability. Public fields hold in-memory lists of subraces, bonuses, languages and features
 * filled by other code. The two helpers read only the AbilityBonus list, not the AnyBonus column,
 * so that list must be filled before their answers mean anything.
 */
using System;
using static System.String;
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace DND5E.Core.Models
{
    public class Race
    {
        /// <summary>
        /// Public fields are not mapped by SQLite; a Race read from the database starts with these
        /// at their initial values.
        /// </summary>
        public bool IsVariant;
        public List<Subrace> Subraces = new List<Subrace>();
        public List<AbilityScore> AbilityBonus = new List<AbilityScore>();
        public List<string> Languages = new List<string>();
        public List<Feature> Features = new List<Feature>();
        public List<Feature> PickedFeatures = new List<Feature>();
        /// <summary>
        /// Profs and Movement start null, unlike the list fields above, which start empty.
        /// </summary>
        public List<Proficency> Profs;
        public Speed Movement;
        public bool IsSelected;

        public static readonly string HUMAN = "Human";
        public static readonly string HALFELF = "Half-Elf";
        public static readonly string ELF = "Elf";
        public static readonly string DWARF = "Dwarf";
        public static readonly string HALFORC = "Half-Orc";
        public static readonly string HALFLING = "Halfing";
        public static readonly string DRAGONBORN = "Dragonborn";
        public static readonly string GNOME = "Gnome";
        public static readonly string KENDER = "Kender";
        public static readonly string TIEFLING = "Tiefling";
        public static readonly string WARFORGED = "Warfoged";

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Size { get; set; }
        public int Speed { get; set; }
        public int StrengthBonus { get; set; }
        public int DexterityBonus { get; set; }
        public int ConstitutionBonus { get; set; }
        public int IntelligenceBonus { get; set; }
        public int WisdomBonus { get; set; }
        public int CharismaBonus { get; set; }
        public int AnyBonus { get; set; }
        public string ImageUrl { get; set; }
        public string Description { get; set; }

        public int GetAnyBonusCount()
        {
            // Returns the Bonus of the first AbilityBonus entry named exactly "Any", or 0 when
            // there is none; e.g. an entry named "Any" with Bonus 2 gives 2.
            return this.AbilityBonus.Where(s => s.Name == "Any").Select(s => s.Bonus).FirstOrDefault();
        }
        public bool HasAnyBonus()
        {
            // True only if some "Any" entry has a positive Bonus, so an entry with Bonus 0 counts
            // as no bonus.
            return this.AbilityBonus.Where(s => s.Name == "Any").Any(s => s.Bonus > 0);
        }

        public static List<string> Races
        {
            get
            {
                var list = new List<string>()
                {
                    HUMAN,
                    HALFELF,
                    ELF,
                    DWARF,
                    HALFORC,
                    HALFLING,
                    DRAGONBORN,
                    GNOME,
                    KENDER,
                    TIEFLING,
                    WARFORGED
                };

                // Sorts a new list on each read with the default string comparer, so Dragonborn
                // comes first and callers may change the result freely.
                return list.OrderBy(x => x).ToList();

            }
        }
    }
}
