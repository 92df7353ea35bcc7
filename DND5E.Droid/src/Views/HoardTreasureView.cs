/*
 * Creates the hoard treasure screen, hiding the title bar, loading its layout and making this
 * activity the one alerts are shown over. Setup errors go to the alert service.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using DND5E.Core.Services;
using DND5E.Droid.Services;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;

namespace DND5E.Droid.Views
{
    /// <summary>
    /// Hoard treasure screen. Alerts show over this activity, and setup errors are reported through
    /// the alert service.
    /// </summary>
    [Activity(Label = "View for HoardTreasureView", ScreenOrientation = ScreenOrientation.Portrait)]
    class HoardTreasureView : MvxActivity
    {
        private IAlertService _alertService;

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);
                RequestWindowFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.HoardTreasureView);

                // MainView registers this service as a lazy singleton, so this returns the same
                // shared instance that the other screens resolve.
                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }
    }
}
