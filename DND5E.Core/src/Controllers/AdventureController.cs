/*
 * Keeps the adventure that is currently open and stores adventures as XML files in an "Adventures"
 * folder of the MvvmCross file store. It can list, create, load, save and delete them. Saving
 * builds the XML by hand with string concatenation: BuildSaveFileContent calls the player, monster
 * and encounter builders, and those call shared builders for scores, actions, traits, resistances,
 * conditions and trackers. Loading parses the file with XDocument and walks matching extractors.
 * Each extractor turns a missing or malformed leaf value into an empty string, zero or false. The
 * constructor registers itself as the instance that GetInstance returns, and MainViewModel must be
 * set before Create, Load or DeleteAdventure reach the tab calls. A smaller XML snapshot of the
 * active battle is also built and pushed to a projector web session.
 */
using DND5E.Core.Helpers;
using DND5E.Core.Models;
using DND5E.Core.Services;
using DND5E.Core.ViewModels;
using DND5E.Core.ViewModels.Adventures;
using DND5E.Core.ViewModels.Adventures.Commands;
using DND5E.Core.ViewModels.Encounters;
using DND5E.Core.ViewModels.Monsters;
using DND5E.Core.ViewModels.Notes;
using DND5E.Core.ViewModels.Players;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace DND5E.Core.Controllers {
    /// <summary>
    /// Most members that change the open adventure (AddNote, AddPlayer, AddMonster, AddEncounter,
    /// DeleteNote) dereference CurrentAdventure without a check, so callers must open or create an
    /// adventure first.
    /// </summary>
    public class AdventureController {
        /// <summary>
        /// Supplies the Adventures collection that the user sees. Create adds to it and
        /// DeleteAdventure removes from it, and each list item built here is given this view model.
        /// </summary>
        private readonly AdventuresViewModel _adventuresViewModel;
        /// <summary>
        /// Assigned through the MainViewModel property, not the constructor. Create, LoadFromXml
        /// and DeleteAdventure call ShowTabs or HideTabs on it.
        /// </summary>
        private MainViewModel _mainViewModel;
        /// <summary>
        /// Resolved once from the Mvx IoC container when the controller is built, and used for
        /// every folder and file operation here.
        /// </summary>
        private readonly IMvxFileStore _fileStore;
        /// <summary>
        /// Holds the most recently constructed controller. Each new construction replaces the
        /// earlier value.
        /// </summary>
        private static AdventureController _instance;

        public AdventureController(AdventuresViewModel adventuresViewModel) {
            _adventuresViewModel = adventuresViewModel;
            _fileStore = Mvx.Resolve<IMvxFileStore>();
            // Registering here means GetInstance returns null until a controller has been
            // constructed, and afterwards returns the latest one.
            _instance = this;
        }

        #region Public Expressions

        // ReSharper disable once InconsistentNaming
        public static AdventureController GetInstance() {
            return _instance;
        }

        /// <summary>
        /// Null means no adventure is open. Save, SaveCurrentAdventure and BuildSaveFileContent
        /// then do nothing, or return an empty string.
        /// </summary>
        public Adventure CurrentAdventure { get; set; }

        /* Adventures */
        public void AddNote(Note note) {

            // Appends to the live collection of the open adventure. Nothing reaches disk until
            // Save or SaveCurrentAdventure runs.
            CurrentAdventure.Notes.Add(note);
        }



        public MainViewModel MainViewModel {
            get { return _mainViewModel; }
            set { _mainViewModel = value; }
        }

        /// <summary>
        /// Compares the whole file name including its extension, under current-culture
        /// case-insensitive rules. A caller checking for "my quest" therefore has to pass "MY
        /// QUEST.5EA" or any casing of it.
        /// </summary>
        public bool AdventureExists(string fileName) {

            var files = _fileStore.GetFilesIn("Adventures");
            return files.Any(file => string.Equals(Path.GetFileName(file), fileName, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Returns one list item per file in the Adventures folder, or an empty collection when the
        /// folder does not exist. Each item's Title is the file name without extension, so it shows
        /// the upper-cased form Save writes. LocalPath is the full path returned by the store.
        /// </summary>
        public ObservableCollection<AdventureListItem> GetAdventures() {
            var adventureList = new List<AdventureListItem>();

            //Directory
            if (_fileStore.FolderExists("Adventures")) {
                var files = _fileStore.GetFilesIn("Adventures").ToList();
                foreach (var file in files) {
                    // The load, save and upload commands are resolved again for every item, so
                    // each item gets whatever instances the container hands out.
                    var item = new AdventureListItem(_adventuresViewModel,
                        Mvx.Resolve<LoadAdventureCommand>(),
                        Mvx.Resolve<SaveAdventureCommand>(),
                        Mvx.Resolve<UploadAdventureCommand>()) {
                            Title = Path.GetFileNameWithoutExtension(file),
                            LocalPath = file,
                        };
                    adventureList.Add(item);
                }
            }

            return new ObservableCollection<AdventureListItem>(adventureList);
        }

        /// <summary>
        /// Looks the adventure up by exact, case-sensitive title in the shown list. When nothing
        /// matches, the method returns before touching CurrentAdventure or the file.
        /// </summary>
        public void DeleteAdventure(string name) {

            var adventure = _adventuresViewModel.Adventures.FirstOrDefault(x => x.Title == name);
            if (adventure == null) return;

            // The entry leaves the list first. The file is deleted only after the open-adventure
            // check below.
            _adventuresViewModel.Adventures.Remove(adventure);
            // The open adventure is closed too, or the next autosave writes it back.
            if (CurrentAdventure != null && string.Equals(CurrentAdventure.Title, name, StringComparison.OrdinalIgnoreCase)) {
                CurrentAdventure = null;
                // Needs MainViewModel to be set whenever the deleted adventure is the open one.
                _mainViewModel.HideTabs();
            }

            // Upper-cased as Save writes the file name.
            var fileName = adventure.Title.ToUpperInvariant() + ".5EA";
            // For example, the title "Goblin Cave" resolves to GOBLIN CAVE.5EA inside the
            // Adventures folder, which is the same path Save produced.
            var path = _fileStore.PathCombine("Adventures", fileName);
            _fileStore.DeleteFile(path);
        }

        /// <summary>
        /// Switches to a new adventure. The open one is saved first so its edits are not lost. The
        /// new one is made current and written to disk, then added to the list, and the tabs are
        /// shown. Any exception along the way goes to the alert service, and the steps after it are
        /// skipped.
        /// </summary>
        public void Create(Adventure adv) {
            try {
                if (CurrentAdventure != null)
                    Save(CurrentAdventure.Title);
                // The item starts with no LocalPath. GetAdventures fills that in from the saved
                // file the next time the list is rebuilt.
                var adventure = new AdventureListItem(_adventuresViewModel,
                    Mvx.Resolve<LoadAdventureCommand>()

                    , Mvx.Resolve<SaveAdventureCommand>(),

                    Mvx.Resolve<UploadAdventureCommand>()) {
                        Title = adv.Title,
                        LocalPath = string.Empty,
                    };


                // Must come before Save, because Save serializes CurrentAdventure and uses its
                // title argument only to name the file.
                CurrentAdventure = adv;
                Save(adv.Title);

                // The item is added only after the file write succeeded; if Save throws, the catch
                // skips this line.
                _adventuresViewModel.Adventures.Add(adventure);

                // Called after the add so the view model sees the new entry.
                _adventuresViewModel.EnsureDataIsCurrent();
                _mainViewModel.ShowTabs();
            }
            catch (Exception e) {
                var service = Mvx.Resolve<IAlertService>();
                service.ReportError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Reads one adventure into a fresh object and leaves CurrentAdventure untouched, so
        /// callers can inspect a file without opening it. Any failure is reported, and an empty
        /// Adventure is returned instead.
        /// </summary>
        public Adventure GetAdventure(AdventureListItem adventureListItem) {
            var files = _fileStore.GetFilesIn("Adventures").ToList();

            try {
                // Matches on the lower-cased file name without extension, so the title "goblin
                // cave" finds GOBLIN CAVE.5EA. First throws InvalidOperationException when no file
                // matches, and the catch below reports it.
                var file = files.First(x => Path.GetFileNameWithoutExtension(x).ToLower() == adventureListItem.Title.ToLower());
                if (file == null)
                    return new Adventure();

                var xml = XDocument.Load(file);

                // The new Adventure object is filled in place by the extractor and returned as it
                // stands.
                return ExtractDataFromXml(xml, new Adventure());
            }
            catch (Exception e) {
                var service = Mvx.Resolve<IAlertService>();
                service.ReportError(e.Message, e.StackTrace);
            }
            return new Adventure();
        }

        /// <summary>
        /// Opens an adventure. The open one is saved first. Then the matching file is parsed into
        /// the existing CurrentAdventure object, or into a new one when none is open. Reusing the
        /// object means anything already holding CurrentAdventure sees the loaded data. Returns
        /// true on success and false after an error has been reported.
        /// </summary>
        public bool Load(AdventureListItem adventureListItem) {
            // Declared outside the try so the XmlException handler can hand the same path and
            // target object to the repair attempt.
            var file = string.Empty;
            Adventure adventure = null;

            try {
                //Save current adventure
                if (CurrentAdventure != null)
                    Save(CurrentAdventure.Title);

                var files = _fileStore.GetFilesIn("Adventures").ToList();
                // Same lower-cased name match as GetAdventure. A missing file makes First throw,
                // which falls to the general catch and returns false.
                file = files.First(x => Path.GetFileNameWithoutExtension(x).ToLower() == adventureListItem.Title.ToLower());
                if (file == null)
                    return false;

                // Only creates an object when none is open. Otherwise the previous adventure's
                // object is overwritten field by field.
                if (CurrentAdventure == null)
                    CurrentAdventure = new Adventure();
                adventure = CurrentAdventure;

                // Reads the file by path. LoadFromXml shows the tabs and returns true.
                return LoadFromXml(file, adventure, false);
            }
            catch (XmlException) {
                try {
                    //Fix File of invalid characters
                    var fixer = Mvx.Resolve<IFileFixerService>();
                    // The fixer's result is passed with wasFixed set to true, so LoadFromXml
                    // parses it as XML text rather than opening it as a path.
                    var fixedFile = fixer.FixAdventureFile(file);
                    return LoadFromXml(fixedFile, adventure, true);
                }
                catch (Exception e) {
                    // A file the fixer cannot repair is reported like any other load error.
                    var service = Mvx.Resolve<IAlertService>();
                    // The user message wraps the exception text so a report carries the original
                    // error.
                    var message = string.Format("There was an error loading this file. Please email your file and this error message to bugs@adventure-tracker.example for assistance. \r\n\r\n {0}", e.Message);
                    service.ReportError(message, e.StackTrace);
                }
            }
            catch (Exception e) {
                var service = Mvx.Resolve<IAlertService>();
                var message = string.Format("There was an error loading this file. Please email your file and this error message to bugs@adventure-tracker.example for assistance. \r\n\r\n {0}", e.Message);
                service.ReportError(message, e.StackTrace);
            }
            // Reached only after one of the handlers has shown an error to the user.
            return false;
        }

        /// <summary>
        /// Fills the given adventure, then refreshes the adventure list and shows the tabs. When
        /// wasFixed is true, the file argument is treated as document text; otherwise it is a file
        /// path. Parse and extraction errors are not caught here and propagate to Load.
        /// </summary>
        private bool LoadFromXml(string file, Adventure adventure, bool wasFixed) {


            if (wasFixed) {
                var xml = XDocument.Parse(file);
                ExtractDataFromXml(xml, adventure);
            }
            else {
                var xml = XDocument.Load(file);
                ExtractDataFromXml(xml, adventure);
            }

            // Runs only after extraction finished, so the view model never refreshes from a
            // half-filled adventure.
            _adventuresViewModel.EnsureDataIsCurrent();
            _mainViewModel.ShowTabs();

            return true;
        }

        /// <summary>
        /// Serializes CurrentAdventure to a file named after the title argument. A title that
        /// differs from CurrentAdventure.Title writes the current data under that other name. The
        /// folder is created if needed, and the whole file is rewritten each time.
        /// </summary>
        public void Save(string title) {
            if (CurrentAdventure == null) {
                return;
            }

            // Built before any file system call, so an exception while building leaves the
            // existing file untouched.
            var content = BuildSaveFileContent();

            _fileStore.EnsureFolderExists("Adventures");
            // Upper-casing the name means "Goblin Cave" and "goblin cave" share the file GOBLIN
            // CAVE.5EA. This is why the lookups elsewhere ignore case.
            var path = _fileStore.PathCombine("Adventures", title.ToUpperInvariant() + ".5EA");
            _fileStore.WriteFile(path, content);
        }

        /// <summary>
        /// Same write as Save, but the file name always comes from the open adventure's own title.
        /// </summary>
        public void SaveCurrentAdventure() {
            if (CurrentAdventure == null)
                return;

            var content = BuildSaveFileContent();

            _fileStore.EnsureFolderExists("Adventures");
            var path = _fileStore.PathCombine("Adventures", CurrentAdventure.Title.ToUpperInvariant() + ".5EA");
            _fileStore.WriteFile(path, content);
        }

        /// <summary>
        /// Returns an empty string when no adventure is open or its title is null. Text values pass
        /// through ToXmlSafe. Numbers and booleans use their default string form, so booleans come
        /// out as "True" or "False", which getBooleanFromText reads back without regard to case.
        /// </summary>
        public string BuildSaveFileContent() {
            var adventureInfo = CurrentAdventure;
            if (adventureInfo == null)
                return "";

            if (adventureInfo.Title == null)
                return "";

            var toSave = "";
            // Root element with no XML declaration in front. The extractors find every child by
            // name, so the order of sections does not matter when reading.
            toSave = toSave + "<Adventure>";
            toSave = toSave + "<Name>" + adventureInfo.Title.ToXmlSafe() + "</Name>\r\n";
            // These adventure-wide switches are written as "True" or "False". Any other text in
            // the file reads back as false.
            toSave = toSave + "<LabelAZ>" + adventureInfo.LabelAZ + "</LabelAZ>\r\n";
            toSave = toSave + "<LabelN>" + adventureInfo.LabelN + "</LabelN>\r\n";
            toSave = toSave + "<GroupN>" + adventureInfo.GroupN + "</GroupN>\r\n";
            toSave = toSave + "<RollInitiativeEachRound>" + adventureInfo.RollInitiativeEachRound + "</RollInitiativeEachRound>\r\n";
            toSave = toSave + "<RollSingleInitForMonster>" + adventureInfo.RollSingleInitForMonster + "</RollSingleInitForMonster>\r\n";
            toSave = toSave + "<UseAvgHpForMonsters>" + adventureInfo.UseAvgHpForMonsters + "</UseAvgHpForMonsters>\r\n";
            toSave = toSave + "<ShowImagesOnMainCombatList>" + adventureInfo.ShowImagesOnMainCombatList + "</ShowImagesOnMainCombatList>\r\n";

            //Players
            toSave = toSave + "<Players>\r\n";
            // Top-level players. Each one is a full Combatant record from buildPlayerXml.
            foreach (var player in adventureInfo.Players)
                toSave += buildPlayerXml(player);
            toSave += "</Players>\r\n";

            //Monsters
            toSave = toSave + "<Monsters>\r\n";
            // Top-level monster list, using the same record layout as monsters nested in
            // encounters.
            foreach (var monster in adventureInfo.Monsters)
                toSave += buildMonsterXml(monster);
            toSave += "</Monsters>\r\n";

            //Encounters
            toSave = toSave + "<Encounters>\r\n";
            // Each encounter carries complete copies of its monsters inside its own Monsters
            // element.
            foreach (var encounter in adventureInfo.Encounters)
                toSave += buildEncounterXml(encounter);
            toSave += "</Encounters>\r\n";


            //Notes
            toSave = toSave + "<Notes>\r\n";
            // Notes are written inline instead of through a builder. Title, Type and Body are the
            // only fields kept.
            foreach (var note in adventureInfo.Notes) {
                toSave += "<Note>";
                toSave = toSave + "<Title>" + note.Title.ToXmlSafe() + "</Title>";
                toSave = toSave + "<Type>" + note.Type.ToXmlSafe() + "</Type>";
                toSave = toSave + "<Body>" + note.Body.ToXmlSafe() + "</Body>";
                toSave += "</Note>\r\n";
            }
            toSave = toSave + "</Notes>\r\n";

            toSave = toSave + "</Adventure>";

            return toSave;
        }

        /// <summary>
        /// Writes a complete player record. Race must be non-null because its fields are read
        /// directly; Subrace is optional. Speed and Senses also appear inside Race, but
        /// ExtractPlayersFromLocalXml reads the top-level copies.
        /// </summary>
        private string buildPlayerXml(Combatant p) {
            var toSave = "";
            toSave = toSave + "<Combatant>\r\n";
            toSave = toSave + "<Name>" + p.Name.ToXmlSafe() + "</Name>\r\n";
            toSave = toSave + "<PlayerName>" + p.PlayerName.ToXmlSafe() + "</PlayerName>\r\n";
            // Written as a fixed literal. On load, a combatant's role comes from which collection
            // it sits in, not from this tag.
            toSave = toSave + "<Type>Player</Type>\r\n";
            toSave = toSave + "<Level>" + p.Level + "</Level>\r\n";
            toSave = toSave + "<Alignment>" + p.Alignment.ToXmlSafe() + "</Alignment>\r\n";
            toSave = toSave + "<Initiative>" + p.Initiative + "</Initiative>\r\n";
            toSave = toSave + "<ProficiencyBonus>" + p.ProficiencyBonus + "</ProficiencyBonus>\r\n";
            toSave = toSave + "<InitiativeBonus>" + p.InitiativeBonus + "</InitiativeBonus>\r\n";
            toSave = toSave + "<CriticalDice>" + p.CriticalDice + "</CriticalDice>\r\n";
            toSave = toSave + "<IsTurnToGo>" + p.IsTurnToGo + "</IsTurnToGo>\r\n";
            toSave = toSave + "<CombatLabel>" + p.CombatLabel.ToXmlSafe() + "</CombatLabel>\r\n";
            toSave = toSave + "<PassivePerception>" + p.PassivePerception + "</PassivePerception>\r\n";
            toSave = toSave + "<SpellAttribute>" + p.SpellAttribute.ToXmlSafe() + "</SpellAttribute>\r\n";
            toSave = toSave + "<Speed>" + p.Speed + "</Speed>\r\n";
            toSave = toSave + "<Senses>" + p.Senses.ToXmlSafe() + "</Senses>\r\n";

            //Race
            toSave = toSave + "<Race>\r\n";
            toSave = toSave + "<Id>" + p.Race.Id + "</Id>\r\n";
            toSave = toSave + "<Name>" + p.Race.Name.ToXmlSafe() + "</Name>\r\n";
            toSave = toSave + "<Size>" + p.Race.Size + "</Size>\r\n";
            toSave = toSave + "<Speed>" + p.Speed + "</Speed>\r\n";
            toSave = toSave + "<Senses>" + p.Senses.ToXmlSafe() + "</Senses>\r\n";
            toSave = toSave + "</Race>\r\n";

            //Subrace
            if (p.Subrace != null) {
                toSave = toSave + "<Subrace>\r\n";
                toSave = toSave + "<Id>" + p.Subrace.Id + "</Id>\r\n";
                toSave = toSave + "<Name>" + p.Subrace.Name.ToXmlSafe() + "</Name>\r\n";
                toSave = toSave + "<HitPointBonus>" + p.Subrace.HitPointBonus + "</HitPointBonus>\r\n";
                toSave += "<SpeedBonus>";
                toSave += "</SpeedBonus>";
                toSave += "</Subrace>\r\n";
            }

            //Class
            toSave = toSave + "<Classes>\r\n";
            // One Class element per entry, holding Id, Name, Level, HitDie and NumberOfSkills.
            // extractClassesFromXml reads back exactly these five fields.
            foreach (var cl in p.Classes) {
                toSave = toSave + "<Class>\r\n";
                toSave = toSave + "<Id>" + cl.Id + "</Id>\r\n";
                toSave = toSave + "<Name>" + cl.Name.ToXmlSafe() + "</Name>\r\n";
                toSave = toSave + "<Level>" + cl.Level + "</Level>\r\n";
                toSave = toSave + "<HitDie>" + cl.HitDie + "</HitDie>\r\n";
                toSave = toSave + "<NumberOfSkills>" + cl.NumberOfSkills.ToXmlSafe() + "</NumberOfSkills>\r\n";
                toSave = toSave + "</Class>\r\n";
            }
            toSave = toSave + "</Classes>\r\n";

            //Size
            toSave = toSave + "<Size>" + p.Race.Size + "</Size>\r\n";

            //Scores
            toSave = toSave + "<Scores>\r\n";
            // The shared builders return an empty string for an empty collection, which leaves an
            // empty wrapper element. They do iterate the collection, so it must not be null.
            toSave = toSave + BuildAbilityScores(p.Scores);
            toSave = toSave + "</Scores>\r\n";

            //Health
            toSave = toSave + "<MaxHitPoints>" + p.MaxHitPoints + "</MaxHitPoints>\r\n";
            toSave = toSave + "<CurrentHp>" + p.CurrentHp + "</CurrentHp>\r\n";
            toSave = toSave + "<CurrentTempHp>" + p.CurrentTempHp + "</CurrentTempHp>\r\n";
            toSave = toSave + "<HitPointDamage>" + p.HitPointDamage + "</HitPointDamage>\r\n";
            toSave = toSave + "<ImageUrl>" + p.ImageUrl.ToXmlSafe() + "</ImageUrl>\r\n";

            //Armor
            toSave = toSave + "<ArmorClass>" + p.ArmorClass + "</ArmorClass>\r\n";
            toSave = toSave + "<ArmorClassOverride>" + p.ArmorClassOverride + "</ArmorClassOverride>\r\n";


            //Actions
            toSave = toSave + "<Actions>\r\n";
            // Actions, traits and the lists below use the same builders as monsters, so both kinds
            // of combatant share one record layout.
            toSave = toSave + BuildActions(p.Actions);
            toSave = toSave + "</Actions>\r\n";

            //Traits
            toSave = toSave + "<Traits>\r\n";
            toSave = toSave + BuildTraits(p.Traits);
            toSave = toSave + "</Traits>\r\n";

            //Damage
            toSave = toSave + "<DamageResistances>\r\n";
            toSave = toSave + BuildDamageResistances(p.DamageResistances);
            toSave = toSave + "</DamageResistances>\r\n";

            //Immunities
            toSave = toSave + "<DamageImmunities>\r\n";
            toSave = toSave + BuildSimpleXml(p.DamageImmunities);
            toSave = toSave + "</DamageImmunities>\r\n";

            toSave = toSave + "<ConditionImmunities>\r\n";
            toSave = toSave + BuildSimpleXml(p.ConditionImmunities);
            toSave = toSave + "</ConditionImmunities>\r\n";

            //Vunerabilities
            toSave = toSave + "<DamageVulnerabilities>\r\n";
            toSave = toSave + BuildSimpleXml(p.DamageVulnerabilities);
            toSave = toSave + "</DamageVulnerabilities>\r\n";

            //Languages
            toSave = toSave + "<Languages>\r\n";
            toSave = toSave + BuildSimpleXml(p.Languages);
            toSave = toSave + "</Languages>\r\n";

            //Conditions
            toSave = toSave + "<Conditions>\r\n";
            // Conditions are saved here, but ExtractPlayersFromLocalXml does not read a Conditions
            // element back.
            toSave = toSave + BuildConditionXml(p.Conditions);
            toSave = toSave + "</Conditions>\r\n";

            //Trackers
            toSave = toSave + "<Trackers>\r\n";
            // Trackers are read back by extractTrackers, which returns an empty collection when
            // this element is missing.
            toSave = toSave + BuildTrackers(p.Trackers);
            toSave = toSave + "</Trackers>\r\n";

            toSave = toSave + "</Combatant>\r\n";

            return toSave;
        }

        /// <summary>
        /// Builds the reduced record sent to the projector: name, type, turn flag, label, hit
        /// points, image, armor class, initiative and conditions. Monster type is written as
        /// Monster, and every other type is written as Player.
        /// </summary>
        private string buildCombatantXmlForProjector(Combatant c) {
            var toSave = "";
            toSave = toSave + "<Combatant>\r\n";
            toSave = toSave + "<Name>" + c.Name.ToXmlSafe() + "</Name>\r\n";
            if (c.Type == Combatant.CombatantType.Monster) {
                toSave = toSave + "<Type>Monster</Type>\r\n";
            }
            else {
                toSave = toSave + "<Type>Player</Type>\r\n";
            }
            toSave = toSave + "<IsTurnToGo>" + c.IsTurnToGo + "</IsTurnToGo>\r\n";
            toSave = toSave + "<CombatLabel>" + c.CombatLabel.ToXmlSafe() + "</CombatLabel>\r\n";

            toSave = toSave + "<MaxHitPoints>" + c.MaxHitPoints + "</MaxHitPoints>\r\n";
            toSave = toSave + "<CurrentHp>" + c.CurrentHp + "</CurrentHp>\r\n";
            toSave = toSave + "<CurrentTempHp>" + c.CurrentTempHp + "</CurrentTempHp>\r\n";
            toSave = toSave + "<HitPointDamage>" + c.HitPointDamage + "</HitPointDamage>\r\n";
            toSave = toSave + "<ImageUrl>" + c.ImageUrl.ToXmlSafe() + "</ImageUrl>\r\n";

            toSave = toSave + "<ArmorClass>" + c.ArmorClass + "</ArmorClass>\r\n";
            toSave = toSave + "<ArmorClassOverride>" + c.ArmorClassOverride + "</ArmorClassOverride>\r\n";
            toSave = toSave + "<Initiative>" + c.Initiative + "</Initiative>\r\n";

            //Conditions
            toSave = toSave + "<Conditions>\r\n";
            toSave = toSave + BuildConditionXml(c.Conditions);
            toSave = toSave + "</Conditions>\r\n";


            toSave = toSave + "</Combatant>\r\n";

            return toSave;
        }

        /// <summary>
        /// Writes a full monster record, used for both the top-level monster list and encounter
        /// contents. Speed and Senses go under MonsterSpeed and MonsterSenses, and
        /// ExtractMonstersFromLocalXml maps those tags back to Speed and Senses.
        /// </summary>
        private string buildMonsterXml(Combatant m) {
            var toSave = "";
            toSave = toSave + "<Combatant>\r\n";
            toSave = toSave + "<Name>" + m.Name.ToXmlSafe() + "</Name>\r\n";
            toSave = toSave + "<Type>Monster</Type>\r\n";
            toSave = toSave + "<Level>" + m.Level + "</Level>\r\n";
            toSave = toSave + "<SpellDc>" + m.SpellDc + "</SpellDc>\r\n";
            toSave = toSave + "<MonsterClass>" + m.MonsterClass.ToXmlSafe() + "</MonsterClass>\r\n";
            toSave = toSave + "<MonsterSize>" + m.MonsterSize.ToXmlSafe() + "</MonsterSize>\r\n";
            toSave = toSave + "<MonsterSpeed>" + m.Speed + "</MonsterSpeed>\r\n";
            toSave = toSave + "<MonsterSenses>" + m.Senses.ToXmlSafe() + "</MonsterSenses>\r\n";
            toSave = toSave + "<MonsterHitDie>" + m.MonsterHitDie.ToXmlSafe() + "</MonsterHitDie>\r\n";
            toSave = toSave + "<ArmorClass>" + m.ArmorClass + "</ArmorClass>\r\n";
            toSave = toSave + "<CriticalDice>" + m.CriticalDice + "</CriticalDice>\r\n";
            toSave = toSave + "<Initiative>" + m.Initiative + "</Initiative>\r\n";
            toSave = toSave + "<IsTurnToGo>" + m.IsTurnToGo + "</IsTurnToGo>\r\n";
            toSave = toSave + "<CombatLabel>" + m.CombatLabel.ToXmlSafe() + "</CombatLabel>\r\n";

            toSave = toSave + "<MaxHitPoints>" + m.MaxHitPoints + "</MaxHitPoints>\r\n";
            toSave = toSave + "<CurrentHp>" + m.CurrentHp + "</CurrentHp>\r\n";
            toSave = toSave + "<CurrentTempHp>" + m.CurrentTempHp + "</CurrentTempHp>\r\n";
            toSave = toSave + "<SpellAttribute>" + m.SpellAttribute.ToXmlSafe() + "</SpellAttribute>\r\n";
            toSave = toSave + "<MonsterSkills>" + m.MonsterSkills.ToXmlSafe() + "</MonsterSkills>\r\n";

            // Qty is saved per monster entry and read back by ExtractMonstersFromLocalXml.
            toSave = toSave + "<Qty>" + m.Qty + "</Qty>\r\n";
            toSave = toSave + "<Xp>" + m.Xp + "</Xp>\r\n";
            toSave = toSave + "<Alignment>" + m.Alignment.ToXmlSafe() + "</Alignment>\r\n";
            toSave = toSave + "<ImageUrl>" + m.ImageUrl.ToXmlSafe() + "</ImageUrl>\r\n";

            toSave = toSave + "<ArmorClassOverride>" + m.ArmorClassOverride + "</ArmorClassOverride>\r\n";


            //Scores
            toSave = toSave + "<Scores>\r\n";
            toSave = toSave + BuildAbilityScores(m.Scores);
            toSave = toSave + "</Scores>\r\n";

            //Actions
            toSave = toSave + "<Actions>\r\n";
            toSave = toSave + BuildActions(m.Actions);
            toSave = toSave + "</Actions>\r\n";

            //Traits
            toSave = toSave + "<Traits>\r\n";
            toSave = toSave + BuildTraits(m.Traits);
            toSave = toSave + "</Traits>\r\n";

            //Damage
            toSave = toSave + "<DamageResistances>\r\n";
            toSave = toSave + BuildDamageResistances(m.DamageResistances);
            toSave = toSave + "</DamageResistances>\r\n";

            //Immunities
            toSave = toSave + "<DamageImmunities>\r\n";
            toSave = toSave + BuildSimpleXml(m.DamageImmunities);
            toSave = toSave + "</DamageImmunities>\r\n";

            toSave = toSave + "<ConditionImmunities>\r\n";
            toSave = toSave + BuildSimpleXml(m.ConditionImmunities);
            toSave = toSave + "</ConditionImmunities>\r\n";

            //Vunerabilities
            toSave = toSave + "<DamageVulnerabilities>\r\n";
            toSave = toSave + BuildSimpleXml(m.DamageVulnerabilities);
            toSave = toSave + "</DamageVulnerabilities>\r\n";

            //Languages
            toSave = toSave + "<Languages>\r\n";
            toSave = toSave + BuildSimpleXml(m.Languages);
            toSave = toSave + "</Languages>\r\n";

            //Conditions
            toSave = toSave + "<Conditions>\r\n";
            toSave = toSave + BuildConditionXml(m.Conditions);
            toSave = toSave + "</Conditions>\r\n";

            //Trackers
            toSave = toSave + "<Trackers>\r\n";
            toSave = toSave + BuildTrackers(m.Trackers);
            toSave = toSave + "</Trackers>\r\n";

            toSave = toSave + "</Combatant>\r\n";

            return toSave;
        }

        /// <summary>
        /// Writes the encounter's own fields, then every monster through buildMonsterXml. On load,
        /// those nested monsters become new, separate Combatant objects.
        /// </summary>
        private string buildEncounterXml(Encounter e) {
            var toSave = "";
            toSave = toSave + "<Encounter>\r\n";
            toSave = toSave + "<Name>" + e.Name.ToXmlSafe() + "</Name>\r\n";
            toSave = toSave + "<Xp>" + e.Xp + "</Xp>\r\n";
            toSave = toSave + "<Notes>" + e.Notes.ToXmlSafe() + "</Notes>\r\n";
            toSave = toSave + "<Treasure>" + e.Treasure.ToXmlSafe() + "</Treasure>\r\n";
            toSave = toSave + "<Monsters>\r\n";
            foreach (var monster in e.Monsters) {
                toSave = toSave + buildMonsterXml(monster);
            }

            toSave = toSave + "</Monsters>\r\n";
            toSave = toSave + "</Encounter>\r\n";

            return toSave;
        }

        #endregion


        #region Builders

        /// <summary>
        /// Each Score keeps Name, Value and Bonus. extractScoresFromXml rebuilds each one from
        /// these three.
        /// </summary>
        private string BuildAbilityScores(IEnumerable<AbilityScore> scores) {
            var toSave = "";
            foreach (var score in scores) {
                toSave = toSave + "<Score>\r\n";
                toSave = toSave + "<Name>" + score.Name.ToXmlSafe() + "</Name>\r\n";
                toSave = toSave + "<Value>" + score.Value + "</Value>\r\n";
                toSave = toSave + "<Bonus>" + score.Bonus + "</Bonus>\r\n";
                toSave = toSave + "</Score>\r\n";
            }
            return toSave;
        }

        /// <summary>
        /// Writes one Value element per resistance, holding its Name and Removeable flag. The flag
        /// is written as "True" or "False".
        /// </summary>
        private string BuildDamageResistances(IEnumerable<DamageResistanceBonus> resists) {
            var toSave = "";
            foreach (var item in resists) {
                toSave = toSave + "<Value>\r\n";
                toSave = toSave + "<Name>" + item.Name.ToXmlSafe() + "</Name>\r\n";
                toSave = toSave + "<Removeable>" + item.Removeable + "</Removeable>\r\n";
                toSave = toSave + "</Value>\r\n";
            }
            return toSave;
        }

        /// <summary>
        /// Plain string lists (immunities, vulnerabilities, languages) share this layout, with each
        /// string wrapped as Value/Name.
        /// </summary>
        private string BuildSimpleXml(IEnumerable<string> values) {
            var toSave = "";
            foreach (var item in values) {
                toSave = toSave + "<Value>\r\n";
                toSave = toSave + "<Name>" + item.ToXmlSafe() + "</Name>\r\n";
                toSave = toSave + "</Value>\r\n";
            }
            return toSave;
        }

        /// <summary>
        /// Writes only Name and Description. When these are read back, the missing Id and
        /// SpecialValue become 0 and an empty string.
        /// </summary>
        private string BuildTrackers(IEnumerable<BasicInformation> trackers) {
            var toSave = "";
            foreach (var item in trackers) {
                toSave = toSave + "<Value>\r\n";
                toSave = toSave + "<Name>" + item.Name.ToXmlSafe() + "</Name>\r\n";
                toSave = toSave + "<Description>" + item.Description.ToXmlSafe() + "</Description>\r\n";
                toSave = toSave + "</Value>\r\n";
            }
            return toSave;
        }

        /// <summary>
        /// Tag names differ from the property names in two places: Target is written as Targets and
        /// SaveDc as SaveDC. extractActionsFromXml reads the same tag names back.
        /// </summary>
        private string BuildActions(IEnumerable<Models.Action> actions) {
            var toSave = "";
            foreach (var action in actions) {
                toSave = toSave + "<Action>\r\n";
                toSave = toSave + "<Id>" + action.Id + "</Id>\r\n";
                toSave = toSave + "<Title>" + action.Title.ToXmlSafe() + "</Title>\r\n";
                toSave = toSave + "<SubTitle>" + action.SubTitle.ToXmlSafe() + "</SubTitle>\r\n";
                toSave = toSave + "<Recharge>" + action.Recharge + "</Recharge>\r\n";
                toSave = toSave + "<Charged>" + action.Charged + "</Charged>\r\n";
                toSave = toSave + "<ToHit>" + action.ToHit + "</ToHit>\r\n";
                toSave = toSave + "<Range>" + action.Range.ToXmlSafe() + "</Range>\r\n";
                toSave = toSave + "<Targets>" + action.Target.ToXmlSafe() + "</Targets>\r\n";
                toSave = toSave + "<Damage>" + action.Damage.ToXmlSafe() + "</Damage>\r\n";
                toSave = toSave + "<DamageType>" + action.DamageType.ToXmlSafe() + "</DamageType>\r\n";
                toSave = toSave + "<FullDescription>" + action.FullDescription.ToXmlSafe() + "</FullDescription>\r\n";
                toSave = toSave + "<SaveDC>" + action.SaveDc + "</SaveDC>\r\n";
                toSave = toSave + "<SaveAttribute>" + action.SaveAttribute.ToXmlSafe() + "</SaveAttribute>\r\n";
                toSave = toSave + "<SaveSuccess>" + action.SaveSuccess.ToXmlSafe() + "</SaveSuccess>\r\n";
                toSave = toSave + "<SaveFail>" + action.SaveFail.ToXmlSafe() + "</SaveFail>\r\n";
                toSave = toSave + "<HitType>" + action.HitType.ToXmlSafe() + "</HitType>\r\n";
                toSave = toSave + "<Script>" + action.Script.ToXmlSafe() + "</Script>\r\n";
                toSave = toSave + "<IsMagic>" + action.IsMagic + "</IsMagic>\r\n";
                toSave = toSave + "<IsHealing>" + action.IsHealing + "</IsHealing>\r\n";
                toSave = toSave + "</Action>\r\n";
            }
            return toSave;
        }

        /// <summary>
        /// Each trait keeps Id, Name, Description and SpecialValue. extractTraits reads all four
        /// back.
        /// </summary>
        private string BuildTraits(IEnumerable<BasicInformation> traits) {
            var toSave = "";
            foreach (var trait in traits) {
                toSave = toSave + "<Trait>\r\n";
                toSave = toSave + "<Id>" + trait.Id + "</Id>\r\n";
                toSave = toSave + "<Name>" + trait.Name.ToXmlSafe() + "</Name>\r\n";
                toSave = toSave + "<Description>" + trait.Description.ToXmlSafe() + "</Description>\r\n";
                toSave = toSave + "<SpecialValue>" + trait.SpecialValue.ToXmlSafe() + "</SpecialValue>\r\n";
                toSave = toSave + "</Trait>\r\n";
            }
            return toSave;
        }

        /// <summary>
        /// Each condition keeps Id, Name and Description.
        /// </summary>
        private string BuildConditionXml(IEnumerable<Condition> conditions) {
            var toSave = "";
            foreach (var condition in conditions) {
                toSave = toSave + "<Condition>\r\n";
                toSave = toSave + "<Id>" + condition.Id + "</Id>\r\n";
                toSave = toSave + "<Name>" + condition.Name.ToXmlSafe() + "</Name>\r\n";
                toSave = toSave + "<Description>" + condition.Description.ToXmlSafe() + "</Description>\r\n";
                toSave = toSave + "</Condition>\r\n";
            }
            return toSave;
        }
        #endregion


        #region Extractors

        /// <summary>
        /// A missing element arrives as null, and reading Value then throws; the catch turns that
        /// into an empty string. Any absent tag therefore reads as "".
        /// </summary>
        private string tryGetXmlStringValue(XElement xml) {
            try {
                return xml.Value;
            }
            catch (Exception) {
                return string.Empty;
            }
        }

        /// <summary>
        /// Turns a missing element, empty text, non-numeric text or a value out of int range into
        /// 0. For example, "12" gives 12, while "3.5" and "" both give 0.
        /// </summary>
        private int tryGetXmlIntValue(XElement xml) {
            try {
                return int.Parse(xml.Value);
            }
            catch (Exception) {
                return 0;
            }
        }

        /// <summary>
        /// Only the text "true", in any casing, gives true. "True" gives true; "1", "yes" or a
        /// missing element give false.
        /// </summary>
        private bool tryGetXmlBooleanValue(XElement xml) {
            try {
                return getBooleanFromText(xml.Value);
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Fills the given adventure in place and returns it. The Notes, Players, Monsters and
        /// Encounters collections are replaced with newly built ones, not merged. The root must
        /// have those four container elements, because their extractors enumerate them directly; a
        /// missing one throws to the caller.
        /// </summary>
        public Adventure ExtractDataFromXml(XDocument xml, Adventure adventure) {

            //Get adventure
            adventure.Title = tryGetXmlStringValue(xml.Root.Element("Name"));
            // Adventure-wide switches use the boolean reader, so a missing tag leaves the switch
            // false.
            adventure.LabelAZ = tryGetXmlBooleanValue(xml.Root.Element("LabelAZ"));
            adventure.LabelN = tryGetXmlBooleanValue(xml.Root.Element("LabelN"));
            adventure.GroupN = tryGetXmlBooleanValue(xml.Root.Element("GroupN"));
            adventure.RollInitiativeEachRound = tryGetXmlBooleanValue(xml.Root.Element("RollInitiativeEachRound"));
            adventure.RollSingleInitForMonster = tryGetXmlBooleanValue(xml.Root.Element("RollSingleInitForMonster"));
            adventure.UseAvgHpForMonsters = tryGetXmlBooleanValue(xml.Root.Element("UseAvgHpForMonsters"));
            adventure.ShowImagesOnMainCombatList = tryGetXmlBooleanValue(xml.Root.Element("ShowImagesOnMainCombatList"));
            
            //Notes
            adventure.Notes = ExtractNotesFromLocalXml(xml.Root.Element("Notes"));

            //Players
            adventure.Players = ExtractPlayersFromLocalXml(xml.Root.Element("Players"));

            //Monsters
            adventure.Monsters = ExtractMonstersFromLocalXml(xml.Root.Element("Monsters"));

            //Encounters
            adventure.Encounters = extractEncountersFromLocalXml(xml.Root.Element("Encounters"));


            return adventure;
        }

        /// <summary>
        /// Resolves NotesViewModel once per note, so each Note is given whatever instance the
        /// container returns.
        /// </summary>
        private ObservableCollection<Note> ExtractNotesFromLocalXml(XElement element) {
            var notes = new ObservableCollection<Note>();
            foreach (var xml in element.Elements("Note")) {
                var note = new Note(Mvx.Resolve<NotesViewModel>()) {
                    Title = tryGetXmlStringValue(xml.Element("Title")),
                    Body = tryGetXmlStringValue(xml.Element("Body")),
                    Type = tryGetXmlStringValue(xml.Element("Type"))
                };
                notes.Add(note);
            }
            return notes;
        }

        /// <summary>
        /// Builds one Combatant per Combatant element, using PlayersViewModel. A Race element must
        /// be present, and so must the Classes, Scores, Actions, DamageResistances,
        /// DamageImmunities, ConditionImmunities, DamageVulnerabilities and Languages containers,
        /// because they are enumerated without a null check. Traits and Trackers may be missing.
        /// </summary>
        public ObservableCollection<Combatant> ExtractPlayersFromLocalXml(XElement element) {
            var players = new ObservableCollection<Combatant>();


            foreach (var xml in element.Elements("Combatant")) {
                var player = new Combatant(Mvx.Resolve<PlayersViewModel>()) {
                    Name = tryGetXmlStringValue(xml.Element("Name")),
                    PlayerName = tryGetXmlStringValue(xml.Element("PlayerName")),
                    Level = tryGetXmlStringValue(xml.Element("Level")),
                    SpellAttribute = tryGetXmlStringValue(xml.Element("SpellAttribute")),
                    Alignment = tryGetXmlStringValue(xml.Element("Alignment")),
                    PassivePerception = tryGetXmlIntValue(xml.Element("PassivePerception")),
                    Race = new Race() {
                        Id = tryGetXmlIntValue(xml.Element("Race").Element("Id")),
                        Name = tryGetXmlStringValue(xml.Element("Race").Element("Name")),
                        Size = tryGetXmlStringValue(xml.Element("Race").Element("Size"))
                    }
                };
                // Starts with an empty Subrace to fill, and replaces it with null when the file
                // has no Subrace element.
                player.Subrace = new Subrace();
                //Subrace
                if (xml.Element("Subrace") != null) {
                    player.Subrace.Id = tryGetXmlIntValue(xml.Element("Subrace").Element("Id"));
                    player.Subrace.Name = tryGetXmlStringValue(xml.Element("Subrace").Element("Name"));
                    player.Subrace.HitPointBonus = tryGetXmlIntValue(xml.Element("Subrace").Element("HitPointBonus"));
                }
                else
                {
                    player.Subrace = null;
                }
                // Classes and Scores come back as List instances. Most other collections on the
                // combatant are ObservableCollection.
                player.Classes = extractClassesFromXml(xml.Element("Classes"));
                player.Scores = extractScoresFromXml(xml.Element("Scores"));

                //Health
                player.MaxHitPoints = tryGetXmlIntValue(xml.Element("MaxHitPoints"));
                player.CurrentHp = tryGetXmlIntValue(xml.Element("CurrentHp"));
                player.CurrentTempHp = tryGetXmlIntValue(xml.Element("CurrentTempHp"));
                player.ImageUrl = tryGetXmlStringValue(xml.Element("ImageUrl"));

                //Armor
                player.ArmorClass = tryGetXmlIntValue(xml.Element("ArmorClass"));

                //Players
                player.CriticalDice = tryGetXmlIntValue(xml.Element("CriticalDice"));



                // An empty or missing image path is replaced with a fixed default player image.
                if (string.IsNullOrEmpty(player.ImageUrl))
                {
                    player.ImageUrl = "http://images.adventure-tracker.example/application/5e/defaultPlayer.png";
                }

                // Passes the new combatant's Id, so every loaded Action is constructed with its
                // owner's Guid.
                player.Actions = extractActionsFromXml(xml.Element("Actions"), player.Id);
                player.Traits = extractTraits(xml.Element("Traits"));

                // Resistances are de-duplicated on load, while the plain string lists below only
                // drop empty entries.
                player.DamageResistances = extractDamageResistances(xml.Element("DamageResistances"));
                player.DamageImmunities = extractStringArray(xml.Element("DamageImmunities"));
                player.ConditionImmunities = extractStringArray(xml.Element("ConditionImmunities"));
                player.DamageVulnerabilities = extractStringArray(xml.Element("DamageVulnerabilities"));
                player.ProficiencyBonus = tryGetXmlIntValue(xml.Element("ProficiencyBonus"));
                player.InitiativeBonus = tryGetXmlIntValue(xml.Element("InitiativeBonus"));

                player.Languages = extractStringArray(xml.Element("Languages"));
                player.Speed = tryGetXmlIntValue(xml.Element("Speed"));
                player.Senses = tryGetXmlStringValue(xml.Element("Senses"));
                player.Alignment = tryGetXmlStringValue(xml.Element("Alignment"));

                player.Trackers = extractTrackers(xml.Element("Trackers"));

                players.Add(player);
            }

            return players;
        }

        /// <summary>
        /// Builds monsters with MonstersViewModel. It is used for both the top-level list and each
        /// encounter's Monsters element. Tag names follow buildMonsterXml, including MonsterSenses
        /// for Senses and MonsterSpeed for Speed.
        /// </summary>
        public ObservableCollection<Combatant> ExtractMonstersFromLocalXml(XElement element) {
            var monsters = new ObservableCollection<Combatant>();

            foreach (var xml in element.Elements("Combatant")) {
                var monster = new Combatant(Mvx.Resolve<MonstersViewModel>()) {
                    Name = tryGetXmlStringValue(xml.Element("Name")),
                    Level = tryGetXmlStringValue(xml.Element("Level")),
                    SpellDc = tryGetXmlIntValue(xml.Element("SpellDc")),
                    MonsterClass = tryGetXmlStringValue(xml.Element("MonsterClass")),
                    MonsterSize = tryGetXmlStringValue(xml.Element("MonsterSize")),
                    Senses = tryGetXmlStringValue(xml.Element("MonsterSenses")),
                    MonsterHitDie = tryGetXmlStringValue(xml.Element("MonsterHitDie")),
                    ArmorClass = tryGetXmlIntValue(xml.Element("ArmorClass")),
                    CriticalDice = tryGetXmlIntValue(xml.Element("CriticalDice")),
                    Initiative = tryGetXmlIntValue(xml.Element("Initiative")),
                    IsTurnToGo = tryGetXmlBooleanValue(xml.Element("IsTurnToGo")),
                    CombatLabel = tryGetXmlStringValue(xml.Element("CombatLabel")),
                    MaxHitPoints = tryGetXmlIntValue(xml.Element("MaxHitPoints")),
                    CurrentHp = tryGetXmlIntValue(xml.Element("CurrentHp")),
                    CurrentTempHp = tryGetXmlIntValue(xml.Element("CurrentTempHp")),
                    SpellAttribute = tryGetXmlStringValue(xml.Element("SpellAttribute")),
                    MonsterSkills = tryGetXmlStringValue(xml.Element("MonsterSkills")),
                    Alignment = tryGetXmlStringValue(xml.Element("Alignment")),
                    Speed = tryGetXmlIntValue(xml.Element("MonsterSpeed")),
                };

                monster.Xp = tryGetXmlIntValue(xml.Element("Xp"));
                monster.ImageUrl = tryGetXmlStringValue(xml.Element("ImageUrl"));
                // An empty or missing image path is replaced with a fixed default monster image.
                if (string.IsNullOrEmpty(monster.ImageUrl))
                {
                    monster.ImageUrl = "http://images.adventure-tracker.example/application/5e/defaultMonster.png";
                }

                monster.ArmorClassOverride = tryGetXmlIntValue(xml.Element("ArmorClassOverride"));
                // Same shared extractors as for players, so the same container elements are
                // required, and Traits and Trackers may again be missing.
                monster.Scores = extractScoresFromXml(xml.Element("Scores"));

                monster.Actions = extractActionsFromXml(xml.Element("Actions"), monster.Id);
                monster.Traits = extractTraits(xml.Element("Traits"));

                monster.DamageResistances = extractDamageResistances(xml.Element("DamageResistances"));
                monster.DamageImmunities = extractStringArray(xml.Element("DamageImmunities"));
                monster.ConditionImmunities = extractStringArray(xml.Element("ConditionImmunities"));
                monster.DamageVulnerabilities = extractStringArray(xml.Element("DamageVulnerabilities"));

                monster.Languages = extractStringArray(xml.Element("Languages"));
                monster.Qty = tryGetXmlIntValue(xml.Element("Qty"));
                monster.Trackers = extractTrackers(xml.Element("Trackers"));

                monsters.Add(monster);
            }

            return monsters;
        }

        /// <summary>
        /// Reads every Class element. HitDie and NumberOfSkills stay as text, while Id and Level
        /// become integers, or 0 when unreadable.
        /// </summary>
        private List<Class> extractClassesFromXml(XElement xml) {
            var values = new List<Class>();

            foreach (var element in xml.Elements("Class")) {
                var item = new Class() {
                    Id = tryGetXmlIntValue(element.Element("Id")),
                    Name = tryGetXmlStringValue(element.Element("Name")),
                    Level = tryGetXmlIntValue(element.Element("Level")),
                    HitDie = tryGetXmlStringValue(element.Element("HitDie")),
                    NumberOfSkills = tryGetXmlStringValue(element.Element("NumberOfSkills"))
                };
                values.Add(item);
            }

            return values;

        }

        /// <summary>
        /// Keeps the first entry for each name, compared case-insensitively, and skips empty names.
        /// For example, the names "Fire", "fire" and "" produce a single "Fire" entry.
        /// </summary>
        private List<DamageResistanceBonus> extractDamageResistances(XElement xml) {
            var values = new List<DamageResistanceBonus>();

            foreach (var element in xml.Elements("Value")) {
                var name = tryGetXmlStringValue(element.Element("Name"));
                var found = false;

                //Ensure unique values on this list
                foreach (var item in values) {
                    // The inner loop scans every kept entry, so the whole check costs time
                    // proportional to the square of the list length.
                    if (item.Name.ToLower() == name.ToLower())
                        found = true;
                }

                if (!string.IsNullOrEmpty(name) && !found) {
                    var value = new DamageResistanceBonus(tryGetXmlStringValue(element.Element("Name")),
                        tryGetXmlBooleanValue(element.Element("Removeable")));
                    values.Add(value);
                }
            }

            return values;
        }

        /// <summary>
        /// Skips empty names but keeps duplicates. For example, "Common", "", "Common" gives two
        /// entries.
        /// </summary>
        private List<string> extractStringArray(XElement xml) {
            var values = new List<string>();

            foreach (var element in xml.Elements("Value")) {
                var value = tryGetXmlStringValue(element.Element("Name"));
                if (!string.IsNullOrEmpty(value))
                    values.Add(value);
            }

            return values;
        }

        /// <summary>
        /// Each encounter needs a Monsters element, because ExtractMonstersFromLocalXml enumerates
        /// it without a null check.
        /// </summary>
        private ObservableCollection<Encounter> extractEncountersFromLocalXml(XElement xml) {
            var values = new ObservableCollection<Encounter>();

            foreach (var element in xml.Elements("Encounter")) {
                var encounter = new Encounter(Mvx.Resolve<EncountersViewModel>()) {
                    Name = tryGetXmlStringValue(element.Element("Name")),
                    Xp = tryGetXmlIntValue(element.Element("Xp")),
                    Notes = tryGetXmlStringValue(element.Element("Notes")),
                    Treasure = tryGetXmlStringValue(element.Element("Treasure")),
                    Monsters = ExtractMonstersFromLocalXml(element.Element("Monsters")),
                };
                values.Add(encounter);
            }

            return values;
        }

        /// <summary>
        /// Each Score element becomes an AbilityScore built from its Name, Value and Bonus. Missing
        /// numbers become 0.
        /// </summary>
        private List<AbilityScore> extractScoresFromXml(XElement xml) {
            var values = new List<AbilityScore>();

            foreach (var element in xml.Elements("Score")) {
                var value = new AbilityScore(
                    tryGetXmlStringValue(element.Element("Name")),
                    tryGetXmlIntValue(element.Element("Value")),
                    tryGetXmlIntValue(element.Element("Bonus")),
                    false);
                values.Add(value);
            }

            return values;
        }

        /// <summary>
        /// The owner's Guid is passed to each Action's constructor. Every field else comes from the
        /// tag names written by BuildActions.
        /// </summary>
        private ObservableCollection<Models.Action> extractActionsFromXml(XElement xml, Guid id) {
            var values = new ObservableCollection<Models.Action>();

            foreach (var element in xml.Elements("Action")) {
                var value = new Models.Action(id) {
                    Id = tryGetXmlIntValue(element.Element("Id")),
                    Title = tryGetXmlStringValue(element.Element("Title")),
                    SubTitle = tryGetXmlStringValue(element.Element("SubTitle")),
                    Recharge = tryGetXmlIntValue(element.Element("Recharge")),
                    Charged = tryGetXmlBooleanValue(element.Element("Charged")),
                    ToHit = tryGetXmlIntValue(element.Element("ToHit")),
                    Range = tryGetXmlStringValue(element.Element("Range")),
                    Target = tryGetXmlStringValue(element.Element("Targets")),
                    Damage = tryGetXmlStringValue(element.Element("Damage")),
                    DamageType = tryGetXmlStringValue(element.Element("DamageType")),
                    FullDescription = tryGetXmlStringValue(element.Element("FullDescription")),
                    SaveDc = tryGetXmlIntValue(element.Element("SaveDC")),
                    SaveAttribute = tryGetXmlStringValue(element.Element("SaveAttribute")),
                    SaveSuccess = tryGetXmlStringValue(element.Element("SaveSuccess")),
                    SaveFail = tryGetXmlStringValue(element.Element("SaveFail")),
                    Script = tryGetXmlStringValue(element.Element("Script")),
                    HitType = tryGetXmlStringValue(element.Element("HitType")),
                    IsMagic = tryGetXmlBooleanValue(element.Element("IsMagic"))
                };
                values.Add(value);
            }

            return values;

        }

        /// <summary>
        /// Unlike most extractors, this one accepts a missing Traits element and returns an empty
        /// collection for it.
        /// </summary>
        private ObservableCollection<BasicInformation> extractTraits(XElement xml) {
            var values = new ObservableCollection<BasicInformation>();

            if (xml == null)
                return values;

            foreach (var element in xml.Elements("Trait")) {
                var value = new BasicInformation(false) {
                    Id = tryGetXmlIntValue(element.Element("Id")),
                    Name = tryGetXmlStringValue(element.Element("Name")),
                    Description = tryGetXmlStringValue(element.Element("Description")),
                    SpecialValue = tryGetXmlStringValue(element.Element("SpecialValue"))
                };
                values.Add(value);
            }

            return values;

        }

        /// <summary>
        /// Accepts a missing Trackers element and returns an empty collection. Id and SpecialValue
        /// are read, but BuildTrackers never writes them, so they come back as 0 and an empty
        /// string.
        /// </summary>
        private ObservableCollection<BasicInformation> extractTrackers(XElement xml) {
            var values = new ObservableCollection<BasicInformation>();

            if (xml == null)
                return values;

            foreach (var element in xml.Elements("Value")) {
                var value = new BasicInformation(false) {
                    Id = tryGetXmlIntValue(element.Element("Id")),
                    Name = tryGetXmlStringValue(element.Element("Name")),
                    Description = tryGetXmlStringValue(element.Element("Description")),
                    SpecialValue = tryGetXmlStringValue(element.Element("SpecialValue"))
                };
                values.Add(value);
            }

            return values;
        }

        private bool getBooleanFromText(string text) {
            // Lower-cases the text with current-culture rules before comparing it to "true". Null
            // text throws, which tryGetXmlBooleanValue turns into false.
            return text.ToLower() == "true";
        }
        #endregion

        #region PC Controller
        /// <summary>
        /// Returns an empty string when there is no active battle. Otherwise it builds an
        /// ActiveBattle document holding the combatants marked for the projector, the encounter
        /// name, the current combatant, the current actor and the round. An adventure must be open.
        /// When a battle is active, EncounterUsed, CurrentCombatant and CurrentActor are all
        /// dereferenced.
        /// </summary>
        public string BuildXmlForProjector() {
            if (CurrentAdventure.ActiveBattle == null)
                return string.Empty;

            var toSave = "";
            // The root element carries a source attribute with the value '5E', written in single
            // quotes.
            toSave += "<ActiveBattle source='5E'>\r\n";


            //Combatants
            toSave += "<Combatants>\r\n";
            // Keeps the battle's order and skips any combatant whose SendToProjector flag is
            // false.
            foreach (var combatant in CurrentAdventure.ActiveBattle.Combatants) {
                //Only show those the player wants to show
                if (combatant.SendToProjector)
                    toSave += buildCombatantXmlForProjector(combatant);
            }
            toSave += "</Combatants>\r\n";

            //Encounter Name for <Encounter Used>
            toSave = toSave + "<EncounterUsed>" + CurrentAdventure.ActiveBattle.EncounterUsed.Name.ToXmlSafe() + "</EncounterUsed>\r\n";

            //Current Combatant Code for <Current Combatant>
            toSave = toSave + "<CurrentCombatant>" + CurrentAdventure.ActiveBattle.CurrentCombatant.Name.ToXmlSafe() + "</CurrentCombatant>\r\n";

            //Current Actor In RolLing Combattant Code for <Current Actor>
            toSave = toSave + "<CurrentActor>" + CurrentAdventure.ActiveBattle.CurrentActor.Name.ToXmlSafe() + "</CurrentActor>\r\n";

            //Round Code for <RoundInfo>
            toSave = toSave + "<RoundInfo>" + CurrentAdventure.ActiveBattle.Round + "</RoundInfo>\r\n";
            toSave += "</ActiveBattle>\r\n";
            return toSave;
        }
        #endregion

        /// <summary>
        /// The check ignores case, because list titles come from upper-cased file names and Save
        /// writes "my quest" to MY QUEST.5EA.
        /// </summary>
        public bool CanCreate(string adventureName) {
            // Rebuilds the list from disk on every call instead of reading the view model, so a
            // file counts even if it was never added to the shown list. For example, "goblin cave"
            // is refused when GOBLIN CAVE.5EA exists.
            foreach (var adventure in GetAdventures()) {
                if (string.Equals(adventure.Title, adventureName, StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        public void AddPlayer(Combatant player) {
            // Like the other add and delete helpers, this changes only the in-memory adventure
            // until the next save.
            CurrentAdventure.Players.Add(player);
        }

        public void AddMonster(Combatant monster) {
            CurrentAdventure.Monsters.Add(monster);
        }

        public void AddEncounter(Encounter encounter) {
            CurrentAdventure.Encounters.Add(encounter);
        }

        public void DeleteNote(Note note) {
            CurrentAdventure.Notes.Remove(note);
        }

        /// <summary>
        /// Pushes the current projector XML to the web session, but only when a session has been
        /// created for the open adventure. A failed update is shown as a toast with the helper's
        /// message. Being async void, the method cannot be awaited by callers.
        /// </summary>
        public async void UpdateWebSession() {

            if (CurrentAdventure.ProjectorSessionIsCreated) {
                var service = new WebViewHelper();
                var result =
                    await service.UpdateSession(CurrentAdventure.ProjectedSessionName, BuildXmlForProjector());
                if (!result.Succeeded) {
                    var alertService = Mvx.Resolve<IAlertService>();
                    alertService.ShowToast(result.Message);
                }

            }

        }
    }
}
