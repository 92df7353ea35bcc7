/*
 * Shows the options layout and registers this activity as AlertService.CurrentContext both when
 * created and on every resume. Creation errors are reported through IAlertService.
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
using Button = Android.Widget.Button;
using EditText = Android.Widget.EditText;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for OptionsViewModel", ScreenOrientation = ScreenOrientation.Portrait)]
    class OptionsView : MvxActivity 
    {
        private IAlertService _alertService;

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);
                RequestWindowFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.OptionsView);

                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Shows the open adventure's options each time the screen returns to the front.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // Set again because any other view created in the meantime overwrites this shared
            // static in its own OnCreate.
            AlertService.CurrentContext = this;
            ((DND5E.Core.ViewModels.Options.OptionsViewModel)ViewModel).EnsureDataIsCurrent();
        }
    }
}
