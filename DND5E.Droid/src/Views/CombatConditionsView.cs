/*
 * Lets the user drag a condition from a grid onto a combatant row to apply it. A long click starts
 * a drag whose clip text is the condition's index in Conditions. Every row the combatant list
 * attaches gets a drag handler that highlights the row while hovered and, on drop, looks the
 * condition up by that index and adds it to the row's Combatant. The index is the only link
 * between drag start and drop, so Conditions must keep its order during a drag.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using DND5E.Core.Models;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Combat;
using DND5E.Droid.Services;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for Combat Conditions", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CombatConditionsView : MvxActivity
    {
        private MvxGridView _conditionList;

        private MvxListView _combatantList;

        private IMvxCommand _longClick;
        public IMvxCommand LongClick
        {
            // Created on first access and cached, so every later read returns the same command.
            get { return _longClick ?? (_longClick = new MvxCommand<Condition>(onLongClick)); }
        }
        private void onLongClick(Condition condition)
        {
            // GetChildAt counts only visible grid children, so the list index is shifted by the
            // first visible position: index 7 with position 5 at the top gives child 2.
            var conditionIndex = ConditionsViewModel.Conditions.IndexOf(condition);
            var view = _conditionList.GetChildAt(conditionIndex - _conditionList.FirstVisiblePosition);

            // An off-screen item, or a condition missing from the list (IndexOf gives -1), puts
            // GetChildAt out of range, so it returns null and no drag starts.
            if (view == null) return;

            // Label and text both hold the index; handleDrag reads only the text.
            var data = ClipData.NewPlainText(conditionIndex.ToString(), conditionIndex.ToString());

            view.StartDrag(data, new View.DragShadowBuilder(view), null, 0);
        }

        IAlertService _alertService;
        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                RequestWindowFeature(WindowFeatures.NoTitle);
                this.SetContentView(Resource.Layout.CombatConditionsView);

                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;

                _conditionList = FindViewById<MvxGridView>(Resource.Id.CombatConditionsViewConditionList);
                _conditionList.ItemLongClick = LongClick;

                _combatantList = FindViewById<MvxListView>(Resource.Id.MainCombatListView);

                // Row views exist only once the list attaches them, so drag handlers are added to
                // each child as it arrives.
                _combatantList.ChildViewAdded += new EventHandler<ViewGroup.ChildViewAddedEventArgs>(setupDrag);

                AlertService.CurrentContext = this;
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }

        protected CombatConditionsViewModel ConditionsViewModel
        {
            get { return (this.ViewModel as CombatConditionsViewModel); }
        }

        private void setupDrag(object sender, ViewGroup.ChildViewAddedEventArgs e)
        {
            var view = e.Child;
            view.Drag += new EventHandler<View.DragEventArgs>(handleDrag);
        }


        private void handleDrag(object sender, View.DragEventArgs e)
        {
            var dragEvent = e.Event;
            switch (dragEvent.Action)
            {
                // sender is the row receiving the event; leaving it resets the background to fully
                // transparent.
                case DragAction.Exited:
                    {
                        e.Handled = true;
				        var item = (MvxListItemView) sender;
				        var background = item.FindViewById<LinearLayout>(Resource.Id.CombatantCombatView);
				        background.SetBackgroundColor(new Android.Graphics.Color(0, 0, 0, 0));
							
						break;
                    }
				// The three-argument Color is opaque and marks the row under the drag.
				case DragAction.Entered:
					{
						e.Handled = true;
						var item = (MvxListItemView) sender;
						var background = item.FindViewById<LinearLayout>(Resource.Id.CombatantCombatView);
						background.SetBackgroundColor(new Android.Graphics.Color(0, 50, 11));
						break;
					}
                case DragAction.Drop:
                     	{
					        e.Handled = true;
					        var target = (MvxListItemView) sender;
					        // Parses back, from the first clip item, the index written by
					        // onLongClick.
					        var condIndex = int.Parse(e.Event.ClipData.GetItemAt(0).Text);
					        var combatant = (Combatant) target.DataContext;
                            var condition = ConditionsViewModel.Conditions[condIndex];
                            ConditionsViewModel.AddCondition(condition, combatant);
							
					        // The highlight is cleared here as well, since the drag ends on this
					        // row.
					        var background = target.FindViewById<LinearLayout>(Resource.Id.CombatantCombatView);
					        background.SetBackgroundColor(new Android.Graphics.Color(0, 0, 0, 0));
							
						break;
                    }
            }
            
        }
    }
}
