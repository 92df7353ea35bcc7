/*
 * Shows a fixed notice that some features need the full version, listing them in Message, and
 * offers a Close command that closes this view model.
 */
using System.Windows.Input;

using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels
{
    public class FreewareViewModel : ViewModelBase
    {
        /// <summary>
        /// A new MvxCommand is built on each read, and executing it runs CloseWindow.
        /// </summary>
        public ICommand Close
        {
            get
            {
                return new MvxCommand(CloseWindow);
            }
        }
           
        public string Title
        {
            get { return "Feature Unavailable"; }
        }

        public string Message
        {
            get { return "Please upgrade to the full version of DM Minion 5E and get all these great features:\r\n Create Custom Monsters\r\n Add Monsters above level 3\r\n Run Encounters with monsters above level 3"; }
        }

        private void CloseWindow()
        {
            Close(this);
        }

    }
}
