/*
 * Shared Dropbox settings: fixed app credentials and redirect URI, plus the auth URI and access
 * token held as static state.
 */
namespace DND5E.Core.Services
{
	public class DropboxData
	{
		public const string APP_KEY = "YOUR_APP_KEY";
		public const string APP_SECRET = "YOUR_APP_SECRET";
		public const string REDIRECT_URI = "https://www.dropbox.com/1/oauth2/redirect_receiver";


		public static string AuthUri;
		public static string ACCESS_TOKEN { get; set; }
	}
}
