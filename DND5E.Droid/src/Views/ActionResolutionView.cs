/*
 * Prepares the standard action resolution screen, where a roll can be typed in by hand. OnCreate
 * loads the layout, makes the activity the alert service's current context, and halves the screen
 * width for the combatant list. It then subscribes to edits of the roll entry field. Every later
 * change to that field calls the view model's SetManualRoll.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using DND5E.Core;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Combat;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Droid.Views;
using DND5E.Droid.Services;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for Action Resolution", ScreenOrientation = ScreenOrientation.Landscape)]
    public class ActionResolutionView : MvxActivity
    {
        MvxListView _combatants;
        int _cardWidth;
        TextView _rollEntry;

        IAlertService _alertService; 

        /// <summary>
        /// Casts the bound view model and throws InvalidCastException if it is of any other type.
        /// </summary>
        protected ActionResolutionViewModel ActionResolutionViewModel => (ActionResolutionViewModel) ViewModel;
        

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                RequestWindowFeature(WindowFeatures.NoTitle);

                SetContentView(Resource.Layout.ActionResolutionStandardView);

                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;
                _cardWidth = App.ScreenWidthInPx/2;
                _combatants = FindViewById<MvxListView>(Resource.Id.combatants);
                var combatantsLayoutParams = _combatants.LayoutParameters;
                combatantsLayoutParams.Width = _cardWidth;
                _rollEntry = FindViewById<TextView>(Resource.Id.rollEntry);
                // The handler is attached only after the field is found, so a missing rollEntry
                // view throws here and is reported below.
                _rollEntry.AfterTextChanged += onRollChanged;
            }
            catch (Exception exception)
            {
                Mvx.Resolve<IAlertService>().ReportError(exception.Message, exception.StackTrace);
            }
        }

        /// <summary>
        /// Runs after every edit to the roll entry, deletions included, and passes no text, since
        /// SetManualRoll takes no arguments.
        /// </summary>
        void onRollChanged(object sender, AfterTextChangedEventArgs afterTextChangedEventArgs)
        {
            ActionResolutionViewModel.SetManualRoll();
        }
    }
}
