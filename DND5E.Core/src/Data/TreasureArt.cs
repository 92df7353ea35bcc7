/*
 * Art object row holding a Worth, a Roll number and a Description, which TreasureHoard.ToString
 * prints.
 */
namespace DND5E.Core.Data
{
    public class TreasureArt
    {
        [SQLite.PrimaryKey]
        [SQLite.AutoIncrement]
        public int Id { get; set; }

        public int Worth { get; set; }

        public int Roll { get; set; }

        public string Description { get; set; }
    }
}
