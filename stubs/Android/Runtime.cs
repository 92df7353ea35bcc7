// Stand-in for Mono.Android (not available without the Android workload): the small platform
// types the app calls from Android.Runtime, Android.OS, Android.Util, Android.Graphics,
// Android.Text and Java.Lang, plus the framework's own ids (Android.Resource.Id).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Android.Runtime
{
    /// <summary>Tells the linker to keep a member; nothing links here.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        private static Assembly _updated;

        /// <summary>
        /// Has the app's Resource class copy its ids into the library Resource classes, once per
        /// launched app, as Mono.Android does on first use of a Resource class.
        /// </summary>
        public static void UpdateIdValues()
        {
            var app = Android.App.Device.AppAssembly;
            if (app == null || _updated == app)
                return;
            _updated = app;
            foreach (var type in app.GetTypes())
            {
                if (type.Name != "Resource" || type.IsNested)
                    continue;
                type.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null)?.Invoke(null, null);
            }
        }
    }
}

namespace Android
{
    /// <summary>The framework's own resource ids that layouts name as @android:id/NAME.</summary>
    public sealed class Resource
    {
        private Resource()
        {
        }

        public sealed class Id
        {
            private Id()
            {
            }

            public const int Empty = 16908292;
            public const int List = 16908298;
            public const int TabContent = 16908305;
            public const int TabHost = 16908306;
            public const int Tabs = 16908307;
            public const int Title = 16908310;
        }
    }
}

namespace Android.OS
{
    /// <summary>A map of values by key, as activities and intents carry them.</summary>
    public class Bundle
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public object Get(string key)
        {
            object value;
            return _values.TryGetValue(key, out value) ? value : null;
        }

        public string GetString(string key)
        {
            return Get(key) as string;
        }

        public void PutString(string key, string value)
        {
            _values[key] = value;
        }

        internal void Put(string key, object value)
        {
            _values[key] = value;
        }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5
    }

    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        /// <summary>Pixels per dp: 1.0 on a 160 dpi screen.</summary>
        public float Density { get; set; }

        public int DensityDpi => (int)(Density * 160);

        public float ScaledDensity => Density;

        /// <summary>Converts a size in the given unit to pixels, as TypedValue.applyDimension does.</summary>
        public float ToPixels(ComplexUnitType unit, float value)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip:
                    return value * Density;
                case ComplexUnitType.Sp:
                    return value * ScaledDensity;
                case ComplexUnitType.Pt:
                    return value * DensityDpi / 72f;
                case ComplexUnitType.In:
                    return value * DensityDpi;
                case ComplexUnitType.Mm:
                    return value * DensityDpi / 25.4f;
                default:
                    return value;
            }
        }
    }

    /// <summary>The attributes of a layout element, handed to a view's constructor.</summary>
    public interface IAttributeSet
    {
        /// <summary>The value of the attribute NAME in the namespace URI, or null.</summary>
        string GetAttributeValue(string namespaceUri, string name);
    }

    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message) : base(message)
        {
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public byte A { get; set; }

        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }
}

namespace Android.Text
{
    /// <summary>Raised after a text view's text has changed.</summary>
    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(string editable)
        {
            Editable = editable;
        }

        public string Editable { get; }
    }
}

namespace Android.Text.Format
{
    /// <summary>Setup names the namespace; the app calls none of its members.</summary>
    public static class DateUtils
    {
    }
}

namespace Java.Lang
{
    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message)
        {
        }

        public string LocalizedMessage => Message;
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }
}
