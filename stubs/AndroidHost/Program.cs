// Plays the device for the app (PLAN.md, "The start"): launches the app's launcher activity through
// the Android stand-in, then reads the user's actions from standard input, one a line:
//   show | tab NAME | set PATH VALUE | tap PATH | click VIEW | longpress VIEW | select VIEW
//   | drag VIEW VIEW | answer BUTTON | back | quit
// and prints what the screen shows. It does what the layouts' bindings do on a device: a list shows
// a row per item of its ItemsSource (its item template, with the item as data context), lists get
// their bound item commands, an EditText its bound text; the user types into, ticks or picks in
// only a view that a layout binds, and taps only a command that a layout binds. Toasts and dialogs
// are printed when they appear; work the app posts to its UI thread runs before the next line is read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Android.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;

public static class Program
{
    private static int Main()
    {
        Device.ToastShown += toast => Console.WriteLine("[toast] " + toast.Text);
        Device.DialogShown += dialog => Console.WriteLine("[dialog] " + describe(dialog));
        run(() => Device.Launch(Assembly.Load("DND5E.Droid")));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                continue;
            Console.WriteLine("> " + line);
            if (line == "quit")
            {
                run(Device.Leave);
                break;
            }
            run(() => act(line));
        }
        return 0;
    }

    /// <summary>Does one line of the user's input, then the UI work it posts, as the device does; a failure throws.</summary>
    public static void Do(string line)
    {
        settle();
        act(line);
        settle();
    }

    /// <summary>Runs one action, then the UI work it posted; failures are printed on one line.</summary>
    private static void run(Action action)
    {
        try { action(); } catch (Exception e) { Console.WriteLine("error: " + oneLine(unwrap(e))); }
        try { settle(); } catch (Exception e) { Console.WriteLine("[app error] " + oneLine(unwrap(e))); }
    }

    /// <summary>Runs the posted UI work, then brings the bound values to the screen (which may post more).</summary>
    private static void settle()
    {
        Device.RunPending();
        if (Device.Foreground?.ContentView == null)
            return;
        bind(Device.Foreground.ContentView, viewModel(Device.Foreground));
        Device.RunPending();
    }

    private static void act(string line)
    {
        var verb = line.Split(' ')[0];
        var rest = line.Substring(verb.Length).Trim();
        var first = rest.Split(' ')[0];
        var second = rest.Substring(first.Length).TrimStart();
        if (Device.OpenDialog != null && verb != "show" && verb != "answer" && verb != "back")
            throw new InvalidOperationException("a dialog is open; answer it first: " + describe(Device.OpenDialog));
        if (verb == "show")
            show();
        else if (verb == "tab")
            Device.TapTab(rest);
        else if (verb == "set")
            set(first, second);
        else if (verb == "tap")
            tap(rest);
        else if (verb == "click")
            click(rest);
        else if (verb == "longpress")
            longPress(rest);
        else if (verb == "select")
            select(rest);
        else if (verb == "drag")
            drag(first, second);
        else if (verb == "answer")
            Device.Answer(rest);
        else if (verb == "back")
            Device.Back();
        else
            throw new ArgumentException("unknown command '" + verb + "' (show, tab NAME, set PATH VALUE, tap PATH, click VIEW, longpress VIEW, select VIEW, drag VIEW VIEW, answer BUTTON, back, quit)");
    }

    /// <summary>Presses the button that the screen binds to the command PATH.</summary>
    private static void tap(string path)
    {
        var bound = boundTo(path, (view, target) => target == "Click") ?? throw new ArgumentException(path + " is bound to no button on the screen");
        var command = value(bound.Item1.Context, bound.Item2.Value) as ICommand ?? throw new ArgumentException(path + " is not a command");
        if (command.CanExecute(null)) command.Execute(null);
        else Console.WriteLine("(" + path + " is disabled)");
    }

    /// <summary>Types VALUE into the field, ticks the box (true/false) or picks the item (a path, e.g. Races[2]) that the screen binds to PATH.</summary>
    private static void set(string path, string text)
    {
        var bound = boundTo(path, (view, target) => target == "Checked" || target == "SelectedItem" || target == "Text" && view is EditText)
                    ?? throw new ArgumentException(path + " is bound to no field, check box or list that takes input on the screen");
        var node = bound.Item1;
        if (bound.Item2.Key == "SelectedItem")
        {
            var items = rowItems(node);
            var index = items.IndexOf(resolve(steps(text)));
            pick(node, index >= 0 ? index : throw new ArgumentException(text + " is not an item of that list"));
            return;
        }
        var property = setter(node.Context, bound.Item2.Value);
        property.Item2.SetValue(property.Item1, convert(text, property.Item2.PropertyType));
        var edit = node.View as EditText;
        if (edit != null)
            edit.Text = text;
    }

    /// <summary>A click on VIEW: its own or its row content's click listener, else the list's item click.</summary>
    private static void click(string text)
    {
        var target = viewAt(text);
        if (under(target.Item1).Any(v => v.PerformClick()))
            return;
        var list = target.Item2?.View as AdapterView ?? throw new ArgumentException(text + " does nothing when clicked");
        list.PerformItemClick(target.Item1, target.Item3, target.Item3);
        if (source(list, "SelectedItem") != null)
            pick(target.Item2, target.Item3);
    }

    /// <summary>A long press on VIEW: its own or its row content's long-click listener, else the list's item long click.</summary>
    private static void longPress(string text)
    {
        var target = viewAt(text);
        if (under(target.Item1).Any(v => v.PerformLongClick()))
            return;
        var list = target.Item2?.View as AdapterView;
        if (list == null || !list.PerformItemLongClick(target.Item1, target.Item3, target.Item3))
            throw new ArgumentException(text + " does nothing when long-pressed");
    }

    /// <summary>Selects the row VIEW (list[2]) of a list or spinner.</summary>
    private static void select(string text)
    {
        var target = viewAt(text);
        if (!(target.Item2?.View is AdapterView))
            throw new ArgumentException(text + " is not a row of a list (e.g. list[2])");
        pick(target.Item2, target.Item3);
    }

    /// <summary>A long press on FROM that starts a drag, then the drop on TO.</summary>
    private static void drag(string from, string to)
    {
        longPress(from);
        if (Device.Dragging == null)
            throw new InvalidOperationException("no drag started from " + from);
        if (!Device.Drop(under(viewAt(to).Item1).ToArray()))
            Console.WriteLine("(" + to + " takes no drop)");
    }

    /// <summary>The views under a finger on VIEW, deepest first: a row's content, then the row.</summary>
    private static IEnumerable<View> under(View view)
    {
        var row = view as MvxListItemView;
        return row != null && row.ChildCount > 0 ? new[] { row.GetChildAt(0), view } : new[] { view };
    }

    /// <summary>Selects row INDEX of the list (ItemSelected follows); a SelectedItem binding sets its source to the row's item.</summary>
    private static void pick(Node list, int index)
    {
        var items = rowItems(list);
        if (index >= items.Count)
            throw new ArgumentException("row " + index + " is out of range (" + items.Count + " rows)");
        ((AdapterView)list.View).SetSelection(index);
        var selected = source(list.View, "SelectedItem");
        if (selected == null)
            return;
        var property = setter(list.Context, selected);
        property.Item2.SetValue(property.Item1, items[index]);
    }

    /// <summary>The owner and the writable property at the end of the binding source PATH.</summary>
    private static Tuple<object, PropertyInfo> setter(object context, string path)
    {
        var names = path.Split('.');
        var owner = names.Length == 1 ? context : value(context, string.Join(".", names.Take(names.Length - 1)));
        var property = find(owner?.GetType() ?? throw new ArgumentException("null before " + names.Last()), names.Last());
        if (property.SetMethod == null || !property.SetMethod.IsPublic)
            throw new ArgumentException(property.Name + " is read-only");
        return Tuple.Create(owner, property);
    }

    /// <summary>A view on screen with its data context and that context's path from the screen's view model ("" or "Combatants[2].").</summary>
    private sealed class Node
    {
        public View View;
        public object Context;
        public string Prefix;
    }

    private static IMvxViewModel viewModel(Activity activity) => (activity as IMvxAndroidView)?.ViewModel;

    private static string source(View view, string target) => view.Bindings.FirstOrDefault(b => b.Key == target).Value;

    /// <summary>The value of a binding source path (Name, ActionPanel.RollValue) on a data context; a getter that throws gives null, as a binding shows nothing.</summary>
    private static object value(object context, string path)
    {
        try { return path.Split('.').Aggregate(context, (owner, name) => owner == null ? null : readable(owner.GetType()).FirstOrDefault(p => p.Name == name)?.GetValue(owner)); }
        catch (TargetInvocationException) { return null; }
    }

    private static List<object> rowItems(Node list) => (value(list.Context, source(list.View, "ItemsSource") ?? "") as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();

    /// <summary>
    /// What the bindings keep on a device: a list's ItemsSource and item commands, a row per item
    /// (its item template, with the item as data context, added so ChildViewAdded runs; a spinner
    /// shows its rows only when opened), an EditText's text (its text watchers run when it changes).
    /// </summary>
    private static void bind(View view, object context)
    {
        if (view == Device.ForegroundScreen?.ContentView)
            context = viewModel(Device.ForegroundScreen);
        foreach (var binding in view.Bindings)
        {
            var bound = value(context, binding.Value);
            if (binding.Key == "ItemsSource" || binding.Key == "ItemClick" || binding.Key == "ItemLongClick")
                view.GetType().GetProperty(binding.Key)?.SetValue(view, bound);
            if (binding.Key == "ItemsSource" && !(view is Spinner))
                rows((ViewGroup)view, (bound as IEnumerable)?.Cast<object>().ToList() ?? new List<object>());
            var edit = view as EditText;
            var text = Convert.ToString(bound, CultureInfo.InvariantCulture) ?? "";
            if (binding.Key == "Text" && edit != null && edit.Text != text)
                edit.Text = text;
        }
        var group = view as ViewGroup;
        for (var i = 0; group != null && i < group.ChildCount; i++)
            bind(group.GetChildAt(i), (group.GetChildAt(i) as MvxListItemView)?.DataContext ?? context);
    }

    private static void rows(ViewGroup list, List<object> items)
    {
        var template = list.Attributes?.GetAttributeValue(null, "MvxItemTemplate")?.Replace("@layout/", "");
        if (template == null || items.SequenceEqual(Enumerable.Range(0, list.ChildCount).Select(i => (list.GetChildAt(i) as MvxListItemView)?.DataContext)))
            return;
        var layouts = Device.AppAssembly.GetTypes().First(t => t.Name == "Resource" && !t.IsNested).GetNestedType("Layout");
        var id = (int)layouts.GetField(template).GetValue(null);
        list.RemoveAllViews();
        foreach (var item in items)
            list.AddView(new MvxListItemView(list.Context, id, item));
    }

    /// <summary>The views the user can see (Visible, and their parents too), with their data contexts.</summary>
    private static List<Node> nodes()
    {
        var result = new List<Node>();
        if (Device.Foreground?.ContentView != null)
            walk(Device.Foreground.ContentView, viewModel(Device.Foreground), "", result);
        return result;
    }

    private static void walk(View view, object context, string prefix, List<Node> into)
    {
        if (view.Visibility != ViewStates.Visible)
            return;
        if (view == Device.ForegroundScreen?.ContentView)
        {
            context = viewModel(Device.ForegroundScreen);
            prefix = "";
        }
        into.Add(new Node { View = view, Context = context, Prefix = prefix });
        var group = view as ViewGroup;
        for (var i = 0; group != null && i < group.ChildCount; i++)
        {
            var row = group.GetChildAt(i) as MvxListItemView;
            walk(group.GetChildAt(i), row != null ? row.DataContext : context, row != null ? prefix + source(view, "ItemsSource") + "[" + i + "]." : prefix, into);
        }
    }

    /// <summary>The view on screen (or in a row) that binds PATH with a target that ACCEPTS, and that binding; null if none does.</summary>
    private static Tuple<Node, KeyValuePair<string, string>> boundTo(string path, Func<View, string, bool> accepts)
    {
        return nodes().SelectMany(n => n.View.Bindings.Where(b => accepts(n.View, b.Key) && string.Equals(n.Prefix + b.Value, path, StringComparison.OrdinalIgnoreCase))
                                                      .Select(b => Tuple.Create(n, b))).FirstOrDefault();
    }

    /// <summary>
    /// VIEW: a layout id (nextButton) or a list's ItemsSource path (Combatants); a row of a list,
    /// list[2]; or a view with an id in a row, list[2].frame. Gives the view, its list and its row.
    /// </summary>
    private static Tuple<View, Node, int> viewAt(string text)
    {
        var match = Regex.Match(text, @"^([A-Za-z_][\w.]*?)(?:\[(\d+)\](?:\.(\w+))?)?$");
        if (!match.Success)
            throw new ArgumentException("bad view '" + text + "' (an id, a list's row as list[2], or an id in a row as list[2].frame)");
        var screen = nodes().Where(n => n.Prefix.Length == 0).ToList();
        var name = match.Groups[1].Value;
        var node = screen.FirstOrDefault(n => n.View.IdName == name) ?? screen.OrderBy(n => (n.View as ViewGroup)?.ChildCount > 0 ? 0 : 1).FirstOrDefault(n => source(n.View, "ItemsSource") == name)
                   ?? throw new ArgumentException("no view " + name + " on the screen");
        if (!match.Groups[2].Success)
            return Tuple.Create(node.View, (Node)null, -1);
        var index = int.Parse(match.Groups[2].Value);
        var row = (node.View as ViewGroup)?.GetChildAt(index);
        if (row == null && !(node.View is Spinner && index < rowItems(node).Count))
            throw new ArgumentException(name + " has no row " + index);
        if (match.Groups[3].Success)
            row = nodes().FirstOrDefault(n => n.View.IdName == match.Groups[3].Value && isIn(n.View, row))?.View ?? throw new ArgumentException("row " + index + " of " + name + " has no view " + match.Groups[3].Value);
        return Tuple.Create(row, node, index);
    }

    private static bool isIn(View view, View ancestor) => view == ancestor || view.Parent is View && isIn((View)view.Parent, ancestor);

    private static void show()
    {
        if (Device.Foreground == null)
            throw new InvalidOperationException("no activity: the app has closed");
        printScreen(Device.Foreground, "");
        if (Device.Tabs.Count > 0)
        {
            Console.WriteLine("tabs: " + string.Join(", ", Device.Tabs.Select(t => t.Item1 + (t.Item2 ? "" : " (hidden)") + (t.Item3 ? " (current)" : ""))));
            Console.WriteLine("current tab " + Device.Tabs.First(t => t.Item3).Item1 + ":");
            printScreen(Device.ForegroundScreen, "  ");
        }
        // The views that gestures name: those with an id, and lists (with their rows).
        Console.WriteLine("views: " + string.Join(", ", nodes().Where(n => n.Prefix.Length == 0 && (n.View.IdName != null || source(n.View, "ItemsSource") != null))
                                                           .Select(n => (n.View.IdName ?? source(n.View, "ItemsSource")) + (source(n.View, "ItemsSource") != null ? "[" + rowItems(n).Count + " rows]" : ""))));
        if (Device.OpenDialog != null)
            Console.WriteLine("dialog: " + describe(Device.OpenDialog));
    }

    /// <summary>The activity, its view model's properties, lists (an item a line) and commands ([View] where the layout binds one).</summary>
    private static void printScreen(Activity activity, string indent)
    {
        var viewModel = (activity as IMvxAndroidView)?.ViewModel;
        Console.WriteLine(indent + "screen: " + activity.GetType().Name + (viewModel == null ? "" : " (" + viewModel.GetType().Name + ")"));
        if (viewModel == null)
            return;
        var bound = new Dictionary<string, string>();
        collectBindings(activity.ContentView, bound);
        var commands = new List<string>();
        var lists = new List<KeyValuePair<string, IEnumerable>>();
        foreach (var property in readable(viewModel.GetType()))
        {
            var value = get(property, viewModel);
            if (typeof(ICommand).IsAssignableFrom(property.PropertyType) || value is ICommand)
                commands.Add(property.Name + (bound.ContainsKey(property.Name) ? " [" + bound[property.Name] + "]" : ""));
            else if (value is IEnumerable && !(value is string))
                lists.Add(new KeyValuePair<string, IEnumerable>(property.Name, (IEnumerable)value));
            else
                Console.WriteLine(indent + "  " + property.Name + " = " + format(value, true));
        }
        foreach (var list in lists)
        {
            var items = list.Value.Cast<object>().ToList();
            Console.WriteLine(indent + "  " + list.Key + " (" + items.Count + "):");
            for (var i = 0; i < items.Count; i++)
                Console.WriteLine(indent + "    [" + i + "] " + format(items[i], false, true));
        }
        Console.WriteLine(indent + "  commands: " + (commands.Count == 0 ? "(none)" : string.Join(", ", commands)));
    }

    /// <summary>Which view (by type) each bound source path is bound to, from the layout's MvxBind texts.</summary>
    private static void collectBindings(View view, Dictionary<string, string> bound)
    {
        foreach (var binding in view?.Bindings ?? new List<KeyValuePair<string, string>>())
            bound[binding.Value] = view.GetType().Name;
        var group = view as ViewGroup;
        for (var i = 0; group != null && i < group.ChildCount; i++)
            collectBindings(group.GetChildAt(i), bound);
    }

    private static IEnumerable<PropertyInfo> readable(Type type) => type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
        .Where(p => p.CanRead && p.GetMethod.IsPublic && p.GetIndexParameters().Length == 0).GroupBy(p => p.Name).Select(g => g.First());

    private static object get(PropertyInfo property, object owner)
    {
        try { return property.GetValue(owner); } catch (Exception e) { return new Failure(unwrap(e)); }
    }

    private static bool simple(object value) => value == null || value is string || value is Failure || value.GetType().IsPrimitive || value.GetType().IsEnum || value is decimal || value is DateTime || value is Guid || value is TimeSpan;

    /// <summary>Simple values as they are; view models by type; other objects as {Property=value; ...; commands: ...}.</summary>
    private static string format(object value, bool quote, bool expand = false)
    {
        if (value == null)
            return "(null)";
        if (value is string)
            return quote ? "\"" + oneLine(value) + "\"" : oneLine(value);
        if (simple(value))
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        if (value is IMvxViewModel && !expand)
            return "(" + value.GetType().Name + ")";
        var parts = new List<string>();
        var commands = new List<string>();
        foreach (var property in readable(value.GetType()))
        {
            var inner = get(property, value);
            if (inner is ICommand)
                commands.Add(property.Name);
            else if (inner is IEnumerable && !(inner is string))
                parts.Add(property.Name + "=(" + ((IEnumerable)inner).Cast<object>().Count() + ")");
            else if (simple(inner))
                parts.Add(property.Name + "=" + format(inner, true));
        }
        return "{" + string.Join("; ", parts) + (commands.Count > 0 ? "; commands: " + string.Join(", ", commands) : "") + "}";
    }

    /// <summary>Follows PATH from the view model on screen: the current tab's first, then the foreground activity's.</summary>
    private static object resolve(List<object> tokens)
    {
        Exception first = null;
        foreach (var target in new[] { Device.ForegroundScreen, Device.Foreground }.Distinct().Select(a => (a as IMvxAndroidView)?.ViewModel).Where(vm => vm != null))
        {
            try { return tokens.Aggregate((object)target, step); }
            catch (ArgumentException e) { first = first ?? e; }
        }
        throw first ?? new InvalidOperationException("the screen has no view model");
    }

    private static List<object> steps(string path)
    {
        if (!Regex.IsMatch(path, @"^[A-Za-z_]\w*(\.[A-Za-z_]\w*|\[\d+\])*$"))
            throw new ArgumentException("bad path '" + path + "' (e.g. Name, Notes[0].Title)");
        return Regex.Matches(path, @"([A-Za-z_]\w*)|\[(\d+)\]").Cast<Match>()
                    .Select(m => m.Groups[1].Success ? (object)m.Groups[1].Value : int.Parse(m.Groups[2].Value)).ToList();
    }

    private static object step(object current, object token)
    {
        if (current == null)
            throw new ArgumentException("null before " + token);
        if (token is string)
            return find(current.GetType(), (string)token).GetValue(current);
        var items = (current as IEnumerable)?.Cast<object>().ToList() ?? throw new ArgumentException(current.GetType().Name + " is not a list");
        if ((int)token >= items.Count)
            throw new ArgumentException("index " + token + " is out of range (" + items.Count + " items)");
        return items[(int)token];
    }

    private static PropertyInfo find(Type type, string name) => readable(type).FirstOrDefault(p => p.Name == name)
        ?? readable(type).FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw new ArgumentException(type.Name + " has no property " + name);

    /// <summary>The typed text as the property's type: string, number, bool (also yes/no, on/off, 1/0), enum member.</summary>
    private static object convert(string text, Type type)
    {
        var target = Nullable.GetUnderlyingType(type) ?? type;
        if (target == typeof(string))
            return text;
        if (text.Length == 0 || text == "null")
            return !target.IsValueType || target != type ? null : throw new ArgumentException(type.Name + " needs a value");
        try
        {
            if (target.IsEnum)
                return Enum.Parse(target, text, true);
            if (target == typeof(bool) && new[] { "yes", "on", "1", "no", "off", "0" }.Contains(text.ToLowerInvariant()))
                return new[] { "yes", "on", "1" }.Contains(text.ToLowerInvariant());
            return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }
        catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException || e is ArgumentException)
        {
            throw new ArgumentException("'" + text + "' is not a " + target.Name);
        }
    }

    private static string describe(AlertDialog dialog) => dialog.Title + ": " + oneLine(dialog.Message) + "  [" + string.Join("] [", dialog.ButtonTexts) + "]";

    /// <summary>A getter that threw, shown as &lt;Exception: message&gt;.</summary>
    private sealed class Failure(Exception error)
    {
        public override string ToString() => "<" + oneLine(error) + ">";
    }

    private static Exception unwrap(Exception e)
    {
        while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
            e = e.InnerException;
        return e;
    }

    /// <summary>The text on one line, cut at 400 characters (an error report's stack trace can be long).</summary>
    private static string oneLine(object value)
    {
        var text = (value is Exception ? value.GetType().Name + ": " + ((Exception)value).Message : Convert.ToString(value) ?? "").Replace("\r", "").Replace("\n", "\\n");
        return text.Length > 400 ? text.Substring(0, 400) + "..." : text;
    }
}
