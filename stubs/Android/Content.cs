// Stand-in for Mono.Android (not available without the Android workload): Android.Content,
// Android.Content.PM and Android.Content.Res with the members the app calls. Shared preferences
// are kept as files, assets are read from the app's output folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
        Append = 32768
    }

    public abstract class Context
    {
        public virtual Resources Resources => Device.Resources;

        public virtual AssetManager Assets => Device.Assets;

        public virtual Context ApplicationContext => Application.Context;

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return new FileSharedPreferences(name);
        }

        public virtual void StartActivity(Intent intent)
        {
            Device.StartActivity(intent);
        }
    }

    /// <summary>Asks for an activity of a type; extras travel with it.</summary>
    public class Intent
    {
        /// <summary>
        /// The packageContext argument is ignored here and only the type is kept, while Android
        /// uses that context's package together with the class to name the component.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            ActivityType = type;
        }

        /// <summary>The activity class to start (the component).</summary>
        public Type ActivityType { get; }

        public Bundle Extras { get; } = new Bundle();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        /// <summary>-1 for the positive button, -2 negative, -3 neutral.</summary>
        public int Which { get; }
    }

    public class ClipDescription
    {
        public ClipDescription(string label)
        {
            Label = label;
        }

        public string Label { get; }
    }

    public class ClipData
    {
        private readonly List<Item> _items = new List<Item>();

        public ClipData(ClipDescription description, Item item)
        {
            Description = description;
            _items.Add(item);
        }

        public ClipDescription Description { get; }

        public static ClipData NewPlainText(string label, string text)
        {
            return new ClipData(new ClipDescription(label), new Item(text));
        }

        public Item GetItemAt(int index)
        {
            return _items[index];
        }

        public class Item
        {
            public Item(string text)
            {
                Text = text;
            }

            public string Text { get; }
        }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();

        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        bool Commit();
    }

    /// <summary>
    /// Preferences kept as an XML map in "shared_prefs/NAME.xml" under the personal folder, as
    /// Android keeps them beside the app's files.
    /// </summary>
    internal class FileSharedPreferences : ISharedPreferences
    {
        private readonly string _path;

        public FileSharedPreferences(string name)
        {
            _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "shared_prefs", name + ".xml");
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        public string GetString(string key, string defValue)
        {
            string value;
            // This reads the file on every call, so changes written by any other instance show at
            // once; Android loads the file into memory once and answers later reads from that
            // copy.
            return read().TryGetValue(key, out value) ? value : defValue;
        }

        private Dictionary<string, string> read()
        {
            if (!File.Exists(_path))
                return new Dictionary<string, string>();
            return XDocument.Load(_path).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
        }

        private void write(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            new XDocument(new XElement("map", values.Select(p => new XElement("string", new XAttribute("name", p.Key), p.Value)))).Save(_path);
        }

        private class Editor : ISharedPreferencesEditor
        {
            private readonly FileSharedPreferences _owner;
            private readonly List<KeyValuePair<string, string>> _changes = new List<KeyValuePair<string, string>>();

            public Editor(FileSharedPreferences owner)
            {
                _owner = owner;
            }

            /// <summary>A null value removes the key, as on Android.</summary>
            public ISharedPreferencesEditor PutString(string key, string value)
            {
                _changes.Add(new KeyValuePair<string, string>(key, value));
                return this;
            }

            public bool Commit()
            {
                var values = _owner.read();
                foreach (var change in _changes)
                {
                    if (change.Value == null)
                        values.Remove(change.Key);
                    else
                        values[change.Key] = change.Value;
                }
                _changes.Clear();
                _owner.write(values);
                // This always returns true here, and a failed write throws from write instead,
                // whereas Android's commit returns false when writing to storage fails.
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
        SensorLandscape = 6,
        SensorPortrait = 7,
        ReverseLandscape = 8,
        ReversePortrait = 9,
        FullSensor = 10
    }
}

namespace Android.Content.Res
{
    [Flags]
    public enum ScreenLayout
    {
        SizeUndefined = 0,
        SizeSmall = 1,
        SizeNormal = 2,
        SizeLarge = 3,
        SizeXlarge = 4,
        SizeMask = 15,
        LongNo = 16,
        LongYes = 32,
        LongMask = 48
    }

    public class Configuration
    {
        public ScreenLayout ScreenLayout { get; set; }
    }

    public class Resources
    {
        public Resources(Android.Util.DisplayMetrics displayMetrics, Configuration configuration)
        {
            DisplayMetrics = displayMetrics;
            Configuration = configuration;
        }

        public Android.Util.DisplayMetrics DisplayMetrics { get; }

        public Configuration Configuration { get; }
    }

    /// <summary>Opens the files of the app's Assets folder.</summary>
    public class AssetManager
    {
        private readonly string _folder;

        public AssetManager(string folder)
        {
            _folder = folder;
        }

        public Stream Open(string fileName)
        {
            var path = Path.Combine(_folder, fileName);
            if (!File.Exists(path))
                throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }
}
