/*
 * Contract for linking a Dropbox account by login or access token, unlinking it, and
 * asynchronously searching, downloading and uploading files.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DND5E.Core.Services
{
    public interface IDropboxService
    {
        void Login();

        bool Logout();

        void RegisterWithAccessToken(string token);

        void FinishAuthentication();

        Task<List<DropboxFile>> Search();

        bool IsLinked();

        Task<bool> DownloadFile(string path, string filename);
        Task<bool> UploadFile(string localPath, string fileName);
    }
}
