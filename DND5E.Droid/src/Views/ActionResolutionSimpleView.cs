/*
 * Prepares the landscape, title-less screen for action resolution without a roll or save step.
 * After the layout is loaded, the activity makes itself the alert service's current context and
 * sizes the combatant list to half the screen width. Failures anywhere in setup go to the alert
 * service's error report instead of escaping OnCreate.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using DND5E.Core;
using DND5E.Core.Services;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Droid.Views;
using DND5E.Droid.Services;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for Action Resolution - Healing", ScreenOrientation = ScreenOrientation.Landscape)]
    public class ActionResolutionSimpleView : MvxActivity
    {
        MvxListView _combatants;
        int _cardWidth;

        IAlertService _alertService; 

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                RequestWindowFeature(WindowFeatures.NoTitle);

                SetContentView(Resource.Layout.ActionResolutionSimpleView);
                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;
                // Integer division truncates, so an odd width such as 1081 px gives a 540 px list.
                _cardWidth = App.ScreenWidthInPx/2;
                _combatants = FindViewById<MvvmCross.Binding.Droid.Views.MvxListView>(Resource.Id.combatants);
                var combatantsLayoutParams = _combatants.LayoutParameters;
                combatantsLayoutParams.Width = _cardWidth;
            }
            catch (Exception exception)
            {
                // The service is resolved here rather than read from _alertService, which is still
                // unset if the failure came first.
                Mvx.Resolve<IAlertService>().ReportError(exception.Message, exception.StackTrace);
            }
        }
    }
}
