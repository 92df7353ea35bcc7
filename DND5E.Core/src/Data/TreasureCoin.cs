/*
 * Treasure table row that gives, for a Challenge value and a MinRoll to MaxRoll range, one text
 * entry per coin type.
 */
namespace DND5E.Core.Data
{
    public class TreasureCoin
    {
        [SQLite.PrimaryKey]
        [SQLite.AutoIncrement]
        public int Id { get; set; }

        public int Challenge { get; set; }

        public int MinRoll { get; set; }

        public int MaxRoll { get; set; }

        /// <summary>
        /// Coin entries are held as text, not numbers. The rolled integer totals live in
        /// TreasureHoard and TreasureSingle.
        /// </summary>
        public string CP { get; set; }

        public string SP { get; set; }

        public string EP { get; set; }

        public string GP { get; set; }

        public string PP { get; set; }

    }
}
