/*
 * Describes a character background, with its skill, language and tool choices and its trait texts.
 */
using System.Collections.Generic;

namespace DND5E.Core.Models
{
    public class Background
    {
        public int Id;
        public string Name;
        public List<string> SkillChoices;
        public List<string> LanguageChoices;
        public Feature SpecialFeature;
        public List<string> ToolChoices;
        public string Personality;
        public string Ideal;
        public string Bond;
        public string Flaw;

        /// <summary>
        /// The three choice lists start empty; SpecialFeature stays null until it is set.
        /// </summary>
        public Background()
        {
            SkillChoices = new List<string>();
            LanguageChoices = new List<string>();
            ToolChoices = new List<string>();
        }
    }
}
