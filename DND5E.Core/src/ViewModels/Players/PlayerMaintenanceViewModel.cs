/*
 * Backs the form that creates a player for the open adventure or edits one of its players. The
 * constructor fills the race and class choices from the data service and hands this model to
 * SavePlayerCommand, so the command reads the form's values when it runs. Init then fills the
 * fields from the matching player or sets defaults for a new one. SelectedRace rebuilds Subraces
 * and may replace SelectedSubrace, so the subrace has to be set after the race. Only the race,
 * subrace and error fields raise change notification; the other properties are plain
 * auto-properties.
 */
using DND5E.Core.Controllers;
using DND5E.Core.Helpers;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Players.Commands;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels.Players
{
    public class PlayerMaintenanceViewModel : ViewModelBase
    {
        private readonly IDataService _dataService;
        private string _errorMessage;
        private string _imageUrl;
        private string _selectedRace;
        private string _selectedSubrace;
        private List<string> _subraces = new List<string>();

        /// <summary>
        /// Races and Classes must be filled before Init runs. The new-player defaults take their
        /// first entries, and SelectedRace checks Races before looking up subraces.
        /// </summary>
        public PlayerMaintenanceViewModel(SavePlayerCommand saveCommand, IDataService dataService)
        {
            _dataService = dataService;
            Races = _dataService.GetRaces().Select(x => x.Name).ToList();
            Classes = _dataService.GetClasses().Select(x => x.Name).ToList();
            SaveCommand = saveCommand;
            SaveCommand.Model = this;
        }

        /// <summary>
        /// Takes both dependencies from the Mvx container, then runs Init, so the form is ready as
        /// soon as it is built.
        /// </summary>
        public PlayerMaintenanceViewModel(Guid id) : this(Mvx.Resolve<SavePlayerCommand>(), Mvx.Resolve<IDataService>())
        {
            Init(id);
        }

        /// <summary>
        /// Edits the open adventure's player with this id; any other id starts a new player.
        /// </summary>
        public void Init(Guid id)
        {
            // Reads the open adventure's player list. An id that matches none of its players,
            // Guid.Empty included unless a player has that id, follows the new-player path.
            var player = AdventureController.GetInstance().CurrentAdventure.Players.FirstOrDefault(x => x.Id == id);
            if (player == null)
            {
                // New-player defaults: level 1, armor class 10, speed 30, proficiency bonus 2,
                // CriticalDice 20 and every ability score 10. When a list is empty, FirstOrDefault
                // gives null, and a null race gets an empty subrace list.
                Level = 1;
                ArmorClass = 10;
                Speed = 30;
                ProficiencyBonus = 2;
                CriticalDice = 20;
                SelectedStrength = 10;
                SelectedDexterity = 10;
                SelectedConstitution = 10;
                SelectedIntelligence = 10;
                SelectedWisdom = 10;
                SelectedCharisma = 10;
                SelectedRace = Races.FirstOrDefault();
                SelectedClass = Classes.FirstOrDefault();
                return;
            }

            // IsEditing is set only on this path. For a new player, Id stays Guid.Empty.
            IsEditing = true;
            Id = player.Id;
            Name = player.Name;
            PlayerName = player.PlayerName;
            // A race or subrace the database lacks stays selected, so saving keeps it.
            SelectedRace = player.Race?.Name;
            // Setting SelectedRace may already have put that race's first subrace here. This line
            // puts back the stored subrace, even one the race does not list.
            SelectedSubrace = player.Subrace?.Name;
            // Only the first of the player's classes is loaded into the form. A player with no
            // classes gets a null class.
            SelectedClass = player.Classes.FirstOrDefault()?.Name;
            int level;
            // Level is stored as text, so a value that is not a whole number, such as "3/2" or an
            // empty string, shows as 1.
            Level = int.TryParse(player.Level, out level) ? level : 1;
            Alignment = player.Alignment;
            SelectedStrength = player.Strength;
            SelectedDexterity = player.Dexterity;
            SelectedConstitution = player.Constitution;
            SelectedIntelligence = player.Intelligence;
            SelectedWisdom = player.Wisdom;
            SelectedCharisma = player.Charisma;
            MaxHitPoints = player.MaxHitPoints;
            ArmorClass = player.ArmorClass;
            Speed = player.Speed;
            Senses = player.Senses;
            // List fields are joined into one editable string each by the player's own helper.
            Languages = player.GetStringArrayAsString(player.Languages);
            ProficiencyBonus = player.ProficiencyBonus;
            InitiativeBonus = player.InitiativeBonus;
            PassivePerception = player.PassivePerception;
            SelectedSpellStat = player.SpellAttribute;
            CriticalDice = player.CriticalDice;
            ImageUrl = player.ImageUrl;
            DamageResistances = player.GetDamageResistancesAsString;
            Immunities = player.GetStringArrayAsString(player.DamageImmunities);
            Vulnerabilities = player.GetStringArrayAsString(player.DamageVulnerabilities);
            ConditionImmunities = player.GetStringArrayAsString(player.ConditionImmunities);
        }

        public string Title => "Player Maintenance";
        /// <summary>
        /// Changed only by Init, so the form knows whether it is editing an existing player.
        /// </summary>
        public bool IsEditing { get; private set; }
        public Guid Id { get; private set; }
        public string Name { get; set; }
        public string PlayerName { get; set; }
        public List<string> Races { get; private set; }

        /// <summary>
        /// Choosing a race lists its subraces, keeping the chosen subrace when the race has it and
        /// else taking the first (none for a race without subraces).
        /// </summary>
        public string SelectedRace
        {
            get { return _selectedRace; }
            set
            {
                _selectedRace = value;
                // Only races of the database are looked up: GetSubracesForRace throws for others.
                Subraces = Races.Contains(value) ? _dataService.GetSubracesForRace(value) : new List<string>();
                // Contains(null) is false, so when no subrace is chosen yet the first one is
                // taken. For a race with subraces A and B, a chosen B is kept, while a chosen X
                // becomes A.
                if (!Subraces.Contains(SelectedSubrace))
                    SelectedSubrace = Subraces.FirstOrDefault();
                // The race notification is raised after the subrace has been updated, so observers
                // already see the new Subraces and SelectedSubrace.
                RaisePropertyChanged(() => SelectedRace);
            }
        }

        public List<string> Subraces
        {
            get { return _subraces; }
            private set
            {
                // Only SelectedRace replaces this list, so the subrace choices always follow the
                // chosen race.
                _subraces = value;
                RaisePropertyChanged(() => Subraces);
            }
        }

        public string SelectedSubrace
        {
            get { return _selectedSubrace; }
            set
            {
                _selectedSubrace = value;
                RaisePropertyChanged(() => SelectedSubrace);
            }
        }

        public List<string> Classes { get; private set; }
        public string SelectedClass { get; set; }
        public int Level { get; set; }
        public string Alignment { get; set; }
        public int SelectedStrength { get; set; }
        public int SelectedDexterity { get; set; }
        public int SelectedConstitution { get; set; }
        public int SelectedIntelligence { get; set; }
        public int SelectedWisdom { get; set; }
        public int SelectedCharisma { get; set; }
        public int MaxHitPoints { get; set; }
        public int ArmorClass { get; set; }
        public int Speed { get; set; }
        public string Senses { get; set; }
        public string Languages { get; set; }
        public int ProficiencyBonus { get; set; }
        public int InitiativeBonus { get; set; }
        public int PassivePerception { get; set; }
        public string SelectedSpellStat { get; set; }
        public int CriticalDice { get; set; }

        /// <summary>
        /// The getter never returns null or empty: a missing image reads back as the default
        /// address. Saving such a player therefore stores that default.
        /// </summary>
        public string ImageUrl
        {
            // The default player image, as the adventure file loader sets it.
            get { return !string.IsNullOrEmpty(_imageUrl) ? _imageUrl : "http://images.adventure-tracker.example/application/5e/defaultPlayer.png"; }
            set { _imageUrl = value; }
        }

        public string DamageResistances { get; set; }
        public string Immunities { get; set; }
        public string Vulnerabilities { get; set; }
        public string ConditionImmunities { get; set; }
        /// <summary>
        /// Both choice lists come straight from ListHelper on every read rather than from this
        /// model.
        /// </summary>
        public List<int> AttributeValues => ListHelper.AttributeValues;
        public List<string> Attributes => ListHelper.Attributes;
        public SavePlayerCommand SaveCommand { get; private set; }

        public ICommand Close => new MvxCommand(() => Close(this));

        /// <summary>
        /// Raises change notification, unlike most fields, so a message set while the form is
        /// showing appears in the view.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }
    }
}
