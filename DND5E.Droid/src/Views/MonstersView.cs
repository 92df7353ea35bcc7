/*
 * Monsters screen activity: it inflates its layout with no title bar, resolves the alert service
 * and makes itself the alert context, then asks MonstersViewModel to refresh its data on each
 * resume. Errors during creation or resume are reported as a message and stack trace rather than
 * thrown.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Monsters;
using DND5E.Droid.Services;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for MonstersViewModel", ScreenOrientation = ScreenOrientation.Portrait)]
    internal class MonstersView : MvxActivity
    {
        IAlertService _alertService;
        protected MonstersViewModel MonstersViewModel
        {
            get { return (this.ViewModel as MonstersViewModel); }
        }

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                // Requested after base.OnCreate but before SetContentView, which is the order
                // Android requires.
                this.RequestWindowFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.MonstersView);

                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }

        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // The cast in MonstersViewModel yields null for any other view model type; the
                // resulting exception is reported by the catch below.
                MonstersViewModel.EnsureDataIsCurrent();
                AlertService.CurrentContext = this;
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }
    }
}
