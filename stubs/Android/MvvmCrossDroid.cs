// Stand-in for the Android side of MvvmCross 4 (MvvmCross.Droid, MvvmCross.Binding.Droid, the
// Android parts of the Sqlite, DownloadCache and Json plugins; not served here): the Android setup,
// the splash screen, MvxActivity / MvxTabActivity with view-model loading, the view presenter,
// CreateIntentFor, the bindable list views, and the target-binding registry. Bindings are recorded,
// never run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Platform.Droid
{
    public interface IMvxAndroidGlobals
    {
        Assembly ExecutableAssembly { get; }

        Context ApplicationContext { get; }
    }
}

namespace MvvmCross.Platform.Core
{
    /// <summary>MainView names the namespace; the app calls none of its members.</summary>
    public interface IMvxMainThreadDispatcher
    {
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }

        void SetValue(object value);
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterCustomBindingFactory<TView>(string customName, Func<TView, IMvxTargetBinding> creator) where TView : class;
    }

    /// <summary>Records custom target bindings by view type and name; builds one on request.</summary>
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly List<Tuple<Type, string, Func<object, IMvxTargetBinding>>> _factories = new List<Tuple<Type, string, Func<object, IMvxTargetBinding>>>();

        public void RegisterCustomBindingFactory<TView>(string customName, Func<TView, IMvxTargetBinding> creator) where TView : class
        {
            // Factories are only kept in the list; nothing here builds a binding from them, while
            // MvvmCross's registry creates custom bindings from them when a view's bindings are
            // applied.
            _factories.Add(Tuple.Create(typeof(TView), customName, (Func<object, IMvxTargetBinding>)(view => creator((TView)view))));
        }
    }
}

namespace MvvmCross.Binding.Droid.Target
{
    public abstract class MvxAndroidTargetBinding : IMvxTargetBinding
    {
        protected MvxAndroidTargetBinding(object target)
        {
            Target = target;
        }

        protected object Target { get; private set; }

        public abstract Type TargetType { get; }

        public void SetValue(object value)
        {
            // After Dispose the target is null and SetValueImpl still receives it; MvvmCross's
            // converting target binding skips a null target with a warning instead.
            SetValueImpl(Target, value);
        }

        protected abstract void SetValueImpl(object target, object value);

        public void Dispose()
        {
            Target = null;
        }
    }
}

namespace MvvmCross.Binding.Droid.BindingContext
{
    public interface IMvxAndroidBindingContext
    {
        object DataContext { get; set; }
    }

    public class MvxAndroidBindingContext : IMvxAndroidBindingContext
    {
        public object DataContext { get; set; }
    }
}

namespace MvvmCross.Binding.Droid.Views
{
    /// <summary>Runs a bound item command for a row of ITEMSSOURCE, as the Mvx list views do.</summary>
    internal static class MvxItemCommand
    {
        public static void Execute(ICommand command, IEnumerable itemsSource, int position)
        {
            // A position outside ITEMSSOURCE, or a null ITEMSSOURCE, gives a null item that still
            // reaches CanExecute and Execute; MvvmCross's list views skip a row whose item is
            // null.
            var item = itemsSource?.Cast<object>().ElementAtOrDefault(position);
            if (command != null && command.CanExecute(item))
                command.Execute(item);
        }
    }

    public class MvxListView : ListView
    {
        public MvxListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            base.ItemClick += (s, e) => MvxItemCommand.Execute(ItemClick, ItemsSource, e.Position);
            base.ItemLongClick += (s, e) => MvxItemCommand.Execute(ItemLongClick, ItemsSource, e.Position);
        }

        /// <summary>
        /// Setting ITEMSSOURCE builds no adapter and no rows, so the list keeps no children;
        /// MvvmCross hands it to the list's adapter, which makes a row for each item.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }

        public new ICommand ItemClick { get; set; }

        public new ICommand ItemLongClick { get; set; }
    }

    public class MvxGridView : GridView
    {
        public MvxGridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            base.ItemClick += (s, e) => MvxItemCommand.Execute(ItemClick, ItemsSource, e.Position);
            base.ItemLongClick += (s, e) => MvxItemCommand.Execute(ItemLongClick, ItemsSource, e.Position);
        }

        public IEnumerable ItemsSource { get; set; }

        public new ICommand ItemClick { get; set; }

        public new ICommand ItemLongClick { get; set; }
    }

    public class MvxSpinner : Spinner
    {
        public MvxSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IEnumerable ItemsSource { get; set; }
    }

    /// <summary>A list row: its item template inflated, with the row's item as data context.</summary>
    public class MvxListItemView : FrameLayout
    {
        public MvxListItemView(Context context, int templateId, object source) : base(context)
        {
            DataContext = source;
            if (templateId != 0)
                LayoutInflater.From(context).Inflate(templateId, this, true);
        }

        public object DataContext { get; set; }
    }
}

