/*
 * Backs the form for creating or editing a monster of the current adventure. Init looks the
 * monster up by id in the controller's current adventure. For a new monster it fills in defaults;
 * for an existing one it copies the stored values into the form's properties and flattens list
 * fields to text. The save command gets this form through its Model property. The injected
 * constructor does not call Init, so the form stays empty until Init runs. The Guid constructor
 * resolves its services from the MvvmCross container and calls Init itself.
 */
using DND5E.Core.Controllers;
using DND5E.Core.Helpers;
using DND5E.Core.Models;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Monsters.Commands;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels.Monsters
{
    public class MonsterMaintenanceViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplies the monster type choices and is asked again on each read of MonsterTypes.
        /// </summary>
        private readonly IDataService _dataService;
        private string _errorMessage;
        private string _imageUrl;

        public MonsterMaintenanceViewModel(SaveMonsterCommand saveCommand, IDataService dataService)
        {
            _dataService = dataService;
            SaveCommand = saveCommand;
            // Hands this form to the command through Model, the same link SaveNoteCommand uses to
            // read its form.
            SaveCommand.Model = this;
        }

        public MonsterMaintenanceViewModel(Guid id)
        {
            _dataService = Mvx.Resolve<IDataService>();
            SaveCommand = Mvx.Resolve<SaveMonsterCommand>();
            SaveCommand.Model = this;
            Init(id);
        }

        public void Init(Guid id)
        {
            var controller = AdventureController.GetInstance();
            // If no monster has that id, a fresh Combatant is built, and its empty or filled Name
            // then picks the branch below. This needs a current adventure.
            var monsterToEdit = controller.CurrentAdventure.Monsters.FirstOrDefault(x => x.Id == id) ?? new Combatant(Mvx.Resolve<MonstersViewModel>());
            // A monster counts as new exactly when its name is empty. So a stored monster without
            // a name also gets the defaults, and IsEditing stays false.
            if (string.IsNullOrEmpty(monsterToEdit.Name))
            {
                // New monsters start at level 1 with a 1d1 hit die, armor class 10, every ability
                // at 10 and a critical on 20.
                Level = "1";
                HitPoints = "1d1";
                ArmorClass = 10;
                SelectedStrength = 10;
                SelectedDexterity = 10;
                SelectedConstitution = 10;
                SelectedIntelligence = 10;
                SelectedWisdom = 10;
                SelectedCharisma = 10;
                CriticalDice = 20;
            }
            else
            {
                IsEditing = true;
                Name = monsterToEdit.Name;
                Level = monsterToEdit.Level;
                Size = monsterToEdit.MonsterSize;
                SelectedMonsterType = monsterToEdit.MonsterClass;
                Xp = monsterToEdit.Xp;
                Speed = monsterToEdit.Speed;
                Senses = monsterToEdit.Senses;
                Alignment = monsterToEdit.Alignment;
                // Each list value is flattened to one string so the form can edit it as text.
                Languages = monsterToEdit.GetStringArrayAsString(monsterToEdit.Languages);
                ImageUrl = monsterToEdit.ImageUrl;
                CriticalDice = monsterToEdit.CriticalDice;

                SelectedStrength = monsterToEdit.Strength;
                SelectedDexterity = monsterToEdit.Dexterity;
                SelectedConstitution = monsterToEdit.Constitution;
                SelectedIntelligence = monsterToEdit.Intelligence;
                SelectedWisdom = monsterToEdit.Wisdom;
                SelectedCharisma = monsterToEdit.Charisma;
                SelectedSpellStat = monsterToEdit.SpellAttribute;
                HitPoints = monsterToEdit.MonsterHitDie;
                ArmorClass = monsterToEdit.ArmorClass;
                DamageResistances = monsterToEdit.GetDamageResistancesAsString;
                Immunities = monsterToEdit.GetStringArrayAsString(monsterToEdit.DamageImmunities);
                Vulnerabilities = monsterToEdit.GetStringArrayAsString(monsterToEdit.DamageVulnerabilities);
                ConditionImmunities = monsterToEdit.GetStringArrayAsString(monsterToEdit.ConditionImmunities);
                Skills = monsterToEdit.MonsterSkills;
            }
            // The Id comes from the combatant actually used, so for a new monster it is the fresh
            // combatant's Id, not the id passed in.
            Id = monsterToEdit.Id;
        }

        public string Title => "Monster Maintenance";
        public bool IsEditing { get; set; }
        public Guid Id { get;  private set; }
        public string Name { get; set; }
        public string SelectedMonsterType { get; set; }
        public List<string> MonsterTypes => _dataService.GetMonsterTypes();
        public string Size { get; set; }
        public string Level { get; set; }
        public int Xp { get; set; }
        public int Speed { get; set; }
        public string Senses { get; set; }
        public string Alignment { get; set; }
        public string Languages { get; set; }

        public string ImageUrl
        {
            // An unset or empty value reads as a fixed default image, so the getter never returns
            // null or empty.
            get { return !string.IsNullOrEmpty(_imageUrl) ? _imageUrl : "http://images.example/application/5e/defaultMonster.png"; }
            set { _imageUrl = value; }
        }

        public int SelectedStrength { get; set; }
        public int SelectedDexterity { get; set; }
        public int SelectedConstitution { get; set; }
        public int SelectedIntelligence { get; set; }
        public int SelectedWisdom { get; set; }
        public int SelectedCharisma { get; set; }
        public string SelectedSpellStat { get; set; }
        public string HitPoints { get; set; }
        public int ArmorClass { get; set; }
        public string DamageResistances { get; set; }
        public string Immunities { get; set; }
        public string Vulnerabilities { get; set; }
        public string ConditionImmunities { get; set; }
        public string Skills { get; set; }
        public int CriticalDice { get; set; }
        public List<int> AttributeValues => ListHelper.AttributeValues;
        public List<string> Attributes => ListHelper.Attributes;
        public SaveMonsterCommand SaveCommand { get; private set; }

        public ICommand Back => new MvxCommand(() => Close(this));

        /// <summary>
        /// Unlike the plain auto-properties, this one raises a change notice, so a message set
        /// after binding still reaches the view.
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
