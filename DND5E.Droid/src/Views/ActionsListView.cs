/*
 * Shows the action list layout with no title bar and registers this activity as
 * AlertService.CurrentContext. It exposes the bound view model typed as ActionsListViewModel.
 * Creation errors are handed to IAlertService.ReportError.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using DND5E.Core;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Actions;
using DND5E.Droid.Services;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;

namespace DND5E.Droid.Views
{
    [Activity(Label = "Action List", ScreenOrientation = ScreenOrientation.Portrait)]
    class ActionsListView : MvxActivity
    {
        private IAlertService _alertService;

        /// <summary>
        /// A direct cast, so it throws InvalidCastException if a view model of another type is
        /// bound to this activity.
        /// </summary>
        protected ActionsListViewModel ActionsListViewModel => (ActionsListViewModel) ViewModel;

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                RequestWindowFeature(WindowFeatures.NoTitle);
                base.OnCreate(bundle);

                SetContentView(Resource.Layout.ActionsListView);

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
