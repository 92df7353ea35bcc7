// Stand-in for Mono.Android (not available without the Android workload): Android.App with the
// activity lifecycle, activity groups and tabs, alert dialogs, the application context, and
// `Device`, the hook through which a host plays the device (launch, main looper, back key,
// toasts and dialogs shown, the activity stack).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public string Icon { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

    }

    public class Application : Context
    {
        /// <summary>The application context; set when the device launches the app.</summary>
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        private enum State
        {
            New,
            Created,
            Resumed,
            Paused,
            Destroyed
        }

        private State _state;

        public Intent Intent { get; set; }

        /// <summary>The activity group (e.g. a tab activity) this one is embedded in, or null.</summary>
        public Activity Parent { get; internal set; }

        public bool IsFinishing { get; private set; }

        /// <summary>Stand-in: the root of the view tree set by SetContentView, or null.</summary>
        public View ContentView { get; private set; }

        public string Title => GetType().GetCustomAttribute<ActivityAttribute>()?.Label ?? GetType().Name;

        /// <summary>Nothing is drawn, so a feature changes nothing; asked after the content is set, it fails as on Android.</summary>
        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            if (ContentView != null)
                throw new AndroidRuntimeException("requestFeature() must be called before adding content");
            return true;
        }

        /// <summary>Inflates the layout resource (Resources/layout/NAME.axml) as the activity's content.</summary>
        public virtual void SetContentView(int layoutResID)
        {
            SetContentView(LayoutInflater.From(this).Inflate(layoutResID, null));
        }

        public virtual void SetContentView(View view)
        {
            ContentView = view;
            OnContentChanged();
        }

        public virtual void OnContentChanged()
        {
        }

        public View FindViewById(int id)
        {
            return ContentView?.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return ContentView?.FindViewById<T>(id);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>Asks the system to close this activity; it happens on the main looper's next pass.</summary>
        public virtual void Finish()
        {
            if (Parent != null)
            {
                Parent.FinishFromChild(this);
                return;
            }
            IsFinishing = true;
            Device.FinishActivity(this);
        }

        public virtual void FinishFromChild(Activity child)
        {
            Finish();
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            _state = State.Created;
            OnCreate(savedInstanceState);
        }

        internal void PerformResume()
        {
            if (_state != State.Created && _state != State.Paused)
                return;
            _state = State.Resumed;
            OnResume();
        }

        internal void PerformPause()
        {
            if (_state != State.Resumed)
                return;
            _state = State.Paused;
            OnPause();
        }

        internal void PerformDestroy()
        {
            if (_state == State.Destroyed)
                return;
            PerformPause();
            _state = State.Destroyed;
            OnDestroy();
        }
    }

    /// <summary>Runs embedded activities (an activity group's children) in step with their parent.</summary>
    public class LocalActivityManager
    {
        private readonly Activity _parent;
        private readonly List<KeyValuePair<string, Activity>> _activities = new List<KeyValuePair<string, Activity>>();
        private bool _resumed;

        internal LocalActivityManager(Activity parent)
        {
            _parent = parent;
        }

        public Activity CurrentActivity { get; private set; }

        internal IEnumerable<Activity> Activities => _activities.Select(p => p.Value);

        public Activity GetActivity(string id)
        {
            return _activities.FirstOrDefault(p => p.Key == id).Value;
        }

        /// <summary>Creates the embedded activity for the id (OnCreate), once.</summary>
        internal Activity Create(string id, Intent intent)
        {
            var activity = GetActivity(id);
            if (activity != null)
                return activity;
            activity = (Activity)Activator.CreateInstance(intent.ActivityType, true);
            activity.Parent = _parent;
            activity.Intent = intent;
            _activities.Add(new KeyValuePair<string, Activity>(id, activity));
            activity.PerformCreate(null);
            return activity;
        }

        /// <summary>Makes the id's activity the current one (creating it if needed) and returns its content.</summary>
        public View StartActivity(string id, Intent intent)
        {
            var activity = Create(id, intent);
            if (CurrentActivity != activity)
            {
                CurrentActivity?.PerformPause();
                CurrentActivity = activity;
                if (_resumed)
                    activity.PerformResume();
            }
            return activity.ContentView;
        }

        internal void DispatchResume()
        {
            _resumed = true;
            CurrentActivity?.PerformResume();
        }

        internal void DispatchPause()
        {
            _resumed = false;
            CurrentActivity?.PerformPause();
        }

        internal void DispatchDestroy()
        {
            foreach (var activity in Activities.ToList())
                activity.PerformDestroy();
        }
    }

    public class ActivityGroup : Activity
    {
        public ActivityGroup()
        {
            LocalActivityManager = new LocalActivityManager(this);
        }

        public LocalActivityManager LocalActivityManager { get; }

        public Activity CurrentActivity => LocalActivityManager.CurrentActivity;

        protected override void OnResume()
        {
            base.OnResume();
            LocalActivityManager.DispatchResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
            LocalActivityManager.DispatchPause();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            LocalActivityManager.DispatchDestroy();
        }

        /// <summary>The back key goes to the embedded activity on screen.</summary>
        public override void OnBackPressed()
        {
            if (CurrentActivity != null)
                CurrentActivity.OnBackPressed();
            else
                base.OnBackPressed();
        }
    }

    public class TabActivity : ActivityGroup
    {
        private TabHost _tabHost;

        /// <summary>The content's @android:id/tabhost; without content, the default tab layout is set first.</summary>
        public TabHost TabHost
        {
            get
            {
                if (_tabHost == null && ContentView == null)
                    SetContentView(defaultTabContent());
                return _tabHost;
            }
        }

        public override void OnContentChanged()
        {
            base.OnContentChanged();
            _tabHost = FindViewById(Android.Resource.Id.TabHost) as TabHost;
            if (_tabHost == null)
                throw new Java.Lang.RuntimeException("Your content must have a TabHost whose id attribute is 'android.R.id.tabhost'");
            _tabHost.Setup(LocalActivityManager);
        }

        private View defaultTabContent()
        {
            var host = new TabHost(this) { Id = Android.Resource.Id.TabHost };
            var column = new LinearLayout(this);
            column.AddView(new TabWidget(this) { Id = Android.Resource.Id.Tabs });
            column.AddView(new FrameLayout(this) { Id = Android.Resource.Id.TabContent });
            host.AddView(column);
            return host;
        }
    }

    public class AlertDialog
    {
        private readonly List<Button> _buttons = new List<Button>();

        private AlertDialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public bool IsShowing { get; private set; }

        /// <summary>Stand-in: the button texts, positive first, then negative, then neutral.</summary>
        public IList<string> ButtonTexts => _buttons.OrderBy(b => -b.Which).Select(b => b.Text).ToList();

        public void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            Device.ShowDialog(this);
        }

        public void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            Device.DismissDialog(this);
        }

        public void Cancel()
        {
            Dismiss();
        }

        /// <summary>Stand-in: the user presses the button with that text; the dialog closes and the button's handler runs.</summary>
        public void Press(string buttonText)
        {
            var button = _buttons.FirstOrDefault(b => b.Text == buttonText)
                         ?? _buttons.FirstOrDefault(b => string.Equals(b.Text, buttonText, StringComparison.OrdinalIgnoreCase));
            if (button == null)
                throw new ArgumentException("The dialog has no button \"" + buttonText + "\"; it has: " + string.Join(", ", ButtonTexts));
            Dismiss();
            button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
        }

        private class Button
        {
            public string Text;
            public int Which;
            public EventHandler<DialogClickEventArgs> Handler;
        }

        public class Builder
        {
            private readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _dialog.Message = message;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                _dialog.Cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return setButton(-1, text, handler);
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return setButton(-2, text, handler);
            }

            public AlertDialog Create()
            {
                return _dialog;
            }

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }

            private Builder setButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._buttons.RemoveAll(b => b.Which == which);
                _dialog._buttons.Add(new Button { Text = text, Which = which, Handler = handler });
                return this;
            }
        }
    }

    /// <summary>
    /// The main looper: work posted to the UI thread (await continuations, posted actions) waits
    /// here until the device runs it.
    /// </summary>
    public sealed class UiLooper : SynchronizationContext
    {
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly AutoResetEvent _posted = new AutoResetEvent(false);

        public UiLooper()
        {
            Thread = Thread.CurrentThread;
        }

        public Thread Thread { get; }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_queue)
                _queue.Enqueue(() => d(state));
            _posted.Set();
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(s =>
                {
                    try
                    {
                        d(s);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, state);
                done.Wait();
                if (error != null)
                    ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        internal bool TryTake(out Action work)
        {
            lock (_queue)
            {
                work = _queue.Count > 0 ? _queue.Dequeue() : null;
                return work != null;
            }
        }

        internal bool WaitForWork(TimeSpan timeout)
        {
            return _posted.WaitOne(timeout);
        }
    }

    /// <summary>
    /// The device the app runs on, for a host to play: it launches the app, runs the main looper,
    /// keeps the activity stack, presses back, and shows toasts and dialogs (to the events below,
    /// and in the list Toasts).
    /// </summary>
    public static class Device
    {
        private static readonly List<Activity> _activities = new List<Activity>();
        private static readonly List<AlertDialog> _dialogs = new List<AlertDialog>();
        private static readonly List<string> _toasts = new List<string>();

        /// <summary>The screen: 1280 x 800 px at 160 dpi, a large (10") tablet.</summary>
        public static DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1280, HeightPixels = 800, Density = 1f };

        public static ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeXlarge | ScreenLayout.LongYes;

        /// <summary>How long RunPending waits for more posted work (from other threads) before it returns.</summary>
        public static TimeSpan QuietPeriod { get; set; } = TimeSpan.FromMilliseconds(50);

        public static Assembly AppAssembly { get; private set; }

        /// <summary>The app's output folder, holding its Resources/ and Assets/ folders.</summary>
        public static string AppFolder => AppAssembly != null ? Path.GetDirectoryName(AppAssembly.Location) : AppContext.BaseDirectory;

        public static UiLooper Looper { get; private set; }

        private static bool _documentsDirSet;

        /// <summary>The app's files folder: Environment.SpecialFolder.Personal, $HOME from the launch on; created at launch.</summary>
        public static string PersonalFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify);

        public static Resources Resources { get; private set; } = new Resources(DisplayMetrics, new Configuration { ScreenLayout = ScreenLayout.SizeXlarge | ScreenLayout.LongYes });

        public static AssetManager Assets => new AssetManager(Path.Combine(AppFolder, "Assets"));

        /// <summary>The task's activity stack, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities => _activities;

        /// <summary>The activity on top of the stack.</summary>
        public static Activity Foreground => _activities.LastOrDefault();

        /// <summary>What the user sees: the foreground activity, or the current tab's activity in it.</summary>
        public static Activity ForegroundScreen => (Foreground as ActivityGroup)?.CurrentActivity ?? Foreground;

        /// <summary>Every toast shown since the launch, oldest first.</summary>
        public static IReadOnlyList<string> Toasts => _toasts;

        /// <summary>The dialog on top, or null.</summary>
        public static AlertDialog OpenDialog => _dialogs.LastOrDefault();

        public static event Action<Toast> ToastShown;

        public static event Action<AlertDialog> DialogShown;

        /// <summary>
        /// Starts the app as the launcher does: the calling thread becomes its UI thread, and the
        /// activity marked MainLauncher = true is started; returns the foreground activity once
        /// the looper is idle.
        /// </summary>
        public static Activity Launch(Assembly app)
        {
            var launcher = app.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (launcher == null)
                throw new InvalidOperationException("No activity in " + app.GetName().Name + " has [Activity(MainLauncher = true)]");
            _activities.Clear();
            _dialogs.Clear();
            _toasts.Clear();
            AppAssembly = app;
            // The app's files folder (SpecialFolder.Personal) is $HOME here: .NET would answer
            // $HOME/Documents, so XDG_DOCUMENTS_DIR is pointed at $HOME unless the caller set it.
            // The folder always exists on a device; .NET answers "" for a missing one.
            if (_documentsDirSet || string.IsNullOrEmpty(Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR")))
            {
                Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
                _documentsDirSet = true;
            }
            Directory.CreateDirectory(PersonalFolder);
            Looper = new UiLooper();
            SynchronizationContext.SetSynchronizationContext(Looper);
            Resources = new Resources(DisplayMetrics, new Configuration { ScreenLayout = ScreenLayout });
            Application.Context = new Application();
            MvvmCross.Droid.Platform.MvxAndroidSetupSingleton.Reset();
            StartActivity(new Intent(Application.Context, launcher));
            RunPending();
            return Foreground;
        }

        /// <summary>Queues work for the UI thread.</summary>
        public static void Post(Action action)
        {
            if (Looper == null)
                throw new InvalidOperationException("The app is not launched");
            Looper.Post(_ => action(), null);
        }

        /// <summary>
        /// Runs posted UI work until the looper stays idle for QuietPeriod; then throws what the
        /// work threw (an app crash), if anything.
        /// </summary>
        public static void RunPending()
        {
            if (Looper == null)
                return;
            var errors = new List<Exception>();
            do
            {
                Action work;
                while (Looper.TryTake(out work))
                {
                    try
                    {
                        work();
                    }
                    catch (Exception e)
                    {
                        errors.Add(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                    }
                }
            }
            while (Looper.WaitForWork(QuietPeriod));
            if (errors.Count == 1)
                ExceptionDispatchInfo.Capture(errors[0]).Throw();
            if (errors.Count > 1)
                throw new AggregateException(errors);
        }

        /// <summary>Waits until work is posted to the UI thread, at most for the timeout; true if some was.</summary>
        public static bool WaitForPosted(TimeSpan timeout)
        {
            return Looper != null && Looper.WaitForWork(timeout);
        }

        /// <summary>The back key: closes a cancelable dialog, else goes to the foreground activity.</summary>
        public static void Back()
        {
            var dialog = OpenDialog;
            if (dialog != null)
            {
                if (dialog.Cancelable)
                    dialog.Cancel();
                return;
            }
            Foreground?.OnBackPressed();
        }

        /// <summary>What a drag started by View.StartDrag carries until it is dropped, or null.</summary>
        public static ClipData Dragging { get; internal set; }

        /// <summary>
        /// Ends the drag over the views under the finger, deepest first: the first that takes the
        /// drag's Entered event gets its Drop. Returns whether one took it.
        /// </summary>
        public static bool Drop(params View[] under)
        {
            var data = Dragging;
            Dragging = null;
            var target = data == null ? null : under.FirstOrDefault(v => v != null && v.DispatchDragEvent(new DragEvent(DragAction.Entered, data)));
            return target != null && target.DispatchDragEvent(new DragEvent(DragAction.Drop, data));
        }

        /// <summary>The user leaves the app (the home key): the foreground activity pauses.</summary>
        public static void Leave()
        {
            Foreground?.PerformPause();
        }

        /// <summary>Presses a button of the open dialog by its text.</summary>
        public static void Answer(string buttonText)
        {
            var dialog = OpenDialog;
            if (dialog == null)
                throw new InvalidOperationException("No dialog is open");
            dialog.Press(buttonText);
        }

        /// <summary>Stand-in: the foreground activity's tabs as the tab bar shows them (title, visible, current); empty without tabs.</summary>
        public static IList<Tuple<string, bool, bool>> Tabs
        {
            get
            {
                var host = Foreground is TabActivity ? Foreground.FindViewById(Android.Resource.Id.TabHost) as TabHost : null;
                return Enumerable.Range(0, host?.TabWidget.TabCount ?? 0)
                                 .Select(i => Tuple.Create(tabTitle(host, i), host.TabWidget.GetChildTabViewAt(i).Visibility == ViewStates.Visible, i == host.CurrentTab)).ToList();
            }
        }

        /// <summary>Taps the visible tab with that title (ignoring case) in the foreground activity's tab bar.</summary>
        public static void TapTab(string title)
        {
            var host = Foreground is TabActivity ? Foreground.FindViewById(Android.Resource.Id.TabHost) as TabHost : null;
            if (host == null)
                throw new InvalidOperationException("The screen has no tabs");
            var index = Enumerable.Range(0, host.TabWidget.TabCount).FirstOrDefault(i => string.Equals(tabTitle(host, i), title, StringComparison.OrdinalIgnoreCase), -1);
            if (index < 0 || host.TabWidget.GetChildTabViewAt(index).Visibility != ViewStates.Visible)
                throw new InvalidOperationException(index < 0 ? "No tab " + title : "Tab " + title + " is hidden");
            host.CurrentTab = index;
        }

        private static string tabTitle(TabHost host, int index)
        {
            return host.TabWidget.GetChildTabViewAt(index)?.FindViewById<TextView>(Android.Resource.Id.Title)?.Text;
        }

        /// <summary>Starts the intent's activity on the next looper pass: the foreground one pauses, the new one is created and resumed.</summary>
        public static void StartActivity(Intent intent)
        {
            Post(() => start(intent));
        }

        internal static void FinishActivity(Activity activity)
        {
            Post(() => finish(activity));
        }

        internal static void ShowToast(Toast toast)
        {
            _toasts.Add(toast.Text);
            ToastShown?.Invoke(toast);
        }

        internal static void ShowDialog(AlertDialog dialog)
        {
            _dialogs.Add(dialog);
            DialogShown?.Invoke(dialog);
        }

        internal static void DismissDialog(AlertDialog dialog)
        {
            _dialogs.Remove(dialog);
        }

        private static void start(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.ActivityType, true);
            activity.Intent = intent;
            var previous = Foreground;
            previous?.PerformPause();
            _activities.Add(activity);
            try
            {
                activity.PerformCreate(null);
            }
            catch
            {
                // The app would crash here; the stand-in drops the half-made activity instead.
                _activities.Remove(activity);
                previous?.PerformResume();
                throw;
            }
            if (!activity.IsFinishing)
                activity.PerformResume();
        }

        private static void finish(Activity activity)
        {
            var index = _activities.IndexOf(activity);
            if (index < 0)
                return;
            var wasOnTop = index == _activities.Count - 1;
            activity.PerformPause();
            _activities.RemoveAt(index);
            if (wasOnTop)
                Foreground?.PerformResume();
            activity.PerformDestroy();
        }
    }
}
