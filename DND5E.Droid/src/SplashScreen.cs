/*
 * Launcher activity that shows the SplashScreen layout in landscape while MvvmCross runs Setup.
 */
using Android.App;
using Android.Content.PM;

using MvvmCross.Droid.Views;

namespace DND5E.Droid
{
	[Activity(Label = "DM Minion for D&D 5E", 
	          MainLauncher = true,
	          Icon="@drawable/dmsplash",
	          ScreenOrientation = ScreenOrientation.SensorLandscape)]
	public class SplashScreen : MvxSplashScreenActivity
	{
		public SplashScreen()
			: base(Resource.Layout.SplashScreen)
		{
		}
	}
}
