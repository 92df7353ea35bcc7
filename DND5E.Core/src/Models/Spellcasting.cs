/*
 * Holds a caster's ability, type, spell list and expended-spell counters, with the lists created
 * empty or zeroed.
 */
using System.Collections.Generic;

namespace DND5E.Core.Models
{
    public class Spellcasting
    {

        public static readonly string CLERIC_LIKE = "cleric";
        public string Type;
        public string Ability;
        public int NumberOfSpellsToPrepare;
        public List<Spell> Spells;
        public List<int> ExpendedSpells;

        public Spellcasting(string ability)
        {
            Ability = ability;
            Spells = new List<Spell>();
            // Nine counters, each starting at 0, so indexes 0 to 8 are valid; Type stays null
            // until set elsewhere.
            ExpendedSpells = new List<int>()
            {
                0,0,0,0,0,0,0,0,0
            };
        }
    }
}
