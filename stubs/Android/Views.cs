// Stand-in for Mono.Android (not available without the Android workload): Android.Views,
// Android.Widget and the support library's ViewPager, with the members the app calls. Views are
// plain objects: nothing is measured, drawn or touched; events fire when code raises them.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum WindowFeatures
    {
        OptionsPanel = 0,
        NoTitle = 1,
        Progress = 2,
        LeftIcon = 3,
        RightIcon = 4,
        IndeterminateProgress = 5,
        ContextMenu = 6,
        CustomTitle = 7,
        ActionBar = 8
    }

    public enum DragAction
    {
        Started = 1,
        Location = 2,
        Drop = 3,
        Ended = 4,
        Entered = 5,
        Exited = 6
    }

    public interface IViewParent
    {
        IViewParent Parent { get; }
    }

    public class DragEvent
    {
        public DragEvent(DragAction action, ClipData clipData)
        {
            Action = action;
            ClipData = clipData;
        }

        public DragAction Action { get; }

        public ClipData ClipData { get; }

        public ClipDescription ClipDescription => ClipData?.Description;
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }
    }

    public class View
    {
        public const int NoId = -1;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            Attributes = attrs;
        }

        public Context Context { get; }

        public int Id { get; set; } = NoId;

        /// <summary>Stand-in: NAME of the layout's android:id="@+id/NAME", kept even when Resource.Id lacks it.</summary>
        public string IdName { get; set; }

        /// <summary>Stand-in: the layout attributes the view was inflated from (null for views built in code).</summary>
        public IAttributeSet Attributes { get; }

        /// <summary>Stand-in: the view's local:MvxBind text as the layout wrote it (bindings do not run).</summary>
        public string MvxBind { get; set; }

        /// <summary>Stand-in: MvxBind split into (target property, source path) pairs, e.g. ("Click", "AddNoteCommand").</summary>
        public IList<KeyValuePair<string, string>> Bindings
        {
            get
            {
                var result = new List<KeyValuePair<string, string>>();
                foreach (var clause in (MvxBind ?? string.Empty).Split(';'))
                {
                    var text = clause.Trim();
                    var space = text.IndexOfAny(new[] { ' ', '\t' });
                    if (space <= 0)
                        continue;
                    var source = text.Substring(space + 1).Split(',')[0].Trim();
                    result.Add(new KeyValuePair<string, string>(text.Substring(0, space), source));
                }
                return result;
            }
        }

        public IViewParent Parent { get; internal set; }

        public ViewStates Visibility { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        /// <summary>Nothing is laid out: a view measures only what its layout parameters fix.</summary>
        public int Width => LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : 0;

        public int Height => LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : 0;

        public object Tag { get; set; }

        public event EventHandler Click;

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<DragEventArgs> Drag;

        /// <summary>Nothing is drawn.</summary>
        public void SetBackgroundColor(Android.Graphics.Color color)
        {
        }

        public bool PerformClick()
        {
            var handler = Click;
            handler?.Invoke(this, EventArgs.Empty);
            return handler != null;
        }

        public bool PerformLongClick()
        {
            var args = new LongClickEventArgs(true);
            LongClick?.Invoke(this, args);
            return LongClick != null && args.Handled;
        }

        public bool DispatchDragEvent(DragEvent e)
        {
            var args = new DragEventArgs(false, e);
            Drag?.Invoke(this, args);
            return args.Handled;
        }

        /// <summary>The drag carries DATA until the device drops it (Device.Drop).</summary>
        public bool StartDrag(ClipData data, DragShadowBuilder shadowBuilder, object myLocalState, int flags)
        {
            // The shadow builder, local state and flags are ignored; only the clip data is kept.
            Device.Dragging = data;
            return true;
        }

        public View FindViewById(int id)
        {
            return id == NoId ? null : FindViewTraversal(id);
        }

        /// <summary>The view with that id in this subtree, or null; a view of another type is a cast error, as on Android.</summary>
        public T FindViewById<T>(int id) where T : View
        {
            var view = FindViewById(id);
            if (view != null && !(view is T))
                throw new InvalidCastException(string.Format("Unable to convert instance of type '{0}' to type '{1}'.", view.GetType().FullName, typeof(T).FullName));
            return (T)view;
        }

        protected virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class DragEventArgs : EventArgs
        {
            public DragEventArgs(bool handled, DragEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public DragEvent Event { get; }
        }

        public class DragShadowBuilder
        {
            public DragShadowBuilder(View view)
            {
                View = view;
            }

            public View View { get; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        IViewParent IViewParent.Parent => Parent;

        public int ChildCount => _children.Count;

        public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;

        public View GetChildAt(int index)
        {
            return index >= 0 && index < _children.Count ? _children[index] : null;
        }

        public virtual void AddView(View child)
        {
            AddView(child, -1);
        }

        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            // Any negative index appends, as on Android, but an index past the end also appends
            // here, where Android throws IndexOutOfBoundsException.
            if (index < 0 || index > _children.Count)
                _children.Add(child);
            else
                _children.Insert(index, child);
            child.Parent = this;
            ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(this, child));
        }

        public virtual void RemoveView(View child)
        {
            if (!_children.Remove(child))
                return;
            child.Parent = null;
        }

        public virtual void RemoveAllViews()
        {
            while (_children.Count > 0)
                RemoveView(_children[_children.Count - 1]);
        }

        protected override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in _children)
            {
                var found = child.FindViewById(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }
        }

        public class ChildViewAddedEventArgs : EventArgs
        {
            public ChildViewAddedEventArgs(View parent, View child)
            {
                Parent = parent;
                Child = child;
            }

            public View Parent { get; }

            public View Child { get; }
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class TextView : View
    {
        private string _text = string.Empty;

        public TextView(Context context) : base(context)
        {
            TextSize = context.Resources.DisplayMetrics.ToPixels(ComplexUnitType.Sp, 14);
        }

        /// <summary>
        /// The layout attributes are not read, so text and text size keep their defaults; Android
        /// applies android:text and android:textSize from them.
        /// </summary>
        public TextView(Context context, IAttributeSet attrs) : this(context)
        {
        }

        /// <summary>Setting the text tells the text watchers afterwards, as Android does.</summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value ?? string.Empty;
                AfterTextChanged?.Invoke(this, new Android.Text.AfterTextChangedEventArgs(_text));
            }
        }

        /// <summary>In pixels.</summary>
        public float TextSize { get; private set; }

        public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = Context.Resources.DisplayMetrics.ToPixels(unit, size);
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public float Weight { get; set; }
        }
    }

    /// <summary>A view whose children come from an adapter; selection and clicks are reported by events.</summary>
    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public int SelectedItemPosition { get; private set; } = InvalidPosition;

        /// <summary>Nothing scrolls here, so the first row shown is the first row.</summary>
        public int FirstVisiblePosition => 0;

        public bool PerformItemClick(View view, int position, long id)
        {
            var handler = ItemClick;
            handler?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return handler != null;
        }

        /// <summary>Raised when a row is long-pressed; returns whether a listener handled it.</summary>
        public bool PerformItemLongClick(View view, int position, long id)
        {
            var args = new ItemLongClickEventArgs(true, this, view, position, id);
            ItemLongClick?.Invoke(this, args);
            return ItemLongClick != null && args.Handled;
        }

        /// <summary>
        /// Selects a position; listeners hear of a change on the next pass of the main looper, as
        /// Android reports it after layout.
        /// </summary>
        public virtual void SetSelection(int position)
        {
            if (position == SelectedItemPosition)
                return;
            SelectedItemPosition = position;
            // The row's id is reported as its position; Android reports the adapter's item id for
            // that row.
            Device.Post(() => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(position), position, position)));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) : base(parent, view, position, id)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id)
            {
            }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>Nothing is laid out, so there is nothing to scroll.</summary>
        public void SmoothScrollToPosition(int position)
        {
        }

        public void SmoothScrollBy(int distance, int duration)
        {
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }

        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class TabWidget : LinearLayout
    {
        public TabWidget(Context context) : base(context)
        {
        }

        public TabWidget(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int TabCount => ChildCount;

        public View GetChildTabViewAt(int index)
        {
            return GetChildAt(index);
        }
    }

    /// <summary>
    /// Tabs whose content is an activity: each tab's activity is created when the tab is added, and
    /// the current tab's activity is the one resumed with the host's activity.
    /// </summary>
    public class TabHost : FrameLayout
    {
        private readonly List<TabSpec> _tabs = new List<TabSpec>();
        private LocalActivityManager _activities;

        public TabHost(Context context) : base(context)
        {
        }

        public TabHost(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TabWidget TabWidget { get; private set; }

        public FrameLayout TabContentView { get; private set; }

        public int CurrentTab
        {
            get { return _current; }
            set { SetCurrentTab(value); }
        }

        private int _current = -1;

        /// <summary>Finds the TabWidget (@android:id/tabs) and the content frame (@android:id/tabcontent).</summary>
        public void Setup(LocalActivityManager activityGroup)
        {
            TabWidget = FindViewById(Android.Resource.Id.Tabs) as TabWidget;
            if (TabWidget == null)
                throw new Java.Lang.RuntimeException("Your TabHost must have a TabWidget whose id attribute is 'android.R.id.tabs'");
            TabContentView = FindViewById(Android.Resource.Id.TabContent) as FrameLayout;
            if (TabContentView == null)
                throw new Java.Lang.RuntimeException("Your TabHost must have a FrameLayout whose id attribute is 'android.R.id.tabcontent'");
            _activities = activityGroup;
        }

        public TabSpec NewTabSpec(string tag)
        {
            return new TabSpec(tag);
        }

        public void AddTab(TabSpec tabSpec)
        {
            if (tabSpec.Label == null)
                throw new Java.Lang.IllegalArgumentException("you must specify a way to create the tab indicator.");
            if (tabSpec.Content == null)
                throw new Java.Lang.IllegalArgumentException("you must specify a way to create the tab content");
            if (_activities == null)
                throw new Java.Lang.IllegalStateException("Did you forget to call 'public void setup(LocalActivityManager activityGroup)'?");
            var indicator = new LinearLayout(Context) { LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent) };
            indicator.AddView(new TextView(Context) { Id = Android.Resource.Id.Title, Text = tabSpec.Label });
            TabWidget.AddView(indicator);
            _tabs.Add(tabSpec);
            // Android starts an intent tab's activity only when that tab is first shown, not when
            // it is added.
            _activities.Create(tabSpec.Tag, tabSpec.Content);
            if (_current == -1)
                SetCurrentTab(0);
        }

        /// <summary>Shows the tab's activity in the content frame; the previous one pauses, this one resumes.</summary>
        public void SetCurrentTab(int index)
        {
            if (index < 0 || index >= _tabs.Count || index == _current)
                return;
            _current = index;
            var content = _activities.StartActivity(_tabs[index].Tag, _tabs[index].Content);
            // The previous tab's content leaves the frame, so only the current one is a child;
            // Android keeps it there with its visibility set to gone.
            TabContentView.RemoveAllViews();
            if (content != null && content.Parent == null)
                TabContentView.AddView(content);
        }

        public class TabSpec
        {
            internal TabSpec(string tag)
            {
                Tag = tag;
            }

            public string Tag { get; }

            internal string Label { get; private set; }

            internal Intent Content { get; private set; }

            public TabSpec SetIndicator(string label)
            {
                Label = label;
                return this;
            }

            public TabSpec SetContent(Intent intent)
            {
                Content = intent;
                return this;
            }
        }
    }

    /// <summary>A short message shown to the device (see Android.App.Device).</summary>
    public class Toast
    {
        private Toast(Context context, string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        public string Text { get; }

        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(context, text, duration);
        }

        public void Show()
        {
            Device.ShowToast(this);
        }
    }
}

namespace Android.Support.V4.View
{
    using Android.Views;

    /// <summary>Pages through its children; moving to a page reports the scroll and the selection.</summary>
    public class ViewPager : ViewGroup
    {
        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<PageScrolledEventArgs> PageScrolled;

        public int CurrentItem
        {
            get { return _currentItem; }
            set { SetCurrentItem(value, true); }
        }

        private int _currentItem;

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // A negative item is ignored and no upper bound is checked; Android's ViewPager clamps
            // the item to its adapter's range, so a negative item moves it to the first page.
            if (item < 0 || item == _currentItem)
                return;
            _currentItem = item;
            // Only PageScrolled is raised, once, with zero offset, and smoothScroll changes
            // nothing; Android also reports the new page as selected and, for a smooth scroll,
            // raises PageScrolled with changing offsets as the pages move.
            PageScrolled?.Invoke(this, new PageScrolledEventArgs(item, 0f, 0));
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
            {
                Position = position;
                PositionOffset = positionOffset;
                PositionOffsetPixels = positionOffsetPixels;
            }

            public int Position { get; }

            public float PositionOffset { get; }

            public int PositionOffsetPixels { get; }
        }
    }
}
