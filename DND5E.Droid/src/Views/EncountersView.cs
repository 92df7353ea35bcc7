/*
 * Shows the encounters screen without a title bar and asks its view model to bring its data up to
 * date whenever the activity comes back to the foreground. Creation and resume both make this
 * activity the static alert context. Exceptions in either are caught and shown through
 * IAlertService.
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
using DND5E.Core.ViewModels.Encounters;
using DND5E.Droid.Services;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for EncountersViewModel", ScreenOrientation = ScreenOrientation.Portrait)]
    internal class EncountersView : MvxActivity
    {
        IAlertService _alertService;
        protected EncountersViewModel EncountersViewModel
        {
            get { return (this.ViewModel as EncountersViewModel); }
        }

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                this.RequestWindowFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.EncountersView);

                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;
            }
            catch (Exception ex)
            {
                // A fresh resolve works even when the failure happened before _alertService was
                // assigned.
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }

        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // Runs on every resume, including the one that directly follows OnCreate.
                EncountersViewModel.EnsureDataIsCurrent();
                AlertService.CurrentContext = this;
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }
    }
}
