/*
 * Creates the note details activity and, for image notes, gives a spacer view in the inflated
 * layout a density-scaled height. Setup runs in order: base creation, a title-less window, the
 * layout, the alert context, then the image check. Any exception in these steps goes to the alert
 * service.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.OS;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Notes;
using DND5E.Droid.Services;

namespace DND5E.Droid.Views
{
    /// <summary>
    /// Shows one note's details.
    /// </summary>
    [Activity(Label = "Note Details", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NoteDetailsView : MvxActivity
    {
        IAlertService _alertService;
        protected NoteDetailsViewModel NoteDetailsViewModel
        {
            // Null when the bound view model is of another type; the IsImage read below would then
            // throw and land in the catch.
            get { return (this.ViewModel as NoteDetailsViewModel); }
        }

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                this.RequestWindowFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.NoteDetailsView);

                _alertService = Mvx.Resolve<IAlertService>();
                AlertService.CurrentContext = this;

                // Only image notes resize the button spacer; other notes keep the layout's height.
                if (NoteDetailsViewModel.IsImage)
                {
                    // 50 dp: multiplies by density, so on a density 2 screen this gives 100 pixels,
                    // and on density 1.5 it gives 75.
                    int px = (int)(50 * Resources.DisplayMetrics.Density);
                    // Found only after SetContentView has inflated the layout; before that the
                    // lookup would return null.
                    var button = FindViewById<TextView>(Resource.Id.NoteDetailsImageButtonSpace);
                    var buttonParams = button.LayoutParameters;
                    buttonParams.Height = px;
                    // Assigning the parameters back makes the view apply the new height and
                    // request a layout again.
                    button.LayoutParameters = buttonParams;
                }
                    

            }
            catch (Exception ex)
            {
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }
        }
    }
}
