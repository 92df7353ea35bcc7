/*
 * These tests check what launching the app leaves behind and whether the layouts bind to real
 * members. The first two use TestApp to look at the first screen, the visible tabs and the
 * database copied into the home folder. The third does not start the app: it reads the layout
 * files from the test output, pairs each layout with a view model type, and uses reflection to
 * follow every MvxBind source path. For list views with an item template it checks the template
 * against the list's item type, recursing through nested templates.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using DND5E.Core.Services;
using DND5E.Core.ViewModels;
using DND5E.Core.ViewModels.Adventures;
using MvvmCross.Platform;
using Xunit;

namespace DND5E.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheAppStartsOnTheMainScreenWithAdventuresAndToolsShown()
        {
            using (var app = new TestApp())
            {
                Assert.Empty(app.Screen<AdventuresViewModel>().Adventures);
                // The first screen in front is the main view, whose type is MainView.
                Assert.Equal("MainView", Device.Foreground.GetType().Name);
                // Launching places the database file in the scratch home folder, and the data
                // service reads monsters such as the Troll from it.
                Assert.True(File.Exists(Path.Combine(app.Home, "SELLADOR.db")));
                Assert.Contains(Mvx.Resolve<IDataService>().GetMonsters(), m => m.Name == "Troll");
                // Each tab is a pair of name and shown flag; with no adventure opened, only
                // Adventures and Tools are shown.
                Assert.Equal(new[] { "Adventures", "Tools" }, Device.Tabs.Where(t => t.Item2).Select(t => t.Item1));
            }
        }

        /// <summary>A larger database left from an earlier run is replaced by the whole starter database, with nothing of it left over.</summary>
        [Fact]
        public void TheStarterDatabaseReplacesALargerOneLeftFromAnEarlierRun()
        {
            using (var app = new TestApp())
            {
                var database = Path.Combine(app.Home, "SELLADOR.db");
                // The database is overwritten with zeros at twice its length, so a relaunch that
                // wrote the starter database over it without truncating would leave zeros behind
                // and fail the comparison.
                File.WriteAllBytes(database, new byte[2 * new FileInfo(database).Length]);
                // Launching again in the same home folder finds the existing, larger file.
                Device.Launch(Assembly.Load("DND5E.Droid"));
                // The result must match the starter database in the app's Assets folder byte for
                // byte.
                Assert.Equal(File.ReadAllBytes(Path.Combine(Device.AppFolder, "Assets", "SELLADOR.db")), File.ReadAllBytes(database));
            }
        }

        /// <summary>
        /// Every binding source in the layouts names a property or command of the screen's view
        /// model, or, in a list row, of the list's item type.
        /// </summary>
        [Fact]
        public void EveryLayoutBindingNamesAMemberOfItsViewModel()
        {
            // MvvmCross binding attributes belong to this XML namespace.
            XNamespace local = "http://schemas.android.com/apk/res-auto";
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", "layout");
            var core = typeof(MainViewModel).Assembly;
            // These three layouts are mapped to their view models by hand, since their names do
            // not follow the rule applied below.
            var screens = new System.Collections.Generic.Dictionary<string, Type>
            {
                { "TabsView", typeof(MainViewModel) },
                { "ActionResolutionStandardView", core.GetTypes().Single(t => t.Name == "ActionResolutionViewModel") },
                { "CombatOptionsList", core.GetTypes().Single(t => t.Name == "CombatOptionsListViewModel") }
            };
            // Every other top-level type ending in ViewModel maps to its name minus "Model", so
            // MainViewModel pairs with the layout MainView; the indexer overwrites any entry that
            // has the same key.
            foreach (var type in core.GetTypes().Where(t => t.Name.EndsWith("ViewModel") && !t.IsNested))
                screens[type.Name.Substring(0, type.Name.Length - "Model".Length)] = type;

            var checkedRows = 0;
            // View models without a layout file are skipped.
            foreach (var screen in screens.Where(s => File.Exists(Path.Combine(folder, s.Key + ".axml"))))
                checkedRows += check(XDocument.Load(Path.Combine(folder, screen.Key + ".axml")).Root, screen.Value, screen.Key);
            // The count covers only item templates visited, so more than ten shows the walk
            // actually reached list rows and nested layouts.
            Assert.True(checkedRows > 10);

            // Checks every MvxBind in the layout against the given type and returns the number of
            // item templates checked below it, nested ones included.
            int check(XElement root, Type viewModel, string layout)
            {
                var rows = 0;
                foreach (var view in root.DescendantsAndSelf())
                {
                    var bind = (string)view.Attribute(local + "MvxBind");
                    if (bind == null)
                        continue;
                    foreach (var part in bind.Split(';').Select(p => p.Trim()).Where(p => p.Length > 0))
                    {
                        // A part looks like "Target Source, Converter=..."; the text after the
                        // first space, up to the first comma, is the source path, so "Text Name,
                        // Converter=X" gives "Name".
                        var source = part.Split(' ', 2)[1].Split(',')[0].Trim();
                        // Each dotted step looks up a public instance property on the previous
                        // step's type, commands included; an unknown name at any step makes the
                        // result null.
                        var type = source.Split('.').Aggregate(viewModel, (t, name) =>
                            t?.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy)?.PropertyType);
                        Assert.True(type != null, $"{layout}: '{part}' names no member of {viewModel.Name}");
                        var template = ((string)view.Attribute(local + "MvxItemTemplate"))?.Replace("@layout/", "");
                        if (part.StartsWith("ItemsSource ") && template != null)
                        {
                            // The item type is the collection's generic argument, such as T in a
                            // list of T, or the element type of an array.
                            var item = type.IsGenericType ? type.GetGenericArguments()[0] : type.GetElementType();
                            // The template counts as one row plus any templates nested inside it.
                            rows += 1 + check(XDocument.Load(Path.Combine(folder, template + ".axml")).Root, item, template);
                        }
                    }
                }
                return rows;
            }
        }
    }
}
