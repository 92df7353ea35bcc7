/*
 * Lets the user pick which combatant to configure. OnCreate loads the layout, makes the activity
 * the alert service's current context and binds list item taps to the Select command. Each tap
 * marks the tapped combatant as the one being configured and hands it to the view model as
 * SelectedCombatant.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using DND5E.Core;
using DND5E.Core.Models;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Combat;
using DND5E.Droid.Services;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for Combat Configure Combatants", ScreenOrientation = ScreenOrientation.Landscape)]
    public class CombatConfigureCombatantsView : MvxActivity
    {
        MvxListView _list;
        IMvxCommand _select;

        IAlertService _alertService; 

        /// <summary>
        /// Throws InvalidCastException if the bound view model is not a
        /// CombatConfigureCombatantsViewModel.
        /// </summary>
        protected CombatConfigureCombatantsViewModel CombatConfigureCombatantsViewModel => (CombatConfigureCombatantsViewModel) ViewModel;


        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                RequestWindowFeature(WindowFeatures.NoTitle);

                SetContentView(Resource.Layout.CombatConfigureCombatantsView);

                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;

                _list = FindViewById<MvxListView>(Resource.Id.list);


                _list.ItemClick = Select;
                AlertService.CurrentContext = this;
            }
            catch (Exception exception)
            {
                Mvx.Resolve<IAlertService>().ReportError(exception.Message, exception.StackTrace);
            }
        }


        /// <summary>
        /// Built on first read and cached; the list passes the tapped row's Combatant as the
        /// parameter.
        /// </summary>
        public IMvxCommand Select =>
            _select ?? (_select = new MvxCommand<Combatant>(onSelected));


        void onSelected(Combatant combatant)
        {
            // Every flag is cleared before the tapped one is set, so exactly one combatant is
            // marked. Tapping the same combatant again keeps it selected, unlike the toggle on the
            // battle screen.
            foreach (var x in CombatConfigureCombatantsViewModel.Combatants.Where(x => x.IsSelectedForConfiguration))
                x.IsSelectedForConfiguration = false;
            combatant.IsSelectedForConfiguration = true;
            CombatConfigureCombatantsViewModel.SelectedCombatant = combatant;

        }

    }
}
