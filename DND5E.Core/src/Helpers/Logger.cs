/*
 * Keeps a debug log in the shared App.Log list. The list is created on first use and cleared
 * entirely once it holds more than 100 entries.
 */
using System.Collections.Generic;

namespace DND5E.Core.Helpers
{
    public class Logger
    {
        public static void Log(string message)
        {
            if (App.Log == null)
                App.Log = new List<string>();

            if (App.Log.Count > 100)
                App.Log.Clear();

            App.Log.Add(string.Format("DEBUG: {0}", message));
        }

        public static string GetLog()
        {
            if (App.Log == null)
                return "Empty Log";

            return string.Join("\r\n", App.Log);
        }
    }
}
