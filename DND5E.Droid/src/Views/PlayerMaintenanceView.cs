/*
 * Builds the player maintenance screen with the title bar off, its layout loaded and alerts routed
 * to this activity. Any failure in those steps is handed to the alert service.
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
    /// Player maintenance screen. Alerts show over this activity, and setup errors are reported
    /// through the alert service.
    /// </summary>
    [Activity(Label = "Player Maintenance", ScreenOrientation = ScreenOrientation.Portrait)]
    class PlayerMaintenanceView : MvxActivity
    {
        private IAlertService _alertService;

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);
                RequestWindowFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.PlayerMaintenanceView);

                _alertService = Mvx.Resolve<IAlertService>();
                // This is set only in OnCreate, not in OnResume, so returning here from another
                // screen leaves alerts on whichever activity last set the static context.
                AlertService.CurrentContext = this;
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }
    }
}
