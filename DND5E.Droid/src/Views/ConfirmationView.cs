/*
 * Shows the confirmation layout without a title bar.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DND5E.Core;
using MvvmCross.Droid.Views;

namespace DND5E.Droid.Views
{
    [Activity()]
    public class ConfirmationView : MvxActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                RequestWindowFeature(WindowFeatures.NoTitle);
                base.OnCreate(bundle);
                SetContentView(Resource.Layout.Confirmation);
            }
            catch (Exception)
            {
                // Rethrows unchanged, so creation errors propagate instead of being sent to
                // IAlertService as in the other views.
                throw;
            }
        }
    }
}
