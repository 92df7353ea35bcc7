/*
 * Traits maintenance screen: creation hides the title bar, inflates its layout and makes this
 * activity the static alert context. Any exception during creation is shown through a freshly
 * resolved IAlertService.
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

    [Activity(Label = "Traits List", ScreenOrientation = ScreenOrientation.Portrait)]
    internal class TraitMaintenanceView : MvxActivity
    {
        IAlertService _alertService;
        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                // Placed before base.OnCreate; it only has to come before SetContentView.
                RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
                base.OnCreate(bundle);
                this.SetContentView(Resource.Layout.TraitMaintenanceView);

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
