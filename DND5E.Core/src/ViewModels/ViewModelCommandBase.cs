using System;
using System.Windows.Input;
using DND5E.Core.Services;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels
{
    /// <summary>
    /// Base for the save commands: the view model that owns the command is set as Model before it
    /// runs, and the alert service is resolved like ViewModelBase's.
    /// </summary>
    public abstract class ViewModelCommandBase<T> : ICommand
    {
        public T Model { get; set; }

        public IAlertService AlertService = Mvx.Resolve<IAlertService>();

        public event EventHandler CanExecuteChanged;

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);
    }
}
