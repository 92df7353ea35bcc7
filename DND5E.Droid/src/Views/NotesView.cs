/*
 * Notes screen activity: it hides its title bar, makes itself the alert context on creation and on
 * resume, and refreshes the notes data each time it returns to the foreground.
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
using DND5E.Core.ViewModels.Notes;
using DND5E.Droid.Services;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for NotesViewModel", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NotesView : MvxActivity
    {
        IAlertService _alertService;
        protected NotesViewModel NotesViewModel
        {
            get { return (this.ViewModel as NotesViewModel); }
        }

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);
                this.RequestWindowFeature(WindowFeatures.NoTitle);
                this.SetContentView(Resource.Layout.NotesView);
                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Unlike OnCreate, nothing here is wrapped in try, so an exception from
        /// EnsureDataIsCurrent propagates out of OnResume instead of being reported.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // Set before the refresh, so alerts raised during it have this activity as their
            // context.
            AlertService.CurrentContext = this;
            NotesViewModel.EnsureDataIsCurrent();
        }
    }
}
