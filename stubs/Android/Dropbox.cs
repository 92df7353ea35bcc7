// Stand-in for the cloud-storage SDK binding Dropbox.CoreApi.Android (not served here): the
// session with its OAuth2 flow and the API calls the app makes. The "cloud" is a local folder:
// $DROPBOX_STANDIN_DIR, default <personal folder>/DropboxStandIn. The login screen is an activity
// that the user approves at once (the flow completes and yields a token); search, download and
// upload work on the files of that folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Dropbox.CoreApi.Android.Session;

namespace Dropbox.CoreApi.Android.Session
{
    public class AppKeyPair
    {
        public AppKeyPair(string key, string secret)
        {
            Key = key;
            Secret = secret;
        }

        public string Key { get; }

        public string Secret { get; }
    }

    public class AccessTokenPair
    {
        public AccessTokenPair(string key, string secret)
        {
            Key = key;
            Secret = secret;
        }

        public string Key { get; }

        public string Secret { get; }
    }

    public abstract class AbstractSession
    {
        protected AbstractSession(AppKeyPair appKeyPair, AccessTokenPair accessTokenPair)
        {
            AppKeyPair = appKeyPair;
            AccessTokenPair = accessTokenPair;
        }

        public AppKeyPair AppKeyPair { get; }

        public AccessTokenPair AccessTokenPair { get; protected set; }

        public virtual bool IsLinked => AccessTokenPair != null;

        public virtual void Unlink()
        {
            AccessTokenPair = null;
        }
    }

    public class AndroidAuthSession : AbstractSession
    {
        public AndroidAuthSession(AppKeyPair appKeyPair) : base(appKeyPair, null)
        {
        }

        public AndroidAuthSession(AppKeyPair appKeyPair, AccessTokenPair accessTokenPair) : base(appKeyPair, accessTokenPair)
        {
        }

        public string OAuth2AccessToken { get; set; }

        public override bool IsLinked => base.IsLinked || !string.IsNullOrEmpty(OAuth2AccessToken);

        /// <summary>Opens the login screen (AuthActivity); the caller finishes the flow when it resumes.</summary>
        public void StartOAuth2Authentication(Context context)
        {
            AuthActivity.Begin(AppKeyPair.Key);
            context.StartActivity(new Intent(context, typeof(AuthActivity)));
        }

        public bool AuthenticationSuccessful()
        {
            return AuthActivity.ResultToken != null && AuthActivity.ResultAppKey == AppKeyPair.Key;
        }

        /// <summary>Takes the token the login screen yielded; returns the user id.</summary>
        public string FinishAuthentication()
        {
            if (!AuthenticationSuccessful())
                throw new Java.Lang.IllegalStateException("Authentication was not successful");
            OAuth2AccessToken = AuthActivity.ResultToken;
            var uid = AuthActivity.ResultUid;
            AuthActivity.Begin(null);
            return uid;
        }

        public override void Unlink()
        {
            base.Unlink();
            OAuth2AccessToken = null;
        }
    }
}

namespace Dropbox.CoreApi.Android
{
    /// <summary>The login screen: the user approves the app's access, which yields a token, and the screen closes.</summary>
    public class AuthActivity : Activity
    {
        private static string _requestedKey;

        public static string ResultToken { get; private set; }

        public static string ResultAppKey { get; private set; }

        public static string ResultUid { get; private set; }

        internal static void Begin(string appKey)
        {
            _requestedKey = appKey;
            ResultToken = null;
            ResultAppKey = null;
            ResultUid = null;
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (ResultToken == null && _requestedKey != null)
            {
                ResultAppKey = _requestedKey;
                ResultUid = Environment.UserName;
                ResultToken = Guid.NewGuid().ToString("N");
            }
            Finish();
        }
    }

    public abstract class ProgressListener
    {
        public abstract void OnProgress(long bytes, long total);
    }

    public class DropboxUnlinkedException : Java.Lang.Exception
    {
        public DropboxUnlinkedException() : base("The session is not linked")
        {
        }
    }

    public class DropboxServerException : Java.Lang.Exception
    {
        public DropboxServerException(int error, string reason) : base(error + " " + reason)
        {
            Error = error;
        }

