/*
 * Opens the screen for taking a monster from another adventure: base creation, a title-less
 * window, the layout, and this activity as the shared alert context, in that order. Exceptions
 * thrown during this setup are caught and reported through the alert service.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using DND5E.Core.Services;
using DND5E.Droid.Services;

namespace DND5E.Droid.Views
{

    /// <summary>
    /// Screen for adding a monster from another adventure; behaviour is in its layout and view
    /// model.
    /// </summary>
    [Activity(Label = "Add Monster From Another Adventure", ScreenOrientation = ScreenOrientation.Portrait)]
    internal class MonsterFromOtherAdventureView : MvxActivity
    {
        IAlertService _alertService;
        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
                this.SetContentView(Resource.Layout.MonsterFromOtherAdventureView);

                _alertService = Mvx.Resolve<IAlertService>();
                // Replaces whichever screen held the shared alert context before, so alerts now
                // appear here.
                AlertService.CurrentContext = this;
            }
            catch (Exception ex)
            {
                // Uses a fresh resolve because the exception can occur before _alertService is
                // assigned.
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }
    }
}
