/*
 * Binds adventure settings and a GameSync session to an options view. Every setting property reads
 * and writes the adventure that the AdventureController singleton currently holds, and raises its
 * own change notification. The labelling flags depend on each other: alphabetic and numeric labels
 * exclude each other, and grouping by number requires numeric labels. The create and delete
 * commands call WebViewHelper, record the outcome on the adventure only on success, and always
 * toast the returned message. EnsureDataIsCurrent refreshes every binding.
 */
using System;
using DND5E.Core.Controllers;
using DND5E.Core.Helpers;
using DND5E.Core.Models;
using DND5E.Core.ViewModels;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Options
{
    public class OptionsViewModel : ViewModelBase
    {
        Models.Adventure _currentAdventure;
        private System.Windows.Input.ICommand _createSessionCommand;
        private System.Windows.Input.ICommand _deleteSessionCommand;
        private string _sessionName;
        private string _activeSession;

        public System.Windows.Input.ICommand CreateSessionCommand
        {
            get
            {
                // The command is created once on first read and reused after that.
                _createSessionCommand = _createSessionCommand ?? new MvxCommand(createSession);
                return _createSessionCommand;
            }
        }

        /// <summary>
        /// An adventure that already has a session is rejected before any request is sent.
        /// </summary>
        private async void createSession()
        {
            if (CurrentAdventure.ProjectorSessionIsCreated)
            {
	            AlertService.ShowToast("GameSync Session Already Created!");
                return;
            }

            var helper = new WebViewHelper();
            var result = await helper.CreateSession(GameSyncSessionName);

            // On failure the adventure is left unchanged, and only the result message is shown.
            if (result.Succeeded)
            {
                AdventureController.GetInstance().CurrentAdventure.ProjectorSessionIsCreated = true;
                AdventureController.GetInstance().CurrentAdventure.ProjectedSessionName = GameSyncSessionName;
                ActiveSessionName = GameSyncSessionName;
            }

            AlertService.ShowToast(result.Message);
        }

        public System.Windows.Input.ICommand RemoveSessionCommand
        {
            get
            {
                _deleteSessionCommand = _deleteSessionCommand ?? new MvxCommand(deleteSession);
                return _deleteSessionCommand;
            }
        }

        /// <summary>
        /// Deletion uses the name stored on the adventure, not GameSyncSessionName. On success, the
        /// flag and all three names are cleared.
        /// </summary>
        private async void deleteSession()
        {
            if (AdventureController.GetInstance().CurrentAdventure.ProjectorSessionIsCreated)
            {
                var helper = new WebViewHelper();
                var result = await helper.DeleteSession(AdventureController.GetInstance().CurrentAdventure.ProjectedSessionName);

                if (result.Succeeded)
                {
                    AdventureController.GetInstance().CurrentAdventure.ProjectorSessionIsCreated = false;
                    AdventureController.GetInstance().CurrentAdventure.ProjectedSessionName = string.Empty;
                    ActiveSessionName = string.Empty;
                    GameSyncSessionName = string.Empty;
                }

                AlertService.ShowToast(result.Message);
            }
            else
            {
	            AlertService.ShowToast("GameSync Session has not been created!");
            }
        }

	    public new string Title { get { return "Options"; } }

        public string AdventureName
        {
            get { return CurrentAdventure.Title; }
        }

        /// <summary>
        /// The getter always reads from the controller, so assigning this property mainly serves to
        /// raise the AdventureName change.
        /// </summary>
        public Models.Adventure CurrentAdventure
        {
            get
            { return AdventureController.GetInstance().CurrentAdventure; }
            set
            {
                _currentAdventure = value;
                RaisePropertyChanged(() => AdventureName);
            }
        }

        /// <summary>
        /// Getters return false when no adventure is loaded. Setters assume an adventure exists.
        /// </summary>
        public bool LabelByAlpha
        {
            get { return CurrentAdventure != null && CurrentAdventure.LabelAZ; }

            set
            {
                CurrentAdventure.LabelAZ = value;

                // Turning this on clears LabelByNumber, which in turn clears LabelByNumberByGroup.
                // Turning it off changes nothing else, so the two setters do not recurse into each
                // other.
                if (value)
                    LabelByNumber = false;

                RaisePropertyChanged(() => LabelByAlpha);
            }
        }

        public bool LabelByNumber
        {
            get { return CurrentAdventure != null && CurrentAdventure.LabelN; }

            set
            {
                CurrentAdventure.LabelN = value;

                // Turning numeric labels on clears alphabetic labels. Turning them off also clears
                // grouping, because grouping depends on numeric labels.
                if (value)
                    LabelByAlpha = false;

                if (!value)
                    LabelByNumberByGroup = false;

                RaisePropertyChanged(() => LabelByNumber);
            }
        }

        public bool LabelByNumberByGroup
        {
            get { return CurrentAdventure != null && CurrentAdventure.GroupN; }

            set
            {
                // A request to enable grouping is forced to false while numeric labels are off.
                // For example, setting true with LabelByNumber false stores false.
                if (!LabelByNumber)
                    value = false;

                CurrentAdventure.GroupN = value;

                RaisePropertyChanged(() => LabelByNumberByGroup);
            }
        }

        public bool MonsterInitByGroup
        {
            get { return CurrentAdventure != null && CurrentAdventure.RollSingleInitForMonster; }
            set
            {
                CurrentAdventure.RollSingleInitForMonster = value;

                RaisePropertyChanged(() => MonsterInitByGroup);
            }
        }

        public bool UseAverageHitPointsForMonsters
        {
            get { return CurrentAdventure != null && CurrentAdventure.UseAvgHpForMonsters; }

            set
            {
                CurrentAdventure.UseAvgHpForMonsters = value;

                RaisePropertyChanged(() => UseAverageHitPointsForMonsters);
            }
        }

        public bool RollInitiativeEachRound
        {
            get { return CurrentAdventure != null && CurrentAdventure.RollInitiativeEachRound; }

            set
            {
                CurrentAdventure.RollInitiativeEachRound = value;

                RaisePropertyChanged(() => RollInitiativeEachRound);
            }
        }

        public bool ShowImagesOnMainCombatList
        {
            get { return CurrentAdventure != null && CurrentAdventure.ShowImagesOnMainCombatList; }

            set
            {
                CurrentAdventure.ShowImagesOnMainCombatList = value;

                RaisePropertyChanged(() => ShowImagesOnMainCombatList);
            }
        }

        public string GameSyncSessionName
        {
            get { return _sessionName; }

            set
            {
                _sessionName = value;
                RaisePropertyChanged(() => GameSyncSessionName);
            }
        }

        /// <summary>
        /// The backing field only records whether a session is active. The displayed text is
        /// rebuilt from the adventure's ProjectedSessionName.
        /// </summary>
        public string ActiveSessionName
        {
            get
            {
                if (!string.IsNullOrEmpty(_activeSession))
                {
                    return $"Active Session = {CurrentAdventure.ProjectedSessionName}";
                }

                return string.Empty;
            }

            set
            {
                // A null or empty value is stored as it is. Any other value is stored with the
                // prefix, so "Alpha" becomes "Active Session = Alpha".
                _activeSession = string.IsNullOrEmpty(value) ? value : $"Active Session = {value}";
                RaisePropertyChanged(() => ActiveSessionName);
            }
        }

        /// <summary>
        /// Self-assignment raises AdventureName. RaiseAllPropertiesChanged then asks bindings to
        /// re-read every property from the current adventure.
        /// </summary>
        public void EnsureDataIsCurrent()
        {
            if (CurrentAdventure == null)
                return;
            
            CurrentAdventure = CurrentAdventure;

            RaiseAllPropertiesChanged();
        }
    }
}
