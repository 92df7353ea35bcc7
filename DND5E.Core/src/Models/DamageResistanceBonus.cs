namespace DND5E.Core.Models
{
    /// <summary>
    /// A damage type the combatant resists; Removeable marks one that was added for a while and can
    /// be taken off again.
    /// </summary>
    public class DamageResistanceBonus
    {
        public DamageResistanceBonus(string name, bool removeable)
        {
            Name = name;
            Removeable = removeable;
        }

        public string Name { get; set; }

        public bool Removeable { get; set; }
    }
}
