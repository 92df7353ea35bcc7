/*
 * Rolls the treasure one creature carries for a chosen challenge-rating band. The constructor
 * preselects the first band. RollCommand checks the selection, takes the band's lowest rating from
 * its text and passes both the number and the band text to rollTreasure. rollTreasure asks the
 * data service for one treasure and shows its string form in Result. Title and rollTreasure are
 * virtual, so a subclass can reuse this flow with other wording or another lookup.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DND5E.Core.Services;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels.Tools
{
    public class IndividualTreasureViewModel : ViewModelBase
    {
        private string _selectedChallenge;
        private string _result;

        public IndividualTreasureViewModel()
        {
            // The Challenges property initializer runs before the constructor body, so index 0 is
            // already "0-4".
            SelectedChallenge = Challenges[0];
        }

        public virtual string Title => "Individual Treasure";

        public ICommand Close => new MvxCommand(() => Close(this));

        /// <summary>
        /// The challenge rating bands of the treasure tables.
        /// </summary>
        public List<string> Challenges { get; } = new List<string> { "0-4", "5-10", "11-16", "17+" };

        public string SelectedChallenge
        {
            get { return _selectedChallenge; }
            set
            {
                _selectedChallenge = value;
                RaisePropertyChanged(() => SelectedChallenge);
            }
        }

        public string Result
        {
            get { return _result; }
            private set
            {
                _result = value;
                RaisePropertyChanged(() => Result);
            }
        }

        /// <summary>
        /// The tables are keyed by the band's lowest challenge rating: "11-16" is 11, "17+" is 17.
        /// </summary>
        public ICommand RollCommand => new MvxCommand(() =>
        {
            // Catches a null selection or text that is not one of the listed bands before it is
            // parsed.
            if (!Challenges.Contains(SelectedChallenge))
            {
                AlertService.ShowToast("ERROR: Choose a challenge rating.");
                return;
            }
            // "0-4" has no "+" to trim, splits on "-" into "0" and "4", and gives 0. "17+" loses
            // its "+", does not split, and gives 17.
            var challengeLevel = int.Parse(SelectedChallenge.TrimEnd('+').Split('-')[0]);
            Result = rollTreasure(challengeLevel, SelectedChallenge);
        });

        protected virtual string rollTreasure(int challengeLevel, string cr)
        {
            // Resolves the data service from the Mvx container on every roll instead of keeping a
            // reference.
            return Mvx.Resolve<IDataService>().GetSingleTreasure(challengeLevel, cr).ToString();
        }
    }
}
