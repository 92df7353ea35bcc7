namespace DND5E.Core.Data
{
    /// <summary>
    /// Link row between a monster and a trait.
    /// </summary>
    public class MonsterTraits
    {
        /// <summary>
        /// A monster holds one row here per trait.
        /// </summary>
        public int MonsterId { get; set; }

        public int TraitId { get; set; }

    }
}
