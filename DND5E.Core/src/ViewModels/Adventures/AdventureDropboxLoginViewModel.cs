/*
 * View model for the Dropbox authentication screen. It takes its Dropbox and alert services
 * through constructor injection and exposes a fixed title.
 */
using DND5E.Core.Services;


namespace DND5E.Core.ViewModels.Adventures
{
    public class AdventureDropboxLoginViewModel : ViewModelBase
    {
        private readonly IDropboxService _dropboxService;
        private readonly IAlertService _alertService;


        public AdventureDropboxLoginViewModel(IDropboxService dropboxService, IAlertService alertService)
        {
            _dropboxService = dropboxService;
            _alertService = alertService;
        }

        public string Title
        {
            get { return "Dropbox Authentication"; }
        }
    }
}