namespace MvvmCross.Plugins.DownloadCache
{
    /// <summary>Nothing downloads images here; loading the plugin registers nothing.</summary>
    public class PluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
        }
    }
}

namespace MvvmCross.Plugins.Json
{
    /// <summary>The app resolves no JSON service; loading the plugin registers nothing.</summary>
    public class PluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
        }
    }
}

namespace MvvmCross.Plugins.Sqlite.Droid
{
    /// <summary>Connections to database files; a relative name is taken from the personal folder.</summary>
    public class DroidSqliteConnectionFactory : MvvmCross.Plugins.Sqlite.IMvxSqliteConnectionFactory
    {
        public SQLite.SQLiteConnection GetConnection(string address, bool storeDateTimeAsTicks = true)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), address);
            return new SQLite.SQLiteConnection(path, storeDateTimeAsTicks);
        }
    }
}

namespace MvvmCross.Droid.Platform
{
    public abstract class MvxAndroidSetup : MvxSetup, IMvxAndroidGlobals
    {
        protected MvxAndroidSetup(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        public Context ApplicationContext { get; }

        public virtual Assembly ExecutableAssembly => GetType().Assembly;

        /// <summary>The core setup, then the target-binding registry handed to FillTargetFactories.</summary>
        public override void Initialize()
        {
            base.Initialize();
            var registry = new MvxTargetBindingFactoryRegistry();
            Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
            FillTargetFactories(registry);
        }

        protected override void InitializePlatformServices()
        {
            Mvx.RegisterSingleton<IMvxAndroidGlobals>(this);
            Mvx.RegisterSingleton(CreateViewPresenter());
        }

        protected virtual IMvxViewPresenter CreateViewPresenter()
        {
            return new MvxAndroidViewPresenter();
        }

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }
    }

    public class MvxDebugTrace : IMvxTrace
    {
        public void Trace(string tag, string message)
        {
            System.Diagnostics.Debug.WriteLine(tag + ": " + message);
        }
    }

    /// <summary>One setup per launched app: the type named Setup in the app's assembly, built with the application context.</summary>
    public static class MvxAndroidSetupSingleton
    {
        private static MvxAndroidSetup _setup;

        public static MvxAndroidSetup EnsureInitialized(Context applicationContext, Assembly appAssembly)
        {
            if (_setup != null)
                return _setup;
            var setupType = appAssembly.GetTypes().FirstOrDefault(t => t.Name == "Setup" && typeof(MvxAndroidSetup).IsAssignableFrom(t));
            if (setupType == null)
                throw new InvalidOperationException("Could not find a Setup class in " + appAssembly.GetName().Name);
            _setup = (MvxAndroidSetup)Activator.CreateInstance(setupType, applicationContext);
            _setup.Initialize();
            return _setup;
        }

        internal static void Reset()
        {
            _setup = null;
        }
    }
}

namespace MvvmCross.Droid.Views
{
    public interface IMvxAndroidView
    {
        IMvxViewModel ViewModel { get; set; }
    }

    /// <summary>Where an activity's view model comes from: the instance CreateIntentFor put in, or the request the presenter sent.</summary>
    internal static class MvxIntentViewModels
    {
        /// <summary>
        /// The extras carry the objects themselves; MvvmCross puts the request into the intent as
        /// serialized text and a sub view model as an index into its child view-model cache.
        /// </summary>
        public const string SubViewModelKey = "MvxSubViewModel";
        public const string LaunchDataKey = "MvxLaunchData";

        public static IMvxViewModel Load(Intent intent)
        {
            var instance = intent?.Extras.Get(SubViewModelKey) as IMvxViewModel;
            if (instance != null)
                return instance;
            var request = intent?.Extras.Get(LaunchDataKey) as MvxViewModelRequest;
            return request == null ? null : Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request);
        }

