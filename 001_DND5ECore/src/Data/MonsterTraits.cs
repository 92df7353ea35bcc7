namespace DND5E.Core.Data
{
    /// <summary>
    /// Link row between a monster and a trait.
    /// </summary>
    public class MonsterTraits
    {
        /// <summary>
        /// MonsterId is the auto-increment primary key, so each monster can hold only one row here.
        /// </summary>
        [SQLite.AutoIncrement]
        [SQLite.PrimaryKey]
        public int MonsterId { get; set; }

        public int TraitId { get; set; }

    }
}
