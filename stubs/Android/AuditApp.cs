// Stand-in for the review-prompt library AuditApp.Android (not served here): the prompt's settings
// and Run, which shows nothing.
using System;
using Android.App;

namespace AuditApp.Android
{
    public class AndroidPlaystoreAudit
    {
        public static AndroidPlaystoreAudit Instance { get; } = new AndroidPlaystoreAudit();

        public string PromptTitle { get; set; }

        public string ReviewAppStoreButtonText { get; set; }

        public TimeSpan TimeUntilPrompt { get; set; }

        public int UsesUntilPrompt { get; set; }

        public TimeSpan RemindLaterTimeToWait { get; set; }

        public void Run(Activity activity)
        {
        }
    }
}
