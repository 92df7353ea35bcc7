/*
 * Shows the weapon-selection layout without a title bar and registers this activity as
 * AlertService.CurrentContext. Exceptions thrown while creating are passed to
 * IAlertService.ReportError instead of propagating.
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
    [Activity(Label = "Select Weapons", ScreenOrientation = ScreenOrientation.Portrait)]
    class ActionFromWeaponView : MvxActivity
    {
        private IAlertService _alertService;

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                // Must precede SetContentView, because Android rejects window features requested
                // after content is set.
                RequestWindowFeature(WindowFeatures.NoTitle);
                base.OnCreate(bundle);

                SetContentView(Resource.Layout.ActionFromWeaponView);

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
