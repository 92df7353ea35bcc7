/*
 * Loads the player initiative layout as a landscape, title-less screen, then makes this activity
 * the alert service's current context. Any setup exception goes to the alert service's error
 * report.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using DND5E.Core.Services;
using MvvmCross.Platform;
using MvvmCross.Droid.Views;
using DND5E.Droid.Services;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for Combatant", ScreenOrientation = ScreenOrientation.Landscape)]
    public class SetPlayerInitiativeView : MvxActivity
    {
        IAlertService _alertService;


        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                // Requested before SetContentView, as Android requires for the no-title feature to
                // take effect.
                RequestWindowFeature(WindowFeatures.NoTitle);

                SetContentView(Resource.Layout.SetPlayerInitiativeView);
                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;
            }
            catch (Exception e)
            {
                // The service is resolved afresh because setup may have failed before
                // _alertService was assigned.
                Mvx.Resolve<IAlertService>().ReportError(e.Message, e.StackTrace);
            }
        }
    }
}
