/*
 * Loads the combat options list layout as a landscape, title-less screen and makes this activity
 * the alert service's current context. Any setup exception is reported through that service.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using DND5E.Core;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Combat;
using DND5E.Droid.Services;
using MvvmCross.Platform;
using MvvmCross.Droid.Views;
using Android.Views;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Core.ViewModels;

namespace DND5E.Droid.Views
{
    [Activity(Label = "Combat Options List", ScreenOrientation = ScreenOrientation.Landscape)]
    public class CombatOptionsListView : MvxActivity
    {
        IAlertService _alertService;

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                // The window feature is requested here before base.OnCreate, and so also before
                // SetContentView, which Android requires for the feature to take effect.
                RequestWindowFeature(WindowFeatures.NoTitle);
                base.OnCreate(bundle);

                SetContentView(Resource.Layout.CombatOptionsList);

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
