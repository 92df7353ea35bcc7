/*
 * Runs the battle screen. It shows a list of combatants, a card for the combatant whose turn it
 * is, and a card for a tapped combatant that shares its space with the log. OnCreate sizes the
 * cards and log and wires taps, spinners, pagers and the Next and Back buttons; each combatant row
 * gets its own handlers as the list adds it. Tapping a row toggles
 * BattleViewModel.SelectedCombatant, and setViewStates then swaps the log for the selected card. A
 * long press starts a drag whose clip carries the row index, and dropping on another row asks the
 * view model to move that combatant there.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.View;
using Android.Text;
using Android.Views;
using Android.Widget;
using DND5E.Core;
using DND5E.Core.Models;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Combat;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using System.Windows.Input;
using DND5E.Droid.Services;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for Battle", ScreenOrientation = ScreenOrientation.Landscape)]
    public class BattleView : MvxActivity
    {
        MvxListView _list;
        LinearLayout _selectedCombatant;
        MvxListView _logs;
        LinearLayout _currentCombatant;
        /// <summary>
        /// Starts at zero and is set once, to the width of a row, the first time onNext finds a
        /// child view at the current combatant's index.
        /// </summary>
        int _scrollOffset;
        BindableViewPager _actionListForCurrentCombatant;
        MvxSpinner _actionSelectionListForCurrentCombatant;
        int _cardWidth;
        MvxSpinner _actionSelectionListForSelectedCombatant;
        BindableViewPager _actionListForSelectedCombatant;
        MvxListView _currentCombatantConditions;
        /// <summary>
        /// Backing fields for the condition-tap commands further down; each stays null until its
        /// property is first read.
        /// </summary>
        public ICommand _onCurrentCombatantConditionClick;
        public ICommand _onSelectedCombatantConditionClick;
        MvxListView _selectedCombatantConditions;

        /// <summary>
        /// Resolved in OnCreate and used by the catch blocks of combatant taps to report errors.
        /// </summary>
        IAlertService _alertService; 

        /// <summary>
        /// Casts the bound view model and throws InvalidCastException if it is not a
        /// BattleViewModel.
        /// </summary>
        protected BattleViewModel BattleViewModel => (BattleViewModel) ViewModel;

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                RequestWindowFeature(WindowFeatures.NoTitle);

                SetContentView(Resource.Layout.BattleView);
                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;
                AlertService.CurrentContext = this;

                // Width held back from the screen before the cards are sized, converted from 200
                // dp to pixels at the device density.
                var extraBitsScreenWidth = getPixelsFromDp(200);

                _list = FindViewById<MvxListView>(Resource.Id.list);
                // Rows exist only once the list adds them, so their click, long-click and drag
                // handlers are attached in listChildAdded as each child view arrives.
                _list.ChildViewAdded += listChildAdded;
                // Example: a 1280 px screen at density 1, with 200 dp (200 px) reserved, gives
                // (1280 - 200) / 2 = 540 px for each card.
                _cardWidth = (App.ScreenWidthInPx - extraBitsScreenWidth)/2;

                _currentCombatant = FindViewById<LinearLayout>(Resource.Id.currentCombatant);
                var currentLayoutParams = _currentCombatant.LayoutParameters;
                currentLayoutParams.Width = _cardWidth;

                _currentCombatantConditions = FindViewById<MvxListView>(Resource.Id.currentCombatantConditions);
                // The tapped condition row's data item becomes the command parameter, which the
                // command expects to be a Condition.
                _currentCombatantConditions.ItemClick = OnCurrentCombatantConditionClick;
                _actionListForCurrentCombatant = FindViewById<BindableViewPager>(Resource.Id.currentCombatantViewActionList);
                // Paging the action pager moves the matching spinner, and the spinner handler does
                // the reverse, so the two stay on the same action.
                _actionListForCurrentCombatant.PageScrolled += onCurrentActionListScrolled;

                _selectedCombatant = FindViewById<LinearLayout>(Resource.Id.selectedCombatant);
                var selectedCombatantLayoutParams = _selectedCombatant.LayoutParameters;
                selectedCombatantLayoutParams.Width = _cardWidth;

                _selectedCombatantConditions = FindViewById<MvxListView>(Resource.Id.selectedCombatantConditions);
                _selectedCombatantConditions.ItemClick = OnSelectedCombatantConditionClick;
                _actionListForSelectedCombatant = FindViewById<BindableViewPager>(Resource.Id.selectedCombatantViewActionList);
                _actionListForSelectedCombatant.PageScrolled += onSelectedActionListScrolled;

                _logs = FindViewById<MvvmCross.Binding.Droid.Views.MvxListView>(Resource.Id.logs);
                var logsLayoutParams = _logs.LayoutParameters;
                logsLayoutParams.Width = _cardWidth;

                var nextButton = FindViewById<TextView>(Resource.Id.nextButton);
                nextButton.Click += onNext;
                // A drag entering Next scrolls the list forward and one entering Back scrolls it
                // backward, so a dragged combatant can reach rows outside the visible area.
                nextButton.Drag += handleButtonDragDown;

                var backButton = FindViewById<TextView>(Resource.Id.backButton);
                backButton.Click += onBack;
                backButton.Drag += handleButtonDragUp;

                _actionSelectionListForCurrentCombatant = FindViewById<MvxSpinner>(Resource.Id.actionSelectionListForCurrentCombatant);
                _actionSelectionListForCurrentCombatant.ItemSelected += onCurrentCombatantActionSelected;

                _actionSelectionListForSelectedCombatant = FindViewById<MvxSpinner>(Resource.Id.actionSelectionListForSelectedCombatant);
                _actionSelectionListForSelectedCombatant.ItemSelected += onSelectedCombatantActionSelected;

                // Chooses between the log and the selected-combatant card based on the selection
                // the view model already holds when the screen opens.
                setViewStates();
            }
            catch (Exception exception)
            {
                Mvx.Resolve<IAlertService>().ReportError(exception.Message, exception.StackTrace);
            }
        }

        /// <summary>
        /// Created on first read and then reused, so the list's ItemClick holds the same command
        /// instance on every read.
        /// </summary>
        public ICommand OnCurrentCombatantConditionClick =>
            _onCurrentCombatantConditionClick ?? (_onCurrentCombatantConditionClick = new MvxCommand<Condition>(onCurrentCombatantConditionClick));

        void onCurrentCombatantConditionClick(Condition condition)
        {
            // Passes true here and false from the selected-combatant handler, so the view model
            // can tell which card the condition was tapped on.
            BattleViewModel.ShowConditionDetail(condition, true);
        }


        public ICommand OnSelectedCombatantConditionClick =>
            _onSelectedCombatantConditionClick ?? (_onSelectedCombatantConditionClick = new MvxCommand<Condition>(onSelectedCombatantConditionClick));

        void onSelectedCombatantConditionClick(Condition condition)
        {
            BattleViewModel.ShowConditionDetail(condition, false);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Other activities set the shared AlertService.CurrentContext in their own OnCreate,
            // so it is pointed back at this activity each time it returns to the foreground.
            AlertService.CurrentContext = this;
        }

        void listChildAdded(object sender, ViewGroup.ChildViewAddedEventArgs e)
        {
            // Each row gets a drag listener for reordering, plus tap and long-press handlers on
            // its inner frame; if the row layout has no frame view, the subscription throws
            // NullReferenceException.
            var view = e.Child;
            view.Drag += handleDrag;
            var frame = e.Child.FindViewById<FrameLayout>(Resource.Id.frame);
            frame.Click += onCombatantClick;
            frame.LongClick += onLongClick;
        }

        void onCombatantClick(object sender, EventArgs e)
        {
            try
            {
                // The frame's parent is the list item view whose DataContext is the bound
                // Combatant; any other nesting makes these casts fail, and the error is reported
                // below.
                var button = (FrameLayout)sender;
                var item = (MvxListItemView) button.Parent;
                onSelected((Combatant) item.DataContext);
            }
            catch (Exception exception)
            {
                _alertService.ReportError(exception.Message, exception.StackTrace);
            }
        }

        void handleButtonDragUp(object sender, View.DragEventArgs e)
        {
            var dragEvent = e.Event;
            switch (dragEvent.Action)
            {
                case DragAction.Entered:
                    // Scrolls back by one full list height over 2 ms each time a drag enters the
                    // Back button.
                    _list.SmoothScrollBy(-_list.Height, 2);
                    break;
            }
        }

        void handleButtonDragDown(object sender, View.DragEventArgs e)
        {
            var dragEvent = e.Event;
            switch (dragEvent.Action)
            {
                case DragAction.Entered:
                    _list.SmoothScrollBy(_list.Height, 2);
                    break;
            }
        }

        void handleDrag(object sender, View.DragEventArgs e)
        {
            var dragEvent = e.Event;
            switch (dragEvent.Action)
            {
                // Leaving a row hides both insertion markers that an Entered event may have shown
                // on it.
                case DragAction.Exited:
                    e.Handled = true;
                    var view = (MvxListItemView) sender;
                    var line1 = view.FindViewById<LinearLayout>(Resource.Id.line1);
                    var line2 = view.FindViewById<LinearLayout>(Resource.Id.line2);
                    line2.Visibility = ViewStates.Gone;
                    line1.Visibility = ViewStates.Gone;
                    break;
                case DragAction.Entered:
                    e.Handled = true;
                    view = (MvxListItemView) sender;
                    var rowIndex = BattleViewModel.Combatants.IndexOf((Combatant) view.DataContext);
                    // Entered sees only the clip description, so the dragged index is read from
                    // its label.
                    var draggedIndex = Int32.Parse(e.Event.ClipDescription.Label);
                    // Hovering over the dragged row itself shows no marker.
                    if (rowIndex == draggedIndex)
                        break;
                    line1 = view.FindViewById<LinearLayout>(Resource.Id.line1);
                    line2 = view.FindViewById<LinearLayout>(Resource.Id.line2);
                    // A row dragged up from a higher index shows line1, and one dragged down from
                    // a lower index shows line2. For example, dragging row 5 over row 2 shows
                    // line1, while dragging row 1 over row 3 shows line2.
                    if (draggedIndex - rowIndex == 1)
                        line1.Visibility = ViewStates.Visible;
                    else if (draggedIndex > rowIndex)
                        line1.Visibility = ViewStates.Visible;
                    else
                        line2.Visibility = ViewStates.Visible;
                    break;
                case DragAction.Drop:
                    e.Handled = true;
                    view = (MvxListItemView) sender;
                    rowIndex = BattleViewModel.Combatants.IndexOf((Combatant) view.DataContext);
                    // Drop has the full clip data, so the same index is read from the first item's
                    // text.
                    draggedIndex = Int32.Parse(e.Event.ClipData.GetItemAt(0).Text);
                    var draggedName = BattleViewModel.Combatants[draggedIndex].NameWithCombatLabel;
                    var droppedName = ((Combatant) view.DataContext).NameWithCombatLabel;
                    // Dropping onto the row the drag started from changes nothing.
                    if (draggedIndex == rowIndex)
                        break;
                    // Both display names are looked up first, so the view model receives them
                    // alongside the two indexes.
                    BattleViewModel.MoveToPosition(draggedIndex, draggedName, rowIndex, droppedName);
                    line1 = view.FindViewById<LinearLayout>(Resource.Id.line1);
                    line2 = view.FindViewById<LinearLayout>(Resource.Id.line2);
                    // The markers on the drop row are cleared here, because Exited hides them only
                    // when a drag leaves a row.
                    line2.Visibility = ViewStates.Gone;
                    line1.Visibility = ViewStates.Gone;
                    break;
            }
        }

        int getPixelsFromDp(int dp)
        {
            // Scales by the display density and truncates. For example, 200 dp gives 400 px at
            // density 2.0 and 300 px at 1.5.
            return (int) (dp*Resources.DisplayMetrics.Density);
        }

        int convertPixelsToDp(float pixelValue)
        {
            // Inverse of getPixelsFromDp, also truncating: 450 px at density 1.5 gives 300 dp.
            return (int) (pixelValue/Resources.DisplayMetrics.Density);
        }

        void onLongClick(object sender, View.LongClickEventArgs longClickEventArgs)
        {
            var button = (FrameLayout) sender;
            var item = (MvxListItemView) button.Parent;
            var combatant = (Combatant) item.DataContext;
            var viewIndex = BattleViewModel.Combatants.IndexOf(combatant);
            // GetChildAt counts only rows currently laid out, so the combatant's index is shifted
            // by the first visible position. For example, index 7 with row 5 at the top is child
            // 2.
            var theView = _list.GetChildAt(viewIndex - _list.FirstVisiblePosition);
            // A row scrolled out of view has no child view, so the long press is ignored.
            if (theView == null) return;
            // The index is stored as both the clip label and its text, so handleDrag can read it
            // during Entered (description only) and during Drop (full clip data).
            var data = ClipData.NewPlainText(viewIndex.ToString(), viewIndex.ToString());
            theView.StartDrag(data, new View.DragShadowBuilder(theView), null, 0);
        }

        void onCurrentActionListScrolled(object sender, ViewPager.PageScrolledEventArgs e)
        {
            // Selects the spinner entry matching the page the pager now shows, on every scroll
            // step.
            _actionSelectionListForCurrentCombatant.SetSelection(_actionListForCurrentCombatant.CurrentItem);
        }

        void onCurrentCombatantActionSelected(object sender, EventArgs e)
        {
            // Passing false jumps the pager straight to the chosen page without a scroll
            // animation.
            _actionListForCurrentCombatant.SetCurrentItem(_actionSelectionListForCurrentCombatant.SelectedItemPosition, false);
        }

        void onSelectedActionListScrolled(object sender, ViewPager.PageScrolledEventArgs e)
        {
            _actionSelectionListForSelectedCombatant.SetSelection(_actionListForSelectedCombatant.CurrentItem);
        }

        void onSelectedCombatantActionSelected(object sender, EventArgs e)
        {
            _actionListForSelectedCombatant.SetCurrentItem(_actionSelectionListForSelectedCombatant.SelectedItemPosition, false);
        }

        void onSelected(Combatant combatant)
        {
            try
            {
                // The combatant whose turn it is cannot be selected; the tap leaves the selection
                // as it was.
                if (combatant.IsTurnToGo) return;
                // Clearing every flag first leaves at most one combatant marked as selected.
                foreach (var x in BattleViewModel.Combatants.Where(x => x.IsSelected))
                    x.IsSelected = false;
                // Tapping the already selected combatant deselects it; tapping any other combatant
                // selects that one instead.
                BattleViewModel.SelectedCombatant = BattleViewModel.SelectedCombatant == combatant ? null : combatant;
                if (BattleViewModel.SelectedCombatant != null)
                    BattleViewModel.SelectedCombatant.IsSelected = true;
                setViewStates();
            }
            catch (Exception exception)
            {
                _alertService.ReportError(exception.Message, exception.StackTrace);
            }
        }

        void setViewStates()
        {
            // The log and the selected-combatant card share one slot, so exactly one is visible:
            // the log when nothing is selected, and the card otherwise.
            if (BattleViewModel.SelectedCombatant == null)
            {
                _logs.Visibility = ViewStates.Visible;
                _selectedCombatant.Visibility = ViewStates.Gone;
                return;
            }
            _logs.Visibility = ViewStates.Gone;
            _selectedCombatant.Visibility = ViewStates.Visible;
        }

        void onNext(object sender, EventArgs e)
        {
            // The list position is looked up only after Next has run, so the scroll follows the
            // combatant the view model has just made current.
            BattleViewModel.Next.Execute();
            var listPosition = BattleViewModel.Combatants.IndexOf(BattleViewModel.CurrentCombatant);
            var item = _list.GetChildAt(listPosition);
            if (_scrollOffset == 0 && item != null)
                _scrollOffset = item.Width;
            _list.SmoothScrollToPosition(listPosition);
        }

        void onBack(object sender, EventArgs e)
        {
            // Works like onNext but steps back a turn and leaves _scrollOffset untouched.
            BattleViewModel.Back.Execute();
            var listPosition = BattleViewModel.Combatants.IndexOf(BattleViewModel.CurrentCombatant);
            _list.SmoothScrollToPosition(listPosition);
        }

        /// <summary>
        /// The base method is not called, so the hardware back button does nothing and this
        /// activity stays open.
        /// </summary>
        public override void OnBackPressed()
        {
        }
    }
}
