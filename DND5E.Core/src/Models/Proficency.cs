/*
 * Static catalogues of tool and weapon proficiencies plus three armor labels, each entry a name
 * with a selection flag. The lists are public static fields built once per process. Every caller
 * therefore reads and flips IsSelected on the same instances. Code that marks entries for one
 * character has to reset or copy them before another use of the list relies on the flags.
 */
using System.Collections.Generic;

namespace DND5E.Core.Models
{
    public class Proficency
    {
        /// <summary>
        /// Armor labels are plain strings, not Proficency entries; code comparing against them must
        /// use these exact values.
        /// </summary>
        public static readonly string LIGHT_ARMOR = "Light Armor";
        public static readonly string MED_ARMOR = "Medium Armor";
        public static readonly string HEAVY_ARMOR = "Heave Armor";

        /// <summary>
        /// 39 entries. Names mix straight and typographic apostrophes and vary in capitalization,
        /// so a lookup by name must use each entry's exact text.
        /// </summary>
        public static List<Proficency> Tools = new List<Proficency>()
        {
            new Proficency("Alchemist's Supplies"),
            new Proficency("Brewer's Supplies"),
            new Proficency("Calligrapher's Supplies"),
            new Proficency("Carpenter's Tools"),
            new Proficency("Cartographer's Tools"),
            new Proficency("Cobbler's Tools"),
            new Proficency("Cook's Utensils"),
            new Proficency("Glassblower's Tools"),
            new Proficency("Jeweler's Tools"),
            new Proficency("Leatherworker’s tools"),
            new Proficency("Mason’s tools"),
            new Proficency("Painter’s supplies"),
            new Proficency("Potter’s tools"),
            new Proficency("Smith’s tools"),
            new Proficency("Tinker’s tools"),
            new Proficency("Weaver’s tools"),
            new Proficency("Woodcarver’s tools"),
            new Proficency("Disguise kit"),
            new Proficency("Forgery kit"),
            new Proficency("Dice set"),
            new Proficency("Dragonchess set"),
            new Proficency("Playing card set"),
            new Proficency("Three-Dragon Ante set"),
            new Proficency("Herbalism kit"),
            new Proficency("Bagpipes"),
            new Proficency("Drum"),
            new Proficency("Dulcimer"),
            new Proficency("Flute"),
            new Proficency("Lute"),
            new Proficency("Lyre"),
            new Proficency("Horn"),
            new Proficency("Pan flute"),
            new Proficency("Shawm"),
            new Proficency("Viol"),
            new Proficency("Navigator’s tools"),
            new Proficency("Poisoner’s kit"),
            new Proficency("Thieves’ tools"),
            new Proficency("Vehicles (land)"),
            new Proficency("Vehicles (water)")
        };

        /// <summary>
        /// 35 entries in the same name-only form as Tools, also shared by every reader.
        /// </summary>
        public static List<Proficency> Weapons = new List<Proficency>()
        {
            new Proficency("Club"),
            new Proficency("Dagger"),
            new Proficency("Greatclub"),
            new Proficency("Handaxe"),
            new Proficency("Javelin"),
            new Proficency("Light hammer"),
            new Proficency("Mace"),
            new Proficency("Quarterstaff"),
            new Proficency("Sickle"),
            new Proficency("Spear"),
            new Proficency("Light Crossbow"),
            new Proficency("Dart"),
            new Proficency("Shortbow"),
            new Proficency("Sling"),
            new Proficency("Battleaxe"),
            new Proficency("Flail"),
            new Proficency("Glaive"),
            new Proficency("Greataxe"),
            new Proficency("Halberd"),
            new Proficency("Lance"),
            new Proficency("Longsword"),
            new Proficency("Maul"),
            new Proficency("Pike"),
            new Proficency("Rapier"),
            new Proficency("Scimitar"),
            new Proficency("Shortsword"),
            new Proficency("Trident"),
            new Proficency("War pick"),
            new Proficency("Warhammer"),
            new Proficency("Whip"),
            new Proficency("Blowgun"),
            new Proficency("Hand Crossbow"),
            new Proficency("Heavy Crossbow"),
            new Proficency("Longbow"),
            new Proficency("Net")
        };

        public string Name;
        /// <summary>
        /// Starts false, and nothing in this class resets it.
        /// </summary>
        public bool IsSelected;

        public Proficency(string name)
        {
            this.Name = name;
        }
    }
}
