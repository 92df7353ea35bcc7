/*
 * Links the app to one Dropbox account and moves adventure files between it and local storage.
 * Login reuses a stored access token or starts the OAuth2 browser flow. After that flow,
 * FinishAuthentication must run to keep the new token in settings under "dropboxAccessToken". The
 * session lives in the static Dropbox property, shared by every instance. It is null until Login
 * or RegisterWithAccessToken runs, and IsLinked reports false until then. Search, DownloadFile and
 * UploadFile do their blocking network calls on a pool thread and return tasks.
 */
using Android.App;
using Android.Content;
using Dropbox.CoreApi.Android;
using Dropbox.CoreApi.Android.Session;
using DND5E.Core.Services;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System;
using System.Threading.Tasks;
using System.IO;
using Java.Lang;
using DND5E.Core.Helpers;


namespace DND5E.Droid.Services
{
	internal class DropboxService : IDropboxService
	{
		readonly AppKeyPair appKeys = new AppKeyPair ("YOUR_DROPBOX_APP_KEY", "YOUR_DROPBOX_APP_SECRET");
        private readonly IAlertService _alertService;
		public static DropboxApi Dropbox { get; private set; }
		/// <summary>
		/// Activity the OAuth2 sign-in is started from; it must be set before Login when no token
		/// is stored.
		/// </summary>
		public static Context CurrentContext;
		List<DropboxApi.Entry> _files;

		ManualResetEvent WaitHandle;
		private readonly IMvxFileStore _fileStore;

		public DropboxService ()
		{
		    // Both services come from the MvvmCross container, so they must be registered before
		    // this constructor runs.
		    _alertService = Mvx.Resolve<IAlertService>();
            _fileStore = Mvx.Resolve<IMvxFileStore>();
		}

		private void useAccessToken()
		{
			AccessTokenPair accessTokenPair = new AccessTokenPair (DropboxData.ACCESS_TOKEN, "YOUR_DROPBOX_APP_SECRET");
			// The stored token is handed to the session as its OAuth2 token, so no browser step is
			// needed.
			AndroidAuthSession session = new AndroidAuthSession (appKeys, accessTokenPair) { OAuth2AccessToken = DropboxData.ACCESS_TOKEN };
			Dropbox = new DropboxApi (session);
            if (IsLinked())
            {
                _alertService.ShowToast("Dropbox Account Linked!");
            }
		}

		private void showLoginWindow()
		{
			//create and show login window
			AndroidAuthSession session = new AndroidAuthSession (appKeys);
			// The sign-in result comes back only through FinishAuthentication, which reads this
			// same session.
			Dropbox = new DropboxApi (session);

			((AndroidAuthSession)Dropbox.Session).StartOAuth2Authentication (DropboxService.CurrentContext);
		}

		#region IDropboxService implementation 

		public void Login ()
		{
			if (string.IsNullOrEmpty (DropboxData.ACCESS_TOKEN)) {
				showLoginWindow ();
			} else {
				useAccessToken ();
			}
		}

		public bool Logout ()
		{
			try {
				// Throws when no session exists yet, which returns false and leaves the stored
				// token in place.
				Dropbox.Session.Unlink ();
				// The token is forgotten in memory and in the settings, so the next start does not link again.
				DropboxData.ACCESS_TOKEN = string.Empty;
				ApplicationSettings.SaveAppSettingsFile ("dropboxAccessToken", string.Empty);
				return true;
			} catch {
				return false;
			}
		}

		public void RegisterWithAccessToken (string token)
		{
			DropboxData.ACCESS_TOKEN = token;
			useAccessToken ();
		}

		public void FinishAuthentication ()
		{
			// Login must have created the session first; with Dropbox still null, this throws.
			AndroidAuthSession session = Dropbox.Session as AndroidAuthSession;

			// When sign-in did not succeed, nothing is stored.
			if (session.AuthenticationSuccessful ()) {
				try {
					// Mandatory call to complete the auth
					session.FinishAuthentication ();

					// Store it locally in our app for later use
					DropboxData.ACCESS_TOKEN = session.OAuth2AccessToken;
					ApplicationSettings.SaveAppSettingsFile ("dropboxAccessToken", DropboxData.ACCESS_TOKEN);

                    if (IsLinked ()) {
					    _alertService.ShowToast ("Dropbox Account Linked!");
                    }
				} catch (IllegalStateException e) {
					_alertService.ShowToast ("Error: " + e.LocalizedMessage);
				}
			}
		}

		public async Task<List<DropboxFile>> Search ()
		{
			WaitHandle = new ManualResetEvent (false);

			// search blocks on the network, so it runs on a pool thread; an exception inside it
			// faults the returned task.
			return await Task.Factory.StartNew (search);
		}

		public bool IsLinked()
		{
			if (Dropbox == null)
				return false;

			return Dropbox.Session != null && Dropbox.Session.IsLinked;
		}

		public async Task<bool> DownloadFile(string path, string fileName)
		{
			WaitHandle = new ManualResetEvent (false);

			return await Task.Factory.StartNew(() => download(path, fileName));
		}

		private bool download(string path, string fileName)
		{
		    string fullPath = null;
		    try
		    {

                //create the base directory if not existing:
                _fileStore.EnsureFolderExists("Adventures");

                // Names are upper-cased, so "dragon.5ea" and "Dragon.5EA" both map to the local
                // path "Adventures/DRAGON.5EA".
                fullPath = _fileStore.PathCombine("Adventures", fileName.ToUpperInvariant());

		        using (Stream writestream = _fileStore.OpenWrite(fullPath))
		        {
                    // Streams the remote file straight into the local one; the using block closes
                    // it before true is returned.
                    Dropbox.GetFile(path, null, writestream, null);
		        }

		        return true;
		    }
		    catch (System.Exception ex)
		    {
		        // A download that fails partway leaves no empty or cut file behind.
		        if (fullPath != null)
		            _fileStore.DeleteFile(fullPath);
		        return false;
		    }
		}

		public async Task<bool> UploadFile(string localPath, string fileName)
		{
			WaitHandle = new ManualResetEvent (false);

			return await Task.Factory.StartNew(() => upload(localPath, fileName));
		}

		private bool upload(string localPath, string fileName)
		{
			try{
				// For example, fileName "Cave" goes to "DMMinion/Cave.5EA" and replaces any file
				// already there.
				string remoteFilePath = System.IO.Path.Combine("DMMinion", fileName + ".5EA");
				using (FileStream fs = File.OpenRead(localPath))
				{
					Dropbox.PutFileOverwrite(remoteFilePath, fs, fs.Length, null);
				}

				return true;
			}catch(System.Exception ex){
				return false;
			}
		}

		#endregion

		List<DropboxFile> search()
		{
            try
            {
                // Searches the account from its root for ".5EA" and keeps the raw entries in
                // _files.
                _files = Dropbox.Search("", ".5EA", 0, true).ToList();
                // Each hit becomes a DropboxFile with its name and full remote path; that path is
                // what DownloadFile takes.
                return _files.Select(file => new DropboxFile { Filename = file.FileName(), DropboxFilePath = file.Path }).ToList();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
		}
	}
}
