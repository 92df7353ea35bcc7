// Plays the device for the app (PLAN.md, "The start"): launches the app's launcher activity through
// the Android stand-in, then reads the user's actions from standard input, one a line:
//   show | tab NAME | set PATH VALUE | tap PATH | answer BUTTON | back | quit
// and prints what the screen shows. Toasts and dialogs are printed when they appear; work the app
// posts to its UI thread runs before the next line is read.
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
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;

internal static class Program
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
            var verb = line.Split(' ')[0];
            var rest = line.Substring(verb.Length).Trim();
            if (verb == "quit")
                break;
            run(() => execute(verb, rest));
        }
        return 0;
    }

    /// <summary>Runs one action, then the UI work it posted; failures are printed on one line.</summary>
    private static void run(Action action)
    {
        try { action(); } catch (Exception e) { Console.WriteLine("error: " + oneLine(unwrap(e))); }
        try { Device.RunPending(); } catch (Exception e) { Console.WriteLine("[app error] " + oneLine(unwrap(e))); }
    }

    private static void execute(string verb, string rest)
    {
        if (Device.OpenDialog != null && (verb == "tab" || verb == "set" || verb == "tap"))
            throw new InvalidOperationException("a dialog is open; answer it first: " + describe(Device.OpenDialog));
        if (verb == "show")
            show();
        else if (verb == "tab")
            Device.TapTab(rest);
        else if (verb == "set")
            set(rest.Split(' ')[0], rest.Substring(rest.Split(' ')[0].Length).TrimStart());
        else if (verb == "tap")
            tap(rest);
        else if (verb == "answer")
            Device.Answer(rest);
        else if (verb == "back")
            Device.Back();
        else
            throw new ArgumentException("unknown command '" + verb + "' (show, tab NAME, set PATH VALUE, tap PATH, answer BUTTON, back, quit)");
    }

    private static void tap(string path)
    {
        var command = resolve(steps(path)) as ICommand ?? throw new ArgumentException(path + " is not a command");
        if (command.CanExecute(null)) command.Execute(null);
        else Console.WriteLine("(" + path + " is disabled)");
    }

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
        if (Device.OpenDialog != null)
            Console.WriteLine("dialog: " + describe(Device.OpenDialog));
    }

    /// <summary>The activity, its view model's properties, lists (an item a line) and commands ([View] where the layout binds one).</summary>
    private static void printScreen(Activity activity, string indent)
    {
        var viewModel = (activity as IMvxAndroidView)?.ViewModel;
        Console.WriteLine(indent + "screen: " + activity.GetType().Name + (viewModel == null ? "" : " (" + viewModel.GetType().Name + ")")
                          + (activity.LayoutMissing ? " [layout " + activity.LayoutName + " has no file: nothing on screen]" : ""));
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

    private static void set(string path, string text)
    {
        var tokens = steps(path);
        if (!(tokens.Last() is string))
            throw new ArgumentException("PATH must end with a property name");
        var owner = resolve(tokens.Take(tokens.Count - 1).ToList());
        var property = find(owner.GetType(), (string)tokens.Last());
        if (property.SetMethod == null || !property.SetMethod.IsPublic)
            throw new ArgumentException(property.Name + " is read-only");
        var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
        // A value that is not text, a number, a bool or an enum is picked from the screen by its path (e.g. Files[0]).
        var picked = type == typeof(string) || type.IsPrimitive || type.IsEnum || type == typeof(decimal) || text.Length == 0 || text == "null";
        property.SetValue(owner, picked ? convert(text, property.PropertyType) : resolve(steps(text)));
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
