/*
 * Loads the CombatDamageHealingView layout as a landscape, title-less screen and makes this
 * activity the alert service's current context; nothing else is wired in code.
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
    [Activity(Label = "View for Combat Configure Combatants", ScreenOrientation = ScreenOrientation.Landscape)]
    public class CombatDamageHealingView : MvxActivity
    {
        IAlertService _alertService;


        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                RequestWindowFeature(WindowFeatures.NoTitle);

                SetContentView(Resource.Layout.CombatDamageHealingView);

                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;
            }
            catch (Exception e)
            {
                // The service is resolved again because a failure can happen before _alertService
                // is set, and the error is reported instead of thrown.
                Mvx.Resolve<IAlertService>().ReportError(e.Message, e.StackTrace);
            }
        }
    }
}
