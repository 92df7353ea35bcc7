/*
 * Shows the players layout without a title bar and registers this activity as
 * AlertService.CurrentContext on create and on resume. On each resume, PlayersViewModel is asked
 * to bring its data up to date. Creation errors are reported through IAlertService.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Players;
using DND5E.Droid.Services;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for PlayersesViewModel", ScreenOrientation = ScreenOrientation.Portrait)]
    class PlayersView : MvxActivity
    {
        private IAlertService _alertService;

        /// <summary>
        /// A direct cast of the bound view model; binding any other type throws
        /// InvalidCastException on first use.
        /// </summary>
        protected PlayersViewModel PlayersViewModel => (PlayersViewModel) ViewModel;

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);
                RequestWindowFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.PlayersView);
                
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
            base.OnResume();
            // Reclaims the shared context, which other views overwrite in their own OnCreate,
            // before refreshing the data.
            AlertService.CurrentContext = this;
            PlayersViewModel.EnsureDataIsCurrent();
        }
    }
}
