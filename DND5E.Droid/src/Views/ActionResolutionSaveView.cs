/*
 * Prepares the landscape, title-less screen for resolving an action settled by a save. The alert
 * service is resolved and pointed at this activity before the layout is loaded. The combatant list
 * is then sized to half the screen width, for example 640 px on a 1280 px screen. Setup exceptions
 * are reported through the alert service rather than thrown.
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
    [Activity(Label = "View for Action Resolution - Save", ScreenOrientation = ScreenOrientation.Landscape)]
    public class ActionResolutionSaveView : MvxActivity
    {
        MvxListView _combatants;
        int _cardWidth;
        IAlertService _alertService; 

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);
                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;

                RequestWindowFeature(WindowFeatures.NoTitle);

                SetContentView(Resource.Layout.ActionResolutionSaveView);

                _cardWidth = App.ScreenWidthInPx/2;
                _combatants = FindViewById<MvxListView>(Resource.Id.combatants);
                var combatantsLayoutParams = _combatants.LayoutParameters;
                combatantsLayoutParams.Width = _cardWidth;
            }
            catch (Exception exception)
            {
                // A fresh resolve means reporting works however far setup got before the failure.
                Mvx.Resolve<IAlertService>().ReportError(exception.Message, exception.StackTrace);
            }
        }
    }
}
