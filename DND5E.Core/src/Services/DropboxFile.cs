/*
 * Names one Dropbox file and its path; the download screen passes both to DownloadFile.
 */
using DND5E.Core.ViewModels;

namespace DND5E.Core.Services
{
	public class DropboxFile : ViewModelBase
	{
		public string Filename { get; set; }

		public string DropboxFilePath { get; set; }
	}
}
