/*
 * Rolls a typed dice expression and keeps a history of the results. roll removes spaces from the
 * text and lowercases it, then rejects empty input and hands the rest to Dice.RollDiceExpression.
 * It treats a result whose expression differs from the input as unreadable. On success it sets
 * Total, builds ResultText and adds that text to the top of Rolls. Errors only show a toast, so
 * the previous result stays on screen.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DND5E.Core.Models;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Tools
{
    public class DiceRollerViewModel : ViewModelBase
    {
        private string _expression;
        private int _total;
        private string _resultText;

        public DiceRollerViewModel()
        {
            Rolls = new ObservableCollection<string>();
        }

        public string Title => "Dice Roller";

        public ICommand Close => new MvxCommand(() => Close(this));

        /// <summary>
        /// The command is rebuilt on each read of the property; every instance runs the same roll
        /// method.
        /// </summary>
        public ICommand RollCommand => new MvxCommand(roll);

        /// <summary>
        /// What to roll, e.g. "2d6+3".
        /// </summary>
        public string Expression
        {
            get { return _expression; }
            set
            {
                _expression = value;
                RaisePropertyChanged(() => Expression);
            }
        }

        public int Total
        {
            get { return _total; }
            private set
            {
                _total = value;
                RaisePropertyChanged(() => Total);
            }
        }

        /// <summary>
        /// e.g. "2d6+3 = 4+2+3 = 9"; the dice are left out when there are too many to show.
        /// </summary>
        public string ResultText
        {
            get { return _resultText; }
            private set
            {
                _resultText = value;
                RaisePropertyChanged(() => ResultText);
            }
        }

        /// <summary>
        /// Earlier results, newest first.
        /// </summary>
        public ObservableCollection<string> Rolls { get; private set; }

        private void roll()
        {
            // Null becomes empty, and "2D6 + 3" becomes "2d6+3". Only space characters are
            // removed, so tabs stay in and make the expression unreadable.
            var expression = (Expression ?? string.Empty).Replace(" ", string.Empty).ToLowerInvariant();
            if (expression.Length == 0)
            {
                AlertService.ShowToast("ERROR: Dice expression cannot be empty.");
                return;
            }
            var result = Dice.RollDiceExpression(expression);
            // An expression that cannot be read comes back as a roll of "1d1".
            if (result.Expression != expression)
            {
                // The message shows the text as typed, not the cleaned form that was compared.
                AlertService.ShowToast(string.Format("ERROR: {0} is not a dice expression such as 2d6+3.", Expression));
                return;
            }
            // An empty ResultString drops the middle part, leaving just the expression and the
            // total, such as "2d6+3 = 9".
            var dice = result.ResultString;
            // Total is set first because ResultText reads it back.
            Total = result.Total;
            ResultText = dice.Length > 0
                ? string.Format("{0} = {1} = {2}", expression, dice, Total)
                : string.Format("{0} = {1}", expression, Total);
            // Inserting at index 0 keeps the newest result first. The history is never trimmed.
            Rolls.Insert(0, ResultText);
        }
    }
}
