/*
 * Builds the create-adventure activity by running base setup, removing the title bar, inflating
 * the layout, and registering this activity as the alert context. Exceptions in any of these steps
 * are reported through the alert service, not thrown.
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
    /// Screen for creating an adventure; behaviour is in its layout and bound view model.
    /// </summary>
    [Activity(Label = "Add a New Adventure", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateAdventureView : MvxActivity
    {
        IAlertService _alertService;
        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                // Window features have to be requested before SetContentView, or Android rejects
                // the request.
                RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
                this.SetContentView(Resource.Layout.CreateAdventureView);

                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;
            }
            catch (Exception ex)
            {
                // A fresh resolve covers failures that happen before _alertService is assigned.
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }
    }
}
