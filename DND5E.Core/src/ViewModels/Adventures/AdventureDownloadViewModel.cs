/*
 * Lists the adventure files found in Dropbox and downloads the one the user selects. The
 * constructor shows the progress bar and starts the search without waiting for it. The search
 * fills Files, or reports an error if it fails. Download uses the selected file's path and name,
 * then hides the bar and shows a success or failure toast.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DND5E.Core.Controllers;
using MvvmCross.Core.ViewModels;
using DND5E.Core.Models;
using DND5E.Core.Services;

namespace DND5E.Core.ViewModels.Adventures
{
	public class AdventureDownloadViewModel : ViewModelBase
	{
		/// <summary>
		/// Text shown with the progress bar while each stage runs.
		/// </summary>
		private const string FETCHING = "fetching files...";
		private const string DOWNLOADING = "downloading file...";

		private readonly IDropboxService _dropboxService;

		private ObservableCollection<DropboxFile> _files;

		public string Title => "Dropbox Download";

		public ICommand Close => new MvxCommand(() => base.Close(this));

		private readonly IAlertService _alertService;

		public ICommand Download => new MvxCommand(download);

		private bool _progressBarVisible;

		private DropboxFile _selectedFile;

		private string _progressMessage;

		public AdventureDownloadViewModel(
			IDropboxService dropboxService,
			IAlertService alertService
		)
		{
			_dropboxService = dropboxService;
			_alertService = alertService;

			// Set before the search starts so the bar is visible while files are fetched.
			ProgressBarVisible = true;
			ProgressMessage = FETCHING;
			// Not awaited; a failed search is reported and hides the progress bar.
			onSearch();
		}

		private async void download()
		{
			// Does nothing when no file is selected.
			if (SelectedFile != null)
			{
				ProgressBarVisible = true;
				ProgressMessage = DOWNLOADING;
				var added = await _dropboxService.DownloadFile(SelectedFile.DropboxFilePath, SelectedFile.Filename);
				// Hidden again once the result arrives. The returned flag chooses between the two
				// toasts.
				ProgressBarVisible = false;
				if (!added)
					_alertService.ShowToast("ERROR: Dropbox File Failed to Download.");
				else
					_alertService.ShowToast("Adventure Downloaded Successfully!");
			}
		}

		private async void onSearch()
		{
			try
			{
				var files = await _dropboxService.Search();
				// If Search throws, this line is skipped and Files keeps its earlier value, which
				// is null on first load.
				Files = new ObservableCollection<DropboxFile>(files);
			}
			catch (Exception e)
			{
				_alertService.ReportError(e.Message, e.StackTrace);
			}
			// Placed after the try block so the bar is hidden on success and on a caught failure
			// alike.
			ProgressBarVisible = false;
		}

		public ObservableCollection<DropboxFile> Files
		{
			get
			{
				return _files;
			}
			set
			{
				_files = value;
				RaisePropertyChanged(() => Files);
			}
		}

		public DropboxFile SelectedFile
		{
			get => _selectedFile;
			set
			{
				// Same pattern as the setters below: an unchanged value raises no change event.
				if (value == _selectedFile)
					return;

				_selectedFile = value;
				RaisePropertyChanged(() => SelectedFile);
			}
		}

		public bool ProgressBarVisible
		{
			get => _progressBarVisible;
			set
			{
				if (value == _progressBarVisible)
					return;

				_progressBarVisible = value;
				RaisePropertyChanged(() => ProgressBarVisible);
			}
		}

		public string ProgressMessage {
			get => _progressMessage;
			set
			{
				if (value == _progressMessage)
					return;

				_progressMessage = value;
				RaisePropertyChanged(() => ProgressMessage);
			}
		}
	}
}
