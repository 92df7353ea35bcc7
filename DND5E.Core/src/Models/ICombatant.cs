/*
 * Contract for types that convert to a Combatant and carry a settable combatant type.
 */
using System;

namespace DND5E.Core.Models
{
    public interface ICombatant
    {
        Combatant ToCombatant();

        Combatant.CombatantType Type { get; set; }
    }
}
