/*
 * Activity for the freeware screen, shown without a title bar.
 */
using Android.App;
using Android.OS;
using MvvmCross.Droid.Views;
using Android.Runtime;
using Android.Views;

namespace DND5E.Droid.Views
{
	[Activity (Label= "View for FreewareViewModel")]			
	public class FreewareView : MvxActivity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			// Must come before SetContentView, because Android rejects window features requested
			// after content is added.
			this.RequestWindowFeature (WindowFeatures.NoTitle);
			this.SetContentView (Resource.Layout.FreewareView);
		}
	}
}
