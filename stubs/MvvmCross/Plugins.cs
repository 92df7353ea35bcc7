// Stand-in for MvvmCross 4 (not served here): the File plugin (a file store on disk under the
// personal folder) and the Sqlite plugin (connections from sqlite-net-pcl), with the members that
// the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using MvvmCross.Platform;
using SQLite;

namespace MvvmCross.Plugins.File
{
    public interface IMvxFileStore
    {
        IEnumerable<string> GetFilesIn(string folderPath);

        bool FolderExists(string folderPath);

        void EnsureFolderExists(string folderPath);

        string PathCombine(string items0, string items1);

        void DeleteFile(string filePath);

        void WriteFile(string path, string contents);

        Stream OpenWrite(string path);
    }

    /// <summary>Relative paths are taken from the personal folder, as the app's files folder.</summary>
    public class MvxFileStore : IMvxFileStore
    {
        private static string fullPath(string path)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), path);
        }

        public IEnumerable<string> GetFilesIn(string folderPath)
        {
            return Directory.GetFiles(fullPath(folderPath));
        }

        public bool FolderExists(string folderPath)
        {
            return Directory.Exists(fullPath(folderPath));
        }

        public void EnsureFolderExists(string folderPath)
        {
            Directory.CreateDirectory(fullPath(folderPath));
        }

        public string PathCombine(string items0, string items1)
        {
            return Path.Combine(items0, items1);
        }

        public void DeleteFile(string filePath)
        {
            System.IO.File.Delete(fullPath(filePath));
        }

        public void WriteFile(string path, string contents)
        {
            System.IO.File.WriteAllText(fullPath(path), contents);
        }

        public Stream OpenWrite(string path)
        {
            return new FileStream(fullPath(path), FileMode.Create, FileAccess.Write);
        }
    }

    public class PluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            // Registers the file store straight into the container, skipping the plugin manager
            // through which the MvvmCross loader finds and loads the platform's implementation.
            Mvx.LazyConstructAndRegisterSingleton<IMvxFileStore, MvxFileStore>();
        }
    }
}

namespace MvvmCross.Plugins.Sqlite
{
    public interface IMvxSqliteConnectionFactory
    {
        SQLiteConnection GetConnection(string address, bool storeDateTimeAsTicks = true);
    }
}
