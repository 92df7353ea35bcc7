/*
 * Hosts the adventures screen: creation inflates a title-less layout, points the shared alert and
 * Dropbox contexts at this activity, calls AndroidPlaystoreAudit.Instance.Run with it, and
 * registers the view model when a stored access token exists. Each resume re-points the alert
 * context, finishes authentication if a Dropbox client exists, then reloads adventures. Errors in
 * either step are reported through IAlertService rather than thrown.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Adventures;
using DND5E.Droid.Services;
using AuditApp.Android;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for AdventuresViewModel", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AdventuresView : MvxActivity
    {
        private Button _loginButton;

        IAlertService _alertService;
        protected AdventuresViewModel AdventuresViewModel
        {
            get { return (ViewModel as AdventuresViewModel); }
        }

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);



                // Must run before SetContentView, because Android rejects window feature requests
                // once content has been added.
                RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.AdventuresView);

                _alertService = Mvx.Resolve<IAlertService>();
                // CurrentContext is static, so whichever activity set it last receives alerts;
                // OnResume sets it again when this screen returns.
                DND5E.Droid.Services.AlertService.CurrentContext = this;

                DropboxService.CurrentContext = this;
                AndroidPlaystoreAudit.Instance.Run(this);

                _loginButton = FindViewById<Button>(Resource.Id.adventuresViewLoginButton);

                var accessToken = ApplicationSettings.GetAppSettingsFile("dropboxAccessToken");
                // A null or empty stored token skips registration.
                if (!string.IsNullOrEmpty(accessToken))
                    AdventuresViewModel.RegisterWithAccessToken(accessToken);
            }
            catch (Exception ex)
            {
                // Resolved fresh instead of read from _alertService, which is still unset if the
                // failure came before its assignment.
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }

        protected override void OnResume()
        {
            try
            {
                base.OnResume();

                _alertService = Mvx.Resolve<IAlertService>();
                DND5E.Droid.Services.AlertService.CurrentContext = this;

                // Authentication is finished only when the Dropbox client exists; adventures are
                // loaded on every resume either way.
                if (DropboxService.Dropbox != null)
                    AdventuresViewModel.FinishAuthentication();

                AdventuresViewModel.LoadAdventures();
            }
            catch (Exception ex)
            {
                _alertService.ReportError(ex.Message, ex.StackTrace);
            }
        }
    }
}
