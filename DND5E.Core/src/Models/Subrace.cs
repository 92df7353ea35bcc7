/*
 * Describes one subrace as a SQLite row and also lists the nine subrace names the code knows. Id
 * is assigned by the database, and RaceId links the row to its race. The integer bonuses hold the
 * changes the subrace makes to each ability score, to hit points and to speed. The static name
 * constants feed Subraces, which returns them sorted.
 */
using SQLite;
using DND5E.Core.ViewModels;
using System.Collections.Generic;
using System.Linq;
using DND5E.Core.Controllers;

namespace DND5E.Core.Models
{
	public class Subrace
	{
		/// <summary>
		/// Left at zero on a new object; SQLite fills it in when the row is inserted.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		public int RaceId { get; set; }

		public string Name { get; set; }

		public int StrengthBonus { get; set; }

		public int DexterityBonus { get; set; }

		public int ConstitutionBonus { get; set; }

		public int IntelligenceBonus { get; set; }

		public int WisdomBonus { get; set; }

		public int CharismaBonus { get; set; }

		public int HitPointBonus { get; set; }

		public int SpeedBonus;

		public string BonusLanugages { get; set; }

		public string Description { get; set; }

		public bool IsSelected;

		public string GetDesc
		{
			get => "Bonuses: " + buildAbilityBonuses();
		}

		private string buildAbilityBonuses()
		{
			return "";
		}

		public static readonly string HILL_DWARF = "Hill Dwarf";

		public static readonly string MOUNTAIN_DWARF = "Mountain Dwarf";

		public static readonly string DROW = "Drow";

		public static readonly string HIGH_ELF = "High Elf";

		public static readonly string WOOD_ELF = "Wood Elf";

		public static readonly string FOREST_GNOME = "Forest Gnome";

		public static readonly string ROCK_GNOME = "Rock Gnome";

		public static readonly string LIGHTFOOT_HALFLING = "Lightfoot Halfling";

		public static readonly string STOUT_HALFLING = "Stout Halfling";

		public static List<string> Subraces
		{
			get
			{
				List<string> subraces = new List<string>
				{
					HILL_DWARF,
					MOUNTAIN_DWARF,
					DROW,
					HIGH_ELF,
					WOOD_ELF,
					FOREST_GNOME,
					ROCK_GNOME,
					LIGHTFOOT_HALFLING,
					STOUT_HALFLING
				};

				// Builds a fresh sorted list on each read, so a caller can change its copy without
				// affecting others; for example "Drow" comes first and "Wood Elf" last.
				return subraces.OrderBy(x => x).ToList();
			}
		}
	}
}
