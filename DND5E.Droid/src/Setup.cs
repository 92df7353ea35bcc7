/*
 * Starts MvvmCross for the Android app: it builds the shared core App, loads the plugins the
 * services rely on and adds a custom "Size" binding.
 */
using MvvmCross.Droid.Platform;
using MvvmCross.Core.Platform;
using MvvmCross.Platform.Platform;
using Android.Content;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Droid.Target;
using Android.Text.Format;
using Android.Widget;
using MvvmCross.Plugins.File;
using DND5E.Core.Models;
using Android.Views;

namespace DND5E.Droid
{
	public class Setup : MvxAndroidSetup
	{
		public Setup(Context applicationContext) : 
			base(applicationContext)
		{        
		}

		protected override IMvxApplication CreateApp()
		{
			return new Core.App();
		}

		protected override IMvxTrace CreateDebugTrace()
		{
			return new MvxDebugTrace();
		}

		protected override void InitializeLastChance ()
		{
			base.InitializeLastChance ();
			// Loaded after the base setup, so IMvxFileStore and the other plugin services resolve
			// when the core and DropboxService ask for them.
			MvvmCross.Plugins.File.PluginLoader.Instance.EnsureLoaded ();
			MvvmCross.Plugins.DownloadCache.PluginLoader.Instance.EnsureLoaded ();
			MvvmCross.Plugins.Json.PluginLoader.Instance.EnsureLoaded();
		}

		protected override void FillTargetFactories (IMvxTargetBindingFactoryRegistry registry)
		{
			// Registered before the base fills in its default targets; it lets a LinearLayout bind
			// "Size" to a Scaling value.
			registry.RegisterCustomBindingFactory<LinearLayout>("Size", (v) => new ViewSizeCustomBinding(v));

			base.FillTargetFactories (registry);
		}


	}


}
