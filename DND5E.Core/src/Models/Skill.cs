/*
 * Defines a skill as a name, its governing ability and per-character flags, with name constants
 * for 18 skills. Two builders produce the same 18 skills in the same order. CreateNewSkillList
 * makes fresh instances on each call. The static constructor fills SkillList once, so its entries
 * and their flags are shared by every reader. The two lists are written out separately, so an edit
 * to one must be repeated in the other to keep them alike.
 */
using System.Collections.Generic;

namespace DND5E.Core.Models
{
    public class Skill
    {
        /// <summary>
        /// const values are copied into calling code in other assemblies when that code is
        /// compiled, so changing one needs those callers rebuilt.
        /// </summary>
        public const string ATHLETICS = "Athletics";
        public const string ACROBATICS = "Acrobatics";
        public const string SLEIGHTOFHAND = "Sleight of Hand";
        public const string STEALTH = "Stealth";
        public const string ARCANA = "Arcana";
        public const string HISTORY = "History";
        public const string NATURE = "Nature";
        public const string RELIGION = "Religion";
        public const string ANIMALHANDLING = "Animal Handling";
        public const string INVESTIGATION = "Investigation";
        public const string INSIGHT = "Insight";
        public const string MEDICINE = "Medicine";
        public const string PERCEPTION = "Perception";
        public const string SURVIVAL = "Survival";
        public const string DECEPTION = "Deception";
        /// <summary>
        /// The constant is named INTIMIDATION but holds "Intimidate"; comparisons must use that
        /// value.
        /// </summary>
        public const string INTIMIDATION = "Intimidate";
        public const string PERFORMANCE = "Performance";
        public const string PERSUASION = "Persuasion";
        public string Name;
        /// <summary>
        /// Holds one of the AbilityScore constants, which both builders pair with each skill.
        /// </summary>
        public string Ability;
        /// <summary>
        /// All three flags start false in both builders; only IsProficient is passed through the
        /// constructor.
        /// </summary>
        public bool IsProficient;
        public bool IsSelected;
        public bool DoubleBonus;
        public static List<Skill> SkillList;

        public Skill(string name, string ability, bool proficient)
        {
            Name = name;
            Ability = ability;
            IsProficient = proficient;
        }

        /// <summary>
        /// Use this for per-character state: each call returns 18 new Skill objects, so flags set
        /// on one list never touch another list or SkillList.
        /// </summary>
        public static List<Skill> CreateNewSkillList()
        {
            return new List<Skill>()
            {
                new Skill(Skill.ATHLETICS, AbilityScore.STR, false),
                new Skill(Skill.ACROBATICS, AbilityScore.DEX, false),
                new Skill(Skill.SLEIGHTOFHAND, AbilityScore.DEX, false),
                new Skill(Skill.STEALTH, AbilityScore.DEX, false),
                new Skill(Skill.ARCANA, AbilityScore.INT, false),
                new Skill(Skill.HISTORY, AbilityScore.INT, false),
                new Skill(Skill.INVESTIGATION, AbilityScore.INT, false),
                new Skill(Skill.NATURE, AbilityScore.INT, false),
                new Skill(Skill.RELIGION, AbilityScore.INT, false),
                new Skill(Skill.ANIMALHANDLING, AbilityScore.WIS, false),
                new Skill(Skill.INSIGHT, AbilityScore.WIS, false),
                new Skill(Skill.MEDICINE, AbilityScore.WIS, false),
                new Skill(Skill.PERCEPTION, AbilityScore.WIS, false),
                new Skill(Skill.SURVIVAL, AbilityScore.WIS, false),
                new Skill(Skill.DECEPTION, AbilityScore.CHA, false),
                new Skill(Skill.INTIMIDATION, AbilityScore.CHA, false),
                new Skill(Skill.PERFORMANCE, AbilityScore.CHA, false),
                new Skill(Skill.PERSUASION, AbilityScore.CHA, false),
            };
        }

        /// <summary>
        /// Runs once before the first use of Skill. The list order differs from the constant
        /// declarations, with Investigation before Nature, and matches CreateNewSkillList.
        /// </summary>
        static Skill()
        {
            SkillList = new List<Skill>()
            {
                new Skill(Skill.ATHLETICS, AbilityScore.STR, false),
                new Skill(Skill.ACROBATICS, AbilityScore.DEX, false),
                new Skill(Skill.SLEIGHTOFHAND, AbilityScore.DEX, false),
                new Skill(Skill.STEALTH, AbilityScore.DEX, false),
                new Skill(Skill.ARCANA, AbilityScore.INT, false),
                new Skill(Skill.HISTORY, AbilityScore.INT, false),
                new Skill(Skill.INVESTIGATION, AbilityScore.INT, false),
                new Skill(Skill.NATURE, AbilityScore.INT, false),
                new Skill(Skill.RELIGION, AbilityScore.INT, false),
                new Skill(Skill.ANIMALHANDLING, AbilityScore.WIS, false),
                new Skill(Skill.INSIGHT, AbilityScore.WIS, false),
                new Skill(Skill.MEDICINE, AbilityScore.WIS, false),
                new Skill(Skill.PERCEPTION, AbilityScore.WIS, false),
                new Skill(Skill.SURVIVAL, AbilityScore.WIS, false),
                new Skill(Skill.DECEPTION, AbilityScore.CHA, false),
                new Skill(Skill.INTIMIDATION, AbilityScore.CHA, false),
                new Skill(Skill.PERFORMANCE, AbilityScore.CHA, false),
                new Skill(Skill.PERSUASION, AbilityScore.CHA, false)
            };
        }
    }
}
