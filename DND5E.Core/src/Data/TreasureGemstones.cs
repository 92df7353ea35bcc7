/*
 * Gemstone row with a Worth, a Roll number and a Description. TreasureHoard.ToString lists it as
 * description, then worth.
 */
namespace DND5E.Core.Data
{
    public class TreasureGemstones
    {
        [SQLite.AutoIncrement]
        [SQLite.PrimaryKey]
        public int Id { get; set; }

        public int Worth { get; set; }

        public int Roll { get; set; }

        public string Description { get; set; }

    }
}
