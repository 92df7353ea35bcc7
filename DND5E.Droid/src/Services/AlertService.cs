/*
 * Shows Android dialogs and toasts on behalf of the shared core. ReportError logs an error and
 * offers to mail it. It keeps the text in lastError so onSendReport can put it, with the whole
 * log, in the mail. ShowMessageAsync turns a two-button dialog into a Task<bool>: a pool thread
 * blocks on WaitHandle until a click handler stores dialogResult and sets the handle. Dialogs are
 * built on the static CurrentContext, which must be set first, but toasts do not need it.
 */
using System;
using System.Threading;
using System.Net.Mail;
using Android.Content;
using Android.App;
using Android.OS;
using DND5E.Core.Helpers;
using System.Net;
using Android.Widget;
using DND5E.Core.Services;
using DND5E.Droid.Services;
using System.Threading.Tasks;

namespace DND5E.Droid.Services
{
	public class AlertService : IAlertService
	{
		/// <summary>
		/// Activity that dialogs are built on; it is set from outside before ReportError or
		/// ShowMessageAsync is called.
		/// </summary>
		public static Context CurrentContext;

		/// <summary>
		/// Set by either button handler, and the waiting task reads dialogResult only after that.
		/// </summary>
		ManualResetEvent WaitHandle;
		bool dialogResult = false;

		string lastError;

		#region IAlertService implementation

		public void ReportError (string message, string stack)
		{
			// The CRLF pairs put a blank line between message and stack, e.g. "Boom" and "at X"
			// give "Boom\r\n\r\nat X".
			lastError = message + "\r\n\r\n" + stack;

			Logger.Log (lastError);
			var builder = new AlertDialog.Builder (AlertService.CurrentContext);

			builder.SetTitle ("Error");
			builder.SetMessage (lastError);
			builder.SetNegativeButton ("Close", onReportNegativeClick);
			builder.SetPositiveButton ("Send Report", onSendReport);
			// The user has to pick Close or Send Report, because Back cannot dismiss the dialog.
			builder.SetCancelable (false);

			builder.Show ();
		}

		void onReportNegativeClick (object sender, DialogClickEventArgs e)
		{

		}

		public void Alert (string title, string message, string cancelButtonTitle)
		{

		}

		public async Task<bool> ShowMessageAsync (string title, string message, string cancelButtonTitle, params string[] otherButtons)
		{
			// Created before the dialog is shown, because a click can arrive at any time after
			// Show.
			WaitHandle = new ManualResetEvent (false);

			// Only otherButtons[0] is used, as the positive button, so at least one entry is
			// needed or indexing throws IndexOutOfRangeException.
			new AlertDialog.Builder (AlertService.CurrentContext)
				.SetTitle (title)
				.SetMessage (message)
				.SetPositiveButton (otherButtons [0], onPositiveClick)
				.SetNegativeButton (cancelButtonTitle, onNegativeClick)
				.SetCancelable (false)
				.Show ();

			// The blocking wait runs on a pool thread, so the UI thread stays free to deliver the
			// click that ends it.
			Task<bool> getUserResponse = new Task<bool> (waitForUserResponse);
			getUserResponse.Start ();

			return await getUserResponse;
		}

		void onPositiveClick (object sender, DialogClickEventArgs e)
		{
			dialogResult = true;
			WaitHandle.Set ();
		}

		void onNegativeClick (object sender, DialogClickEventArgs e)
		{
			dialogResult = false;
			WaitHandle.Set ();
		}

		public void ShowToast (string text)
		{
			// Uses the application context, so a toast works even when CurrentContext is unset.
			var toast = Toast.MakeText (Application.Context, text, ToastLength.Short);
			toast.Show ();
		}

		#endregion

		/// <summary>
		/// Mails the last error plus the whole log; the send runs without holding up the UI, and a
		/// failed send is told in a toast.
		/// </summary>
		async void onSendReport (object sender, DialogClickEventArgs e)
		{
			//build the log information:
			MailMessage mail = new MailMessage ();
			mail.From = new MailAddress ("beta@reports.example");
			mail.To.Add (new MailAddress ("beta@reports.example"));
			mail.Subject = string.Format ("DM5E Beta (Android) ({0})", "2.0.29");
			mail.Body = string.Format ("ERROR: {0}\r\n\r\n{1}", lastError, Logger.GetLog ());

			SmtpClient client = new SmtpClient ();
			// Settings, so runs can point the report at a mail server on this machine.
			client.Host = Environment.GetEnvironmentVariable ("SMTP_HOST") ?? "smtp.reports.example";
			client.Port = int.Parse (Environment.GetEnvironmentVariable ("SMTP_PORT") ?? "25");
			client.Credentials = new NetworkCredential ("reporter@reports.example", "YOUR_SMTP_PASSWORD");
			// Only the send itself is inside the try; a failed connection or a rejected mail ends
			// in the toast.
			try {
				await client.SendMailAsync (mail);
			} catch (Exception) {
				ShowToast ("ERROR: Report Failed to Send.");
			}
		}

		bool waitForUserResponse()
		{
			//blocks and returns only when the user has tapped on a button
			WaitHandle.WaitOne ();
			// Read after WaitOne returns, so it holds the value the click handler wrote just
			// before Set.
			return dialogResult;
		}
	}
}
