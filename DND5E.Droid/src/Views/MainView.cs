/*
 * Hosts the tabbed main screen. It registers platform services, records display sizes in static
 * App properties in both dp and pixels, and copies the bundled database into app storage when not
 * yet configured. It then sets the review prompt's values and builds eight tabs, each launched
 * from a child view model of MainViewModel. Only Adventures and Tools start visible, and
 * MainViewModel's ShowTabsEvent and HideTabsEvent toggle the other six through showTabs and
 * hideTabs. The current adventure is saved whenever the activity pauses.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AuditApp.Android;
using DND5E.Core;
using DND5E.Core.Services;
using DND5E.Core.ViewModels;
using DND5E.Droid.Services;
using Dropbox.CoreApi.Android;
using Environment = System.Environment;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Plugins.Sqlite;
using MvvmCross.Plugins.Sqlite.Droid;
using MvvmCross.Platform.Droid;
using MvvmCross.Platform.Core;

namespace DND5E.Droid.Views
{
    [Activity(Label = "View for MainViewModel", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainView : MvxTabActivity
    {
        private bool _tabsVisible;
        public static DropboxApi DropboxApi;
        private IAlertService _alertService;

        protected MainViewModel MainViewModel
        {
            get { return (MainViewModel)ViewModel; }
        }

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                /*
                * Database Related
                */

                //Setup Data
                Mvx.RegisterType<IMvxSqliteConnectionFactory, DroidSqliteConnectionFactory>();

                // Registered before base.OnCreate and before the Resolve calls below that depend
                // on them. Each singleton is built on its first resolve and then shared.
                Mvx.LazyConstructAndRegisterSingleton<IAlertService, AlertService>();
                Mvx.LazyConstructAndRegisterSingleton<IDropboxService, DropboxService>();
                Mvx.LazyConstructAndRegisterSingleton<IFileFixerService, DroidFileFixerService>();
                base.OnCreate(bundle);
                _alertService = Mvx.Resolve<IAlertService>();

                var dataService = Mvx.Resolve<IDataService>();


                RequestWindowFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.TabsView);
                
                /* Figure out Size Issues:
                 */
                DisplayMetrics metrics = Resources.DisplayMetrics;

                // Converted through convertPixelsToDp, so 1080 px at density 3.0 gives 360 dp; the
                // raw pixel counts are stored alongside.
                App.ScreenWidth = convertPixelsToDp(metrics.WidthPixels);
                App.ScreenHeight = convertPixelsToDp(metrics.HeightPixels);
                App.ScreenWidthInPx = metrics.WidthPixels;
                App.ScreenHeightInPx = metrics.HeightPixels;

                var sizeName = getSizeName(this);

                AlertService.CurrentContext = this;

                // Runs only while the flag is false. It copies the SELLADOR.db asset into the
                // Personal folder, replacing any existing file because of FileMode.Create, and
                // then connects to the copy. ReadWriteStream closes the output first, so the file
                // is fully written before Connect opens it.
                if (!MainViewModel.DatabaseConfigured)
                {
                    //Setup Data
                    var personalFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    var path = System.IO.Path.Combine(personalFolder, "SELLADOR.db");
                    
                    var data = Assets.Open("SELLADOR.db");
                    System.IO.Stream outputStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                    ReadWriteStream(data, outputStream);

                    //Open New Connection
                    dataService.Connect(path);

                    MainViewModel.DatabaseConfigured = true;
                }

                //Wire up Review Prompts
                var audit = AndroidPlaystoreAudit.Instance;

                audit.PromptTitle = "Review DM Minion 5E";
                audit.ReviewAppStoreButtonText = "Submit a Review";
                // Ten seconds, two uses and one hour, respectively.
                audit.TimeUntilPrompt = new TimeSpan(0, 0, 10);
                audit.UsesUntilPrompt = 2;
                audit.RemindLaterTimeToWait = new TimeSpan(1, 0, 0);
                
                // Tabs are added in a fixed order, giving indices 0 Adventures, 1 Notes, 2
                // Players, 3 Monsters, 4 Encounters, 5 Camp, 6 Options and 7 Tools. All the
                // index-based visibility code depends on this order.
                var adventuresTab = TabHost.NewTabSpec("Adventures");
                adventuresTab.SetIndicator("Adventures");
                adventuresTab.SetContent(this.CreateIntentFor(MainViewModel.AdventuresViewModel));
                TabHost.AddTab(adventuresTab);

                var notesTab = TabHost.NewTabSpec("Notes");
                notesTab.SetIndicator("Notes");
                notesTab.SetContent(this.CreateIntentFor(MainViewModel.NotesViewModel));
                TabHost.AddTab(notesTab);

                var playersTab = TabHost.NewTabSpec("Players");
                playersTab.SetIndicator("Players");
                playersTab.SetContent(this.CreateIntentFor(MainViewModel.PlayersViewModel));
                TabHost.AddTab(playersTab);

                var monstersTab = TabHost.NewTabSpec("Monsters");
                monstersTab.SetIndicator("Monsters");
                monstersTab.SetContent(this.CreateIntentFor(MainViewModel.MonstersViewModel));
                TabHost.AddTab(monstersTab);

                var encountersTab = TabHost.NewTabSpec("Encounters");
                encountersTab.SetIndicator("Encounters");
                encountersTab.SetContent(this.CreateIntentFor(MainViewModel.EncountersViewModel));
                TabHost.AddTab(encountersTab);

                var campTab = TabHost.NewTabSpec("Camp");
                campTab.SetIndicator("Camp");
                campTab.SetContent(this.CreateIntentFor(MainViewModel.CampViewModel));
                TabHost.AddTab(campTab);

                var optionsTab = TabHost.NewTabSpec("Options");
                optionsTab.SetIndicator("Options");
                optionsTab.SetContent(this.CreateIntentFor(MainViewModel.OptionsViewModel));
                TabHost.AddTab(optionsTab);

                var toolsTab = TabHost.NewTabSpec("Tools");
                toolsTab.SetIndicator("Tools");
                toolsTab.SetContent(this.CreateIntentFor(MainViewModel.ToolsViewModel));
                TabHost.AddTab(toolsTab);

                var internalTabs = FindViewById<TabHost>(Android.Resource.Id.TabHost);

                // Hides indices 1 to 6, leaving only Adventures and Tools until showTabs runs.
                internalTabs.TabWidget.GetChildTabViewAt(1).Visibility = ViewStates.Gone;
                internalTabs.TabWidget.GetChildTabViewAt(2).Visibility = ViewStates.Gone;
                internalTabs.TabWidget.GetChildTabViewAt(3).Visibility = ViewStates.Gone;
                internalTabs.TabWidget.GetChildTabViewAt(4).Visibility = ViewStates.Gone;
                internalTabs.TabWidget.GetChildTabViewAt(5).Visibility = ViewStates.Gone;
                internalTabs.TabWidget.GetChildTabViewAt(6).Visibility = ViewStates.Gone;

                // On "normal" screens all eight tab titles drop to 6 dip; the loop bound of 8
                // matches the number of tabs added.
                if (sizeName == "normal")
                {
                    //Shrink the font for the tab headings
                    for (int i = 0; i < 8; i++)
                    {
                        var tv = internalTabs.TabWidget.GetChildTabViewAt(i).FindViewById<TextView>(Android.Resource.Id.Title);
                        tv.SetTextSize(ComplexUnitType.Dip, 6.0f);
                    }
                }

                // Lets showTabs run its work only while the tabs are hidden.
                _tabsVisible = false;

                //Handle Tab Showing
                MainViewModel.ShowTabsEvent += showTabs;
                // Attached after the tabs exist, since both handlers look up the TabHost and index
                // its children.
                MainViewModel.HideTabsEvent += hideTabs;
            }
            catch (Exception ex)
            {
                // Resolves the service afresh rather than using _alertService, which is unassigned
                // if the failure came earlier.
                Mvx.Resolve<IAlertService>().ReportError(ex.Message, ex.StackTrace);
            }

        }

        /// <summary>
        /// Masks the layout value with SizeMask to keep only the size bits, then maps the four
        /// known sizes to lowercase names. Any other value returns "undefined".
        /// </summary>
        private string getSizeName(Context context)
        {
            var size = context.Resources.Configuration.ScreenLayout;

            size = size & Android.Content.Res.ScreenLayout.SizeMask;

            switch (size)
            {
                case Android.Content.Res.ScreenLayout.SizeSmall:
                    return "small";
                case Android.Content.Res.ScreenLayout.SizeNormal:
                    return "normal";
                case Android.Content.Res.ScreenLayout.SizeLarge:
                    return "large";
                case Android.Content.Res.ScreenLayout.SizeXlarge:
                    return "xlarge";
                default:
                    return "undefined";
            }
        }

        /// <summary>
        /// Divides by the display density and truncates toward zero: 1000 px at density 3.0 is
        /// 333.33, returned as 333.
        /// </summary>
        private int convertPixelsToDp(float pixelValue)
        {
            return (int) ((pixelValue)/Resources.DisplayMetrics.Density);
        }

        /// <summary>
        /// Copies in 256-byte chunks until Read returns 0, so a short read just writes fewer bytes.
        /// Both streams are closed at the end, so neither can be reused by the caller.
        /// </summary>
        private void ReadWriteStream(Stream readStream, Stream writeStream)
        {
            var bufferSize = 256;
            var buffer = new byte[bufferSize];
            int bytesRead = readStream.Read(buffer, 0, bufferSize);
            while (bytesRead > 0)
            {
                writeStream.Write(buffer, 0, bytesRead);
                bytesRead = readStream.Read(buffer, 0, bufferSize);
            } 

            readStream.Close();
            writeStream.Close();
        }

        /// <summary>
        /// Returns at once if the six tabs are already shown; otherwise it makes indices 1 to 6
        /// visible and records that in _tabsVisible.
        /// </summary>
        private void showTabs(object source, EventArgs args)
        {
            if (_tabsVisible)
            {
                return;
            }

            var tabs = FindViewById<TabHost>(Android.Resource.Id.TabHost);

            tabs.TabWidget.GetChildTabViewAt(1).Visibility = ViewStates.Visible;
            tabs.TabWidget.GetChildTabViewAt(2).Visibility = ViewStates.Visible;
            tabs.TabWidget.GetChildTabViewAt(3).Visibility = ViewStates.Visible;
            tabs.TabWidget.GetChildTabViewAt(4).Visibility = ViewStates.Visible;
            tabs.TabWidget.GetChildTabViewAt(5).Visibility = ViewStates.Visible;
            tabs.TabWidget.GetChildTabViewAt(6).Visibility = ViewStates.Visible;

            _tabsVisible = true;
        }

        /// <summary>
        /// Hides tabs 1 to 6 again, as before any adventure was open.
        /// </summary>
        private void hideTabs(object source, EventArgs args)
        {
            var tabs = FindViewById<TabHost>(Android.Resource.Id.TabHost);

            // Runs whether or not the tabs are visible; repeating it leaves the same state.
            for (int i = 1; i <= 6; i++)
                tabs.TabWidget.GetChildTabViewAt(i).Visibility = ViewStates.Gone;

            _tabsVisible = false;
        }

        /// <summary>
        /// Saves the current adventure every time this activity pauses, including when it moves to
        /// the background.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            MainViewModel.SaveCurrentAdventure();
        }
    }
}
