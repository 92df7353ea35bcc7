/*
 * Lets a binding set a view's width and height from a Scaling value.
 */
using System;
using MvvmCross.Binding.Droid.Target;
using DND5E.Core.Models;
using Android.Views;

namespace DND5E.Droid
{
	public class ViewSizeCustomBinding : MvxAndroidTargetBinding
	{
		public ViewSizeCustomBinding(object target) : base(target)
		{ }

		public override Type TargetType
		{
			get { return typeof(Scaling); }
		}

		protected override void SetValueImpl(object target, object value)
		{
			var view = target as View;

			// A target that is not a View, or a value that is not a Scaling, is ignored and leaves
			// the size unchanged.
			if (view == null)
				return;

			var scaling = value as Scaling;

			if (scaling == null)
				return;

			// Replaces the view's layout params with new LinearLayout ones sized to the Scaling.
			view.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams (scaling.Width, scaling.Height);
		}
	}
}
