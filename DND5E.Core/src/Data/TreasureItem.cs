/*
 * Treasure table row that ties a MinRoll to MaxRoll range within a named Table to the Item text
 * that TreasureHoard.ToString prints.
 */
namespace DND5E.Core.Data
{
    public class TreasureItem
    {
        [SQLite.PrimaryKey]
        [SQLite.AutoIncrement]
        public int Id { get; set; }

        public string Table { get; set; }

        public int MinRoll { get; set; }

        public int MaxRoll { get; set; }

        public string Item { get; set; }
        
    }
}
