/*
 * Holds one monster row read through SQLite and turns it into a Combatant for the current
 * adventure. The AddMonsterFromDatabaseCommand getter hands out a command only for low challenge
 * values. Running that command loads the monster's actions and traits from IDataService into this
 * object. It then calls ToCombatant, which copies the stats across, splits the comma-separated
 * text columns into lists and hands over the same Actions and Traits collections. The order
 * matters: ToCombatant walks Actions, so the command fills them before calling it.
 */
using System.Collections.Generic;
using System.Linq;
using DND5E.Core.ViewModels.Monsters;
using DND5E.Core.Models;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using System.Windows.Input;
using System.Collections.ObjectModel;
using DND5E.Core.Controllers;
using DND5E.Core.Services;
using SQLite;

namespace DND5E.Core.Data
{
    public class Monster: ICombatant
    {

        /// <summary>
        /// Resolved once in the constructor and used only by the add command to fetch actions and
        /// traits for Id.
        /// </summary>
        private readonly IDataService _dataService;

        /// <summary>
        /// Public fields, not properties, so SQLite does not map them. They stay null until the add
        /// command fills them from the data service, and ToCombatant passes the same instances on.
        /// </summary>
        public ObservableCollection<Action> Actions;
        public ObservableCollection<BasicInformation> Traits;

        public ICommand AddMonsterFromDatabaseCommand
        {
            get
            {
                int i;
                // A challenge that parses as a whole number above 3 yields no command. For
                // example, "5" returns null, while "3" gets a command, and so does a fraction such
                // as "1/2", which int.TryParse rejects.
                bool isNumeric = int.TryParse(Challenge, out i);
                if (isNumeric && i > 3)
                    return null;

                // A new command object is built on every read of the property.
                return new MvxCommand(() =>
                {
                    var adventureController = AdventureController.GetInstance();

                    //check if the monster already exists
                    var existingMonster = (from a in adventureController.CurrentAdventure.Monsters
                                           where a.Name == this.Name
                                           select a).FirstOrDefault();
                    // Only the name is matched. When a monster with the same name is already in
                    // the adventure nothing is added, and the toast below says so.
                    if (existingMonster == null)
                    {
                        // Loaded here, just before ToCombatant, because ToCombatant iterates
                        // Actions and shares both collections with the new combatant.
                        Actions = new ObservableCollection<Action>(_dataService.GetActionsForMonster(this.Id));
                        Traits = new ObservableCollection<BasicInformation>(_dataService.GetTraitsForMonster(this.Id));

                        adventureController.AddMonster(this.ToCombatant());
                    }
                    // The toast runs in both branches; only the message depends on whether a
                    // same-named monster was found.
                    var messageService = Mvx.Resolve<IAlertService>();
                    messageService.ShowToast(existingMonster == null ? string.Format("Monster {0} Added!", this.Name) : "ERROR: Monster with the name already exists.");
                });
            }
        }

        public Monster()
        {
            // Every Monster needs IDataService registered with Mvx before it is created, including
            // the ones SQLite builds through this parameterless constructor when reading rows.
            _dataService = Mvx.Resolve<IDataService>();
        }

        /// <summary>
        /// SQLite assigns Id on insert; it is the key used to fetch this monster's actions and
        /// traits and is copied to the combatant's MonsterId.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Size { get; set; }
        public string Class { get; set; }
        /// <summary>
        /// Text, so values like "1/2" are kept as written; the add command parses it, and
        /// ToCombatant copies it unchanged to Level.
        /// </summary>
        public string Challenge { get; set; }
        public int Ac { get; set; }
        public string HitDie { get; set; }
        public int Speed { get; set; }
        public string Senses { get; set; }
        public int Strength { get; set; }
        public int Dexterity { get; set; }
        public int Constitution { get; set; }
        public int Intelligence { get; set; }
        public int Wisdom { get; set; }
        public int Charisma { get; set; }
        public string Alignment { get; set; }
        public string Languages { get; set; }
        public int Xp { get; set; }
        public int SpellDc { get; set; }
        public string SpellAttribute { get; set; }
        public string Skills { get; set; }
        public string ImageUrl { get; set; }
        public string DamageResistance { get; set; }
        public string DamageImmunities { get; set; }
        public string ConditionImmunities { get; set; }
        public string DamageVulnerabilities { get; set; }
        public Combatant.CombatantType Type { get; set; }

        public string MonsterDetails
        {
            get
            {
                // Joins three columns with spaces, e.g. Challenge "2", Size "Large", Class "beast"
                // gives "Challenge 2 Large beast"; a null part adds nothing, but the spaces around
                // it stay.
                return "Challenge " + Challenge + " " + Size + " " + Class;
            }
        }

        /// <summary>
        /// The Combatant gets the same Actions and Traits collection instances as this monster, so
        /// a later change to one shows up in the other.
        /// </summary>
        public Combatant ToCombatant()
        {
            // The combatant is built around the MonstersViewModel resolved from Mvx.
            Combatant combatant = new Combatant(Mvx.Resolve<MonstersViewModel>());
            combatant.MonsterId = this.Id;
            combatant.Type = Combatant.CombatantType.Monster;
            combatant.Name = this.Name;
            combatant.ImageUrl = this.ImageUrl;
            combatant.MonsterSize = this.Size;
            combatant.MonsterClass = this.Class;
            combatant.Level = this.Challenge;
            combatant.ArmorClass = this.Ac;
            combatant.MonsterHitDie = this.HitDie;
            combatant.Speed = this.Speed;
            combatant.Senses = this.Senses;
            combatant.Strength = this.Strength;
            combatant.Dexterity = this.Dexterity;
            combatant.Constitution = this.Constitution;
            combatant.Intelligence = this.Intelligence;
            combatant.Wisdom = this.Wisdom;
            combatant.Charisma = this.Charisma;
            combatant.Alignment = this.Alignment;
            // Each comma-separated column is split without trimming, so "Common, Elvish" becomes
            // "Common" and " Elvish"; a null column becomes an empty list.
            combatant.Languages = this.Languages != null ? this.Languages.Split(',').ToList() : new List<string>();
            combatant.Xp = this.Xp;
            combatant.SpellDc = this.SpellDc;
            combatant.SpellAttribute = this.SpellAttribute;
            combatant.MonsterSkills = this.Skills;
            // Each resistance name is wrapped in a DamageResistanceBonus with false as its second
            // argument.
            combatant.DamageResistances = this.DamageResistance != null ? this.DamageResistance.Split(',').Select(x => new DamageResistanceBonus(x, false)).ToList() : new List<DamageResistanceBonus>();
            combatant.DamageImmunities = this.DamageImmunities != null ? this.DamageImmunities.Split(',').ToList() : new List<string>();
            combatant.ConditionImmunities = this.ConditionImmunities != null ? this.ConditionImmunities.Split(',').ToList() : new List<string>();
            combatant.DamageVulnerabilities = this.DamageVulnerabilities != null ? this.DamageVulnerabilities.Split(',').ToList() : new List<string>();
            combatant.Actions = this.Actions;
            combatant.Traits = this.Traits;

            //need to set the CombatantId value on all the actions
            //since the combatant isn't saved to the DB, it's not set when the monster is added
            foreach(var action in this.Actions)
            {
                action.CombatantId = combatant.Id;
            }

            return combatant;
        }
    }
}
