/*
 * Uploads a listed adventure's local file to Dropbox and reports the outcome in a toast.
 */
using DND5E.Core.Services;
using MvvmCross.Core.ViewModels;
using System;

namespace DND5E.Core.ViewModels.Adventures.Commands
{
    /// <summary>
    /// Command to Upload an Adventure to Dropbox
    /// </summary>
    public class UploadAdventureCommand : ViewModelCommandBase<AdventureListItem>
    {
        private readonly IAlertService _alertService;
        private readonly IDropboxService _dropboxService;

        public UploadAdventureCommand(IAlertService alertService, IDropboxService dropboxService)
        {
            _alertService = alertService;
            _dropboxService = dropboxService;
        }

        public override bool CanExecute(object parameter)
        {
            // Enabled only while the Dropbox service reports a linked account.
            return _dropboxService.IsLinked();
        }

        public override void Execute(object parameter)
        {
            // The upload starts without being awaited, so Execute returns before the file is sent
            // and the toast appears later.
            doUpload();
        }

        private async void doUpload()
        {
            // Passes the row's LocalPath and Title to the service; a false result shows the error
            // toast.
            bool result = await _dropboxService.UploadFile(Model.LocalPath, Model.Title);
            _alertService.ShowToast(result ? "Adventure uploaded to dropbox!" : "ERROR: Adventure was not uploaded!");
        }
    }
}
