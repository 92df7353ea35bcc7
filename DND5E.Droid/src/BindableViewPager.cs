using Android.Content;
using Android.Support.V4.View;
using Android.Util;

namespace DND5E.Droid
{
	/// <summary>
	/// A view pager for layouts, as the battle screen's action pages use it: paging is reported by
	/// PageScrolled and moved by SetCurrentItem.
	/// </summary>
	public class BindableViewPager : ViewPager
	{
		public BindableViewPager(Context context) : base(context)
		{
		}

		public BindableViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}
}
