/*
 * Outcome of a session call: a success flag and a message for display.
 */
namespace DND5E.Core.Helpers
{
    public class WebViewHelperResult
    {
        public bool Succeeded { get; set; }

        public string Message { get; set; }
    }
}
