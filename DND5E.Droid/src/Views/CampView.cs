/*
 * Shows camp players in a BindableHorizontalListView and keeps each player's IsSelected flag in
 * step with the list selection. Selecting an item makes that player the only selected one, and a
 * long press runs that player's PreviewCombatantCommand. Each time the screen resumes,
 * CampViewModel is asked to bring its data up to date.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Camp;
using DND5E.Droid.Services;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for CampViewModel", ScreenOrientation = ScreenOrientation.Portrait)]
    class CampView : MvxActivity
    {
        private BindableHorizontalListView _list;
        
        private IAlertService _alertService;
        
        protected CampViewModel CampViewModel => (CampViewModel)ViewModel;

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);
                RequestWindowFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.CampView);
                
                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;

                // The handlers are attached only after the list is found, so a missing list id
                // throws here and is reported by the catch below.
                _list = FindViewById<BindableHorizontalListView>(Resource.Id.list);
                _list.ItemSelected += onSelected;
                _list.ItemLongClick += onLongClick;

            }
            catch (Exception ex)
            {
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// e.Position indexes Players directly, so the adapter's item order must match the Players
        /// collection.
        /// </summary>
        private void onLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            CampViewModel.Players[e.Position].PreviewCombatantCommand.Execute();
        }

        /// <summary>
        /// Clears every player first so that only one stays selected. For example, selecting
        /// position 2 after position 0 leaves only Players[2] true.
        /// </summary>
        private void onSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            foreach (var player in CampViewModel.Players)
            {
                player.IsSelected = false;
            }
            CampViewModel.Players[e.Position].IsSelected = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            CampViewModel.EnsureDataIsCurrent();
        }
    }
}