        /// <summary>The activity type XView of the app for XViewModel.</summary>
        public static Intent CreateIntent(Type viewModelType)
        {
            var assembly = Mvx.Resolve<IMvxAndroidGlobals>().ExecutableAssembly;
            // Views are matched by name alone, e.g. AuditViewModel gives AuditView and Audit also
            // gives AuditView; MvvmCross also matches a view by the view-model type its ViewModel
            // property declares.
            var name = viewModelType.Name.EndsWith("ViewModel", StringComparison.Ordinal) ? viewModelType.Name.Substring(0, viewModelType.Name.Length - "Model".Length) : viewModelType.Name + "View";
            var viewType = assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Activity).IsAssignableFrom(t) && typeof(IMvxAndroidView).IsAssignableFrom(t));
            if (viewType == null)
                throw new KeyNotFoundException("Could not find view for " + viewModelType.FullName);
            return new Intent(Application.Context, viewType);
        }
    }

    public class MvxActivity : Activity, IMvxAndroidView
    {
        public IMvxAndroidBindingContext BindingContext { get; } = new MvxAndroidBindingContext();

        public object DataContext
        {
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return DataContext as IMvxViewModel; }
            set { DataContext = value; }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (ViewModel == null)
                ViewModel = MvxIntentViewModels.Load(Intent);
        }
    }

    public class MvxTabActivity : TabActivity, IMvxAndroidView
    {
        public IMvxAndroidBindingContext BindingContext { get; } = new MvxAndroidBindingContext();

        public object DataContext
        {
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return DataContext as IMvxViewModel; }
            set { DataContext = value; }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (ViewModel == null)
                ViewModel = MvxIntentViewModels.Load(Intent);
        }
    }

    /// <summary>
    /// Runs the app's Setup when created, and shows the app's first view model each time it is
    /// resumed, as MvvmCross 4's splash screen does.
    /// </summary>
    public abstract class MvxSplashScreenActivity : MvxActivity
    {
        private readonly int _resourceId;

        protected MvxSplashScreenActivity(int resourceId)
        {
            _resourceId = resourceId;
        }

        protected override void OnCreate(Bundle bundle)
        {
            RequestWindowFeature(WindowFeatures.NoTitle);
            // Setup runs to the end here, before the layout is set; MvvmCross's splash screen
            // finishes setup on a background thread and navigates once it completes.
            MvxAndroidSetupSingleton.EnsureInitialized(ApplicationContext, GetType().Assembly);
            base.OnCreate(bundle);
            SetContentView(_resourceId);
        }

        protected override void OnResume()
        {
            base.OnResume();
            TriggerFirstNavigate();
        }

        protected virtual void TriggerFirstNavigate()
        {
            Mvx.Resolve<IMvxAppStart>().Start();
        }
    }

    public static class MvxAndroidViewExtensions
    {
        /// <summary>An intent for the view of an existing view model (e.g. a tab's), which the activity takes as it is.</summary>
        public static Intent CreateIntentFor(this IMvxAndroidView view, IMvxViewModel subViewModel)
        {
            var intent = MvxIntentViewModels.CreateIntent(subViewModel.GetType());
            intent.Extras.Put(MvxIntentViewModels.SubViewModelKey, subViewModel);
            return intent;
        }
    }

    /// <summary>Shows XViewModel as the activity XView; closes a view model by finishing its activity.</summary>
    public class MvxAndroidViewPresenter : IMvxViewPresenter
    {
        public virtual void Show(MvxViewModelRequest request)
        {
            var intent = MvxIntentViewModels.CreateIntent(request.ViewModelType);
            intent.Extras.Put(MvxIntentViewModels.LaunchDataKey, request);
            (Device.Foreground ?? Application.Context).StartActivity(intent);
        }

        public virtual void Close(IMvxViewModel viewModel)
        {
            // Activities not finishing are searched newest first, each activity group followed by
            // its child activities; MvvmCross finishes only the top activity, and only if it shows
            // the view model, else warns and ignores the close.
            var activity = Device.Activities.Reverse()
                                 .SelectMany(a => new[] { a }.Concat((a as ActivityGroup)?.LocalActivityManager.Activities ?? Enumerable.Empty<Activity>()))
                                 .FirstOrDefault(a => !a.IsFinishing && (a as IMvxAndroidView)?.ViewModel == viewModel);
            if (activity == null)
            {
                Mvx.Resolve<IMvxTrace>().Trace("Warning", "Ignoring close for viewmodel " + viewModel.GetType().Name + ": no activity shows it");
                return;
            }
            activity.Finish();
        }
    }
}
