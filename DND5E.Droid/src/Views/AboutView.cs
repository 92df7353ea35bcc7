/*
 * Shows the About layout and points the shared static AlertService.CurrentContext at this activity
 * once it is created. Any exception during creation is reported through IAlertService rather than
 * allowed to escape.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using DND5E.Core.Services;
using DND5E.Droid.Services;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;

namespace DND5E.Droid.Views
{
    [Activity(Label = "About Obsalin Software", ScreenOrientation = ScreenOrientation.Portrait)]
    class AboutView : MvxActivity
    {
        private IAlertService _alertService;

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);
                SetContentView(Resource.Layout.AboutView);
                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;
            }
            catch (Exception ex)
            {
                // Resolves the service afresh, because _alertService is not yet assigned if the
                // failure happened before that line.
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }
    }
}
