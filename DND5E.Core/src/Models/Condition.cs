using SQLite;

namespace DND5E.Core.Models
{
    /// <summary>
    /// A condition from the database or one that combat adds. DurationInRounds -1 lasts until it is
    /// removed; TriggerSave asks for a save at the end of the combatant's turn.
    /// </summary>
    public class Condition
    {
        public Condition()
        {
            CanApply = true;
            DurationInRounds = -1;
        }

        public Condition(string name, string description) : this()
        {
            Name = name;
            Description = description;
        }

        public Condition(string name, string description, int value, string special, string lastsUntil, int durationInRounds) : this(name, description)
        {
            Value = value;
            Special = special;
            LastsUntil = lastsUntil;
            DurationInRounds = durationInRounds;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Special { get; set; }

        public bool CanApply { get; set; }

        public int Value { get; set; }

        public int DurationInRounds { get; set; }

        public bool TriggerSave { get; set; }

        public string LastsUntil { get; set; }

        /// <summary>
        /// A copy of its own, so durations and saves are not shared between combatants.
        /// </summary>
        public Condition Copy()
        {
            return (Condition)MemberwiseClone();
        }
    }
}
