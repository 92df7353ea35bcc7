// Stand-in for Mono.Android's layout inflater (not available without the Android workload): it
// reads the app's Resources/layout/NAME.axml from the app's output folder and builds the view tree
// of the element types, with ids from the app's Resource.Id class. A missing or malformed layout
// file is an InflateException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private static readonly string[] ShortNameNamespaces = { "Android.Widget", "Android.Views", "Android.Webkit", "MvvmCross.Binding.Droid.Views" };
        private static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();

        private readonly Context _context;
        private readonly ResourceTable _resources;

        private LayoutInflater(Context context)
        {
            _context = context;
            _resources = ResourceTable.For(Device.AppAssembly ?? context.GetType().Assembly);
        }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            string name = null;
            if (_resources == null || !_resources.LayoutNames.TryGetValue(resource, out name))
                throw new InflateException(string.Format("Resource ID #0x{0:x} is not a layout of the app", resource));
            var view = inflate(name, root);
            if (root != null && attachToRoot && view != null)
            {
                root.AddView(view);
                return root;
            }
            return view ?? root;
        }

        /// <summary>The root view of the layout NAME (null for a merge root, whose children go into PARENT).</summary>
        private View inflate(string name, ViewGroup parent)
        {
            var file = layoutFile(name);
            if (file == null)
                throw new InflateException("No layout file for " + name);
            XDocument document;
            try
            {
                document = XDocument.Load(file);
            }
            catch (XmlException e)
            {
                throw new InflateException("Binary XML file " + name + ": " + e.Message);
            }
            return create(document.Root, parent, name);
        }

        private static string layoutFile(string name)
        {
            var folder = Path.Combine(Device.AppFolder, "Resources", "layout");
            if (!Directory.Exists(folder))
                return null;
            foreach (var extension in new[] { ".axml", ".xml" })
            {
                var exact = Path.Combine(folder, name + extension);
                if (File.Exists(exact))
                    return exact;
            }
            return Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)
                                                                  && (f.EndsWith(".axml", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)));
        }

        private View create(XElement element, ViewGroup parent, string layoutName)
        {
            var tag = element.Name.LocalName;
            if (tag == "merge")
            {
                if (parent == null)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                addChildren(element, parent, layoutName);
                return null;
            }
            if (tag == "include")
                return include(element, parent, layoutName);
            if (tag == "view")
                tag = (string)element.Attribute("class") ?? tag;

            var attributes = new XmlAttributeSet(element);
            var view = construct(resolveType(tag, element.HasElements), attributes, tag, layoutName);
            applyAttributes(view, element, parent);
            var group = view as ViewGroup;
            if (group != null)
                addChildren(element, group, layoutName);
            return view;
        }

        private void addChildren(XElement element, ViewGroup parent, string layoutName)
        {
            foreach (var childElement in element.Elements())
            {
                // The requestFocus element is dropped here, whereas Android gives focus to the
                // enclosing view.
                if (childElement.Name.LocalName == "requestFocus")
                    continue;
                var child = create(childElement, parent, layoutName);
                if (child != null && child.Parent == null)
                    parent.AddView(child);
            }
        }

        private View include(XElement element, ViewGroup parent, string layoutName)
        {
            var reference = (string)element.Attribute("layout") ?? string.Empty;
            if (!reference.StartsWith("@layout/", StringComparison.Ordinal))
                throw new InflateException("Binary XML file " + layoutName + ": You must specify a valid layout reference in <include />");
            var view = inflate(reference.Substring("@layout/".Length), parent);
            if (view != null)
            {
                // Only id and visibility carry over from the include element to the included root
                // here; Android also lets the include's layout_width and layout_height override
                // the root's.
                var id = element.Attribute(XName.Get("id", AndroidNs));
                if (id != null)
                    applyId(view, id.Value);
                var visibility = (string)element.Attribute(XName.Get("visibility", AndroidNs));
                if (visibility != null)
                    view.Visibility = parseVisibility(visibility);
            }
            return view;
        }

        private View construct(Type type, IAttributeSet attributes, string tag, string layoutName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            try
            {
                var withAttributes = type.GetConstructor(flags, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
                if (withAttributes != null)
                    return (View)withAttributes.Invoke(new object[] { _context, attributes });
                // Android requires the constructor taking a context and an attribute set and fails
                // to inflate without it; this stub also accepts a constructor taking only the
                // context.
                var plain = type.GetConstructor(flags, null, new[] { typeof(Context) }, null);
                if (plain != null)
                    return (View)plain.Invoke(new object[] { _context });
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException("Binary XML file " + layoutName + ": Error inflating class " + tag + ": " + e.InnerException?.Message);
            }
            throw new InflateException("Binary XML file " + layoutName + ": Error inflating class " + tag);
        }

        /// <summary>
        /// Short names are looked up in the platform's widget namespaces and MvvmCross's views
        /// ("Mvx." abbreviates the latter); dotted names by full name, ignoring case (as Java
        /// package names are written). Unknown types become plain views (groups if they have
        /// children).
        /// </summary>
        private static Type resolveType(string tag, bool hasChildren)
        {
            lock (TypeCache)
            {
                Type type;
                if (!TypeCache.TryGetValue(tag, out type))
                {
                    var name = tag.StartsWith("Mvx.", StringComparison.Ordinal) ? "MvvmCross.Binding.Droid.Views." + tag.Substring(4) : tag;
                    var candidates = name.Contains('.') ? new[] { name } : ShortNameNamespaces.Select(ns => ns + "." + name).ToArray();
                    var assemblies = new[] { typeof(View).Assembly, Device.AppAssembly }.Where(a => a != null).Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct();
                    type = assemblies.SelectMany(a => candidates.Select(c => a.GetType(c, false, true)))
                                     .FirstOrDefault(t => t != null && typeof(View).IsAssignableFrom(t) && !t.IsAbstract);
                    TypeCache[tag] = type;
                }
                // Android fails to inflate a class it cannot find, while this stub substitutes a
                // plain view or group and keeps going.
                return type ?? (hasChildren ? typeof(ViewGroup) : typeof(View));
            }
        }

        private void applyAttributes(View view, XElement element, ViewGroup parent)
        {
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name.LocalName == "MvxBind" && attribute.Name.NamespaceName != AndroidNs)
                    view.MvxBind = attribute.Value;
                if (attribute.Name.NamespaceName != AndroidNs)
                    continue;
                // Only id, visibility, text, MvxBind and the layout size and weight are applied
                // here; other attributes such as margins, padding or text size are ignored, though
                // Android applies them.
                switch (attribute.Name.LocalName)
                {
                    case "id":
                        applyId(view, attribute.Value);
                        break;
                    case "visibility":
                        view.Visibility = parseVisibility(attribute.Value);
                        break;
                    case "text":
                        var text = view as TextView;
                        if (text != null)
                            text.Text = attribute.Value;
                        break;
                }
            }
            var width = size((string)element.Attribute(XName.Get("layout_width", AndroidNs)));
            var height = size((string)element.Attribute(XName.Get("layout_height", AndroidNs)));
            // Android asks the parent for its own kind of layout parameters; here only a
            // LinearLayout parent gets LinearLayout.LayoutParams, and every other parent gets
            // margin parameters with zero margins.
            if (parent is LinearLayout)
            {
                float weight;
                float.TryParse((string)element.Attribute(XName.Get("layout_weight", AndroidNs)), NumberStyles.Float, CultureInfo.InvariantCulture, out weight);
                view.LayoutParameters = new LinearLayout.LayoutParams(width, height) { Weight = weight };
            }
            else
            {
                view.LayoutParameters = new ViewGroup.MarginLayoutParams(width, height);
            }
        }

        private void applyId(View view, string value)
        {
            var slash = value.IndexOf('/');
            if (!value.StartsWith("@", StringComparison.Ordinal) || slash < 0)
                return;
            var name = value.Substring(slash + 1);
            view.IdName = name;
            int id;
            if (value.Contains("android:"))
            {
                var field = typeof(Android.Resource.Id).GetFields(BindingFlags.Public | BindingFlags.Static)
                                                       .FirstOrDefault(f => string.Equals(f.Name, name.Replace("_", string.Empty), StringComparison.OrdinalIgnoreCase));
                if (field != null)
                    view.Id = (int)field.GetRawConstantValue();
            }
            else if (_resources != null && _resources.Ids.TryGetValue(name, out id))
            {
                view.Id = id;
            }
        }

        private static ViewStates parseVisibility(string value)
        {
            switch (value)
            {
                case "gone":
                    return ViewStates.Gone;
                case "invisible":
                    return ViewStates.Invisible;
                default:
                    return ViewStates.Visible;
            }
        }

        /// <summary>match_parent -1, wrap_content -2, else a dimension in pixels (dp and sp scaled by the density).</summary>
        private int size(string value)
        {
            // A missing size becomes wrap_content here, whereas Android fails with an error asking
            // for the layout_width or layout_height. A reference such as "@dimen/name" also falls
            // through to wrap_content instead of being resolved.
            if (value == null)
                return ViewGroup.LayoutParams.WrapContent;
            if (value == "match_parent" || value == "fill_parent")
                return ViewGroup.LayoutParams.MatchParent;
            var units = new Dictionary<string, ComplexUnitType> { { "dip", ComplexUnitType.Dip }, { "dp", ComplexUnitType.Dip }, { "sp", ComplexUnitType.Sp }, { "px", ComplexUnitType.Px }, { "pt", ComplexUnitType.Pt }, { "in", ComplexUnitType.In }, { "mm", ComplexUnitType.Mm } };
            foreach (var unit in units)
            {
                float number;
                if (value.EndsWith(unit.Key, StringComparison.Ordinal) && float.TryParse(value.Substring(0, value.Length - unit.Key.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return (int)(_context.Resources.DisplayMetrics.ToPixels(unit.Value, number) + 0.5f);
            }
            return ViewGroup.LayoutParams.WrapContent;
        }

        private class XmlAttributeSet : IAttributeSet
        {
            private readonly List<XAttribute> _attributes;

            public XmlAttributeSet(XElement element)
            {
                _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
            }

            public string GetAttributeValue(string namespaceUri, string name)
            {
                return _attributes.FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri))?.Value;
            }
        }
    }

    /// <summary>The layout and id constants of an app's Resource class (e.g. DND5E.Droid.Resource), by reflection.</summary>
    internal class ResourceTable
    {
        private static readonly Dictionary<Assembly, ResourceTable> Tables = new Dictionary<Assembly, ResourceTable>();

        public Dictionary<int, string> LayoutNames { get; } = new Dictionary<int, string>();

        public Dictionary<string, int> Ids { get; } = new Dictionary<string, int>();

        public static ResourceTable For(Assembly assembly)
        {
            if (assembly == null)
                return null;
            lock (Tables)
            {
                ResourceTable table;
                if (Tables.TryGetValue(assembly, out table))
                    return table;
                var resource = assembly.GetTypes().Where(t => t.Name == "Resource" && !t.IsNested && t.GetNestedType("Layout") != null)
                                       .OrderBy(t => t.Namespace == assembly.GetName().Name ? 0 : 1).FirstOrDefault();
                if (resource != null)
                {
                    table = new ResourceTable();
                    foreach (var field in constants(resource.GetNestedType("Layout")))
                        table.LayoutNames[field.Value] = field.Key;
                    foreach (var field in constants(resource.GetNestedType("Id")))
                        table.Ids[field.Key] = field.Value;
                }
                Tables[assembly] = table;
                return table;
            }
        }

        private static IEnumerable<KeyValuePair<string, int>> constants(Type type)
        {
            if (type == null)
                return Enumerable.Empty<KeyValuePair<string, int>>();
            return type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int))
                       .Select(f => new KeyValuePair<string, int>(f.Name, (int)(f.IsLiteral ? f.GetRawConstantValue() : f.GetValue(null))));
        }
    }
}
