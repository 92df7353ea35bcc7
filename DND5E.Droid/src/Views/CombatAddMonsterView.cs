/*
 * Creates the add-monster activity in a fixed order: base setup, a title-less window, layout
 * inflation, then making this activity the alert service's current context. Failures in that
 * sequence go to the alert service instead of crashing the activity.
 */
using System;
using Android.App;
using Android.Content.PM;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using DND5E.Core.Services;
using DND5E.Droid.Services;

namespace DND5E.Droid.Views
{

    /// <summary>
    /// Screen for adding a monster to a combat; all behaviour comes from its layout and bound view
    /// model.
    /// </summary>
    [Activity(Label = "View for Combat Add Monster", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CombatAddMonsterView : MvxActivity
    {
        IAlertService _alertService;
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
                this.SetContentView(Resource.Layout.CombatAddMonsterView);

                _alertService = Mvx.Resolve<IAlertService>();
                // This context is static and shared, so alerts appear on whichever screen set it
                // last.
                DND5E.Droid.Services.AlertService.CurrentContext = this;
            }
            catch (Exception ex)
            {
                // Resolved again, since _alertService may still be unset when the failure happens.
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }
    }
}