        public int Error { get; }
    }

    /// <summary>The API over the stand-in folder; remote paths are "/"-separated from its root.</summary>
    public class DropboxApi
    {
        public DropboxApi(AbstractSession session)
        {
            Session = session;
        }

        public AbstractSession Session { get; }

        /// <summary>$DROPBOX_STANDIN_DIR, else &lt;personal folder&gt;/DropboxStandIn.</summary>
        public static string Root
        {
            get
            {
                var configured = Environment.GetEnvironmentVariable("DROPBOX_STANDIN_DIR");
                return Path.GetFullPath(string.IsNullOrEmpty(configured) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DropboxStandIn") : configured);
            }
        }

        /// <summary>Files and folders under PATH whose names contain every word of QUERY (ignoring case); at most 1000.</summary>
        public IList<Entry> Search(string path, string query, int fileLimit, bool includeDeleted)
        {
            // The includeDeleted argument is ignored, so deleted entries are never returned,
            // unlike the Dropbox API, which can list them when it is true.
            ensureLinked();
            var folder = local(path);
            // A root folder that was never created counts as empty, as the Dropbox root always
            // exists; any other missing folder gives a 404.
            if (folder == Root && !Directory.Exists(folder))
                return new List<Entry>();
            if (!Directory.Exists(folder))
                throw new DropboxServerException(404, "Path not found: " + path);
            var words = (query ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var limit = fileLimit <= 0 || fileLimit > 1000 ? 1000 : fileLimit;
            return Directory.EnumerateFileSystemEntries(folder, "*", SearchOption.AllDirectories)
                            .Where(p => words.All(w => Path.GetFileName(p).IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0))
                            .OrderBy(p => p, StringComparer.Ordinal)
                            .Take(limit)
                            .Select(entry)
                            .ToList();
        }

        /// <summary>Writes the file at PATH into OUTPUT.</summary>
        public Entry GetFile(string path, string rev, Stream output, ProgressListener listener)
        {
            ensureLinked();
            var file = local(path);
            if (!File.Exists(file))
                throw new DropboxServerException(404, "File not found: " + path);
            // The rev argument is ignored, so this always writes the current content of the local
            // file, whereas the Dropbox API returns the named revision.
            using (var input = File.OpenRead(file))
                input.CopyTo(output);
            var result = entry(file);
            // Progress is reported once, after the whole copy, where the SDK reports it as the
            // bytes arrive; PutFileOverwrite below does the same.
            listener?.OnProgress(result.Bytes, result.Bytes);
            return result;
        }

        /// <summary>Stores LENGTH bytes of INPUT at PATH, replacing any file there.</summary>
        public Entry PutFileOverwrite(string path, Stream input, long length, ProgressListener listener)
        {
            ensureLinked();
            var file = local(path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var output = File.Create(file))
            {
                var buffer = new byte[81920];
                long left = length;
                int read;
                while (left > 0 && (read = input.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
                {
                    output.Write(buffer, 0, read);
                    left -= read;
                }
            }
            var result = entry(file);
            listener?.OnProgress(result.Bytes, length);
            return result;
        }

        private void ensureLinked()
        {
            if (Session == null || !Session.IsLinked)
                throw new DropboxUnlinkedException();
        }

        private static string local(string path)
        {
            var root = Root;
            var relative = (path ?? string.Empty).Replace('\\', '/').TrimStart('/');
            var full = Path.GetFullPath(Path.Combine(root, relative));
            if (full != root && !full.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                throw new DropboxServerException(400, "Bad path: " + path);
            return full;
        }

        private static Entry entry(string localPath)
        {
            var relative = Path.GetRelativePath(Root, localPath).Replace(Path.DirectorySeparatorChar, '/');
            return new Entry("/" + relative, Directory.Exists(localPath) ? 0 : new FileInfo(localPath).Length);
        }

        public class Entry
        {
            public Entry(string path, long bytes)
            {
                Path = path;
                Bytes = bytes;
            }

            public string Path { get; }

            public long Bytes { get; }

            public string FileName()
            {
                return Path.Substring(Path.LastIndexOf('/') + 1);
            }
        }
    }
}
