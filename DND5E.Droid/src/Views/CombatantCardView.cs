/*
 * Loads the combatant card layout as a landscape, title-less screen and makes this activity the
 * alert service's current context; setup exceptions are reported through the alert service.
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
    public class CombatantCardView : MvxActivity
    {
        IAlertService _alertService;


        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                RequestWindowFeature(WindowFeatures.NoTitle);

                SetContentView(Resource.Layout.CombatantCardView);

                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;
            }
            catch (Exception e)
            {
                // A fresh resolve, since _alertService is still unset if the failure came before
                // it was assigned.
                Mvx.Resolve<IAlertService>().ReportError(e.Message, e.StackTrace);
            }
        }
    }
}
