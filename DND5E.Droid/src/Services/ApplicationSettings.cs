/*
 * Keeps string settings in the app's private preferences file "DM5E", where they survive restarts.
 */
using System;
using Android.Content;
using Android.App;

namespace DND5E.Droid.Services
{
	public static class ApplicationSettings
	{
		#region app

		public static void SaveAppSettingsFile (string key, string value)
		{
			ISharedPreferences prefs = Application.Context.GetSharedPreferences ("DM5E", FileCreationMode.Private);
			ISharedPreferencesEditor edit = prefs.Edit ();

			edit.PutString (key, value);
			// Commit writes the change before it returns.
			edit.Commit ();
		}

		public static String GetAppSettingsFile (string key)
		{
			ISharedPreferences prefs = Application.Context.GetSharedPreferences ("DM5E", FileCreationMode.Private);

			// Returns null when the key was never saved.
			return prefs.GetString (key, null);
		}


		#endregion
	}
}
