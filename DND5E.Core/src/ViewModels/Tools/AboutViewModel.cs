/*
 * Backs the About screen, with a fixed title and a command that closes it.
 */
using System.Windows.Input;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.ViewModels.Tools
{
    public class AboutViewModel : ViewModelBase
    {
        public string Title => "About";

        public ICommand Close => new MvxCommand(() => Close(this));
    }
}
