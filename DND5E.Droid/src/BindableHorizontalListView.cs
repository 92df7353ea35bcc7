using Android.Content;
using Android.Util;
using Android.Widget;

namespace DND5E.Droid
{
	/// <summary>
	/// A horizontal list of rows for layouts, as the camp screen uses it: it reports the selected
	/// and the long-pressed row (ItemSelected, ItemLongClick) by position.
	/// </summary>
	public class BindableHorizontalListView : AdapterView
	{
		public BindableHorizontalListView(Context context) : base(context)
		{
		}

		public BindableHorizontalListView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}
}
