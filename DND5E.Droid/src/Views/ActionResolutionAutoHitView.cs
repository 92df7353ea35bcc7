/*
 * Prepares the landscape, title-less screen for resolving an auto-hit action. OnCreate loads the
 * layout, resolves the alert service and makes this activity its current context, then sets the
 * combatant list to half the screen width. Any exception raised during setup is caught and
 * reported through the alert service, so it does not escape OnCreate.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using DND5E.Core;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Combat;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Droid.Views;
using DND5E.Droid.Services;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for Action Resolution - Auto Hit", ScreenOrientation = ScreenOrientation.Landscape)]
    public class ActionResolutionAutoHitView : MvxActivity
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

                SetContentView(Resource.Layout.ActionResolutionAutoHitView);

                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;
                _cardWidth = App.ScreenWidthInPx/2;
                _combatants = FindViewById<MvxListView>(Resource.Id.combatants);
              
                // The returned layout parameters are edited directly. For example, a 1280 px
                // screen gives the list a width of 640 px.
                var combatantsLayoutParams = _combatants.LayoutParameters;
                combatantsLayoutParams.Width = _cardWidth;
            }
            catch (Exception exception)
            {
                // The service is resolved again because the exception may have been thrown before
                // _alertService was assigned.
                Mvx.Resolve<IAlertService>().ReportError(exception.Message, exception.StackTrace);
            }
        }
    }
}
