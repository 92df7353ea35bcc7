using DND5E.Core.Data;
using DND5E.Core.Models;
using System.Collections.Generic;

namespace DND5E.Core.Services
{
    public interface IDataService
    {
        /// <summary>
        /// Must be called with the database path before any of the getters below are used.
        /// </summary>
        void Connect(string path);
        List<Class> GetClasses();

        /// <summary>
        /// Gets all the spells
        /// </summary>
        /// <returns>all spells in the database</returns>
        List<Spell> GetSpells();

        /// <summary>
        /// Gets the action associated with a spell
        /// </summary>
        /// <param name="spellId"></param>
        /// <returns>the action associated with the spell</returns>
        SpellAction GetActionForSpell(int spellId);
        List<Monster> GetMonsters();
        Monster GetMonster(int monsterId);
        /// <summary>
        /// Monster actions and traits are fetched separately by monster id.
        /// </summary>
        List<Action> GetActionsForMonster(int monsterId);
        /// <summary>
        /// Gets the traits for a monster by its id
        /// </summary>
        /// <param name="monsterId">the id of the monster</param>
        /// <returns>the traits on the monster</returns>
        List<BasicInformation> GetTraitsForMonster(int monsterId);

        List<Race> GetRaces();
        Race GetRace(int id);
        List<string> GetSubracesForRace(string raceName);
        /// <summary>
        /// Looked up by race name rather than id, unlike GetRace.
        /// </summary>
        Subrace GetSubrace(string raceName);

        List<string> GetMonsterTypes();

        List<Item> GetWeapons();

        /// <summary>
        /// Takes both a numeric challenge level and a challenge rating string.
        /// </summary>
        TreasureSingle GetSingleTreasure(int challengeLevel, string cr);
        TreasureHoard GetTreasureHoard(int challengeLevel, string cr);
        List<Condition> GetConditions();

        void AddRace();
    }
}
