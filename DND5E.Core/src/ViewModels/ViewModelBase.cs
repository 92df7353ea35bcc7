/*
 * Base view model that adds typed navigation, a command that shows MainViewModel, a virtual Close
 * and an alert service.
 */
using System.Windows.Input;
using MvvmCross.Core.ViewModels;

using DND5E.Core.Services;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels
{
    public class ViewModelBase : MvxViewModel
    {
        public void NavigateTo<TViewModel>() where TViewModel : IMvxViewModel
        {
            ShowViewModel<TViewModel>();
        }

        /// <summary>
        /// Resolved from the MvvmCross container as each view model is built, so IAlertService must
        /// be registered before any view model is created.
        /// </summary>
        public IAlertService AlertService = Mvx.Resolve<IAlertService>();

        public ICommand ShowMainView
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<MainViewModel>());
            }
        }

        public virtual void Close()
        {
            base.Close(this);
        }
    }
}
