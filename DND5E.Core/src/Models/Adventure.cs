/*
 * Holds the state of one adventure: notes, players, monsters, encounters, the active battle, and
 * the settings that shape combat. The constructor creates every collection, and the Add and Remove
 * methods pass through to them. Action reads BattleRunning and ActiveBattle from here before it
 * resolves a roll.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DND5E.Core.Models
{
    public class Adventure
    {
        /// <summary>
        /// Starts true; every other bool setting here starts false.
        /// </summary>
        public bool RollSingleInitForMonster = true;
        public List<string> SessionClients = new List<string>();

        /// <summary>
        /// The collections are public fields, so code that replaces one must not leave it null,
        /// because the methods below use them without checks.
        /// </summary>
        public ObservableCollection<Note> Notes;
        public ObservableCollection<Combatant> Players;
        public ObservableCollection<Combatant> Monsters;
        public ObservableCollection<Encounter> Encounters;
        public bool BattleRunning;

        public bool LabelAZ;
        public bool LabelN; 
        public bool GroupN ;

        public string ProjectedSessionName;
        public bool ProjectorSessionIsCreated;
        public bool UseAvgHpForMonsters;
        public bool RollInitiativeEachRound;
        public bool ShowImagesOnMainCombatList;

        public string Title { get; set; }
        public Battle ActiveBattle { get; set; }
        public Encounter CurrentEncounter { get; set; }

        public Adventure()
        {
            Notes = new ObservableCollection<Note>();
            Players = new ObservableCollection<Combatant>();
            Monsters = new ObservableCollection<Combatant>();
            Encounters = new ObservableCollection<Encounter>();
        }

        public void AddNote(Note note)
        {
            Notes.Add(note);
        }

        public void RemoveNote(Note note)
        {
            Notes.Remove(note);
        }

        public void AddPlayer(Combatant player)
        {
            Players.Add(player);
        }

        /// <summary>
        /// Despite its general name, this removes only from Players, never from Monsters.
        /// </summary>
        public void Remove(Combatant player)
        {
            Players.Remove(player);
        }

        public void AddMonster(Combatant monster)
        {
            Monsters.Add(monster);
        }

        public void RemoveMonster(Combatant monster)
        {
            Monsters.Remove(monster);
        }

        public void AddEncounter(Encounter encounter)
        {
            Encounters.Add(encounter);
        }

        public void RemoveEncounter(Encounter encounter)
        {
            Encounters.Remove(encounter);
        }
    }
}
