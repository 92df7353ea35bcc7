/*
 * Presents the saved adventures as a bindable list and tracks whether Dropbox is linked.
 * AdventuresViewModel asks its AdventureController for the list, which comes back as
 * AdventureListItem rows. Each row owns a load, a save and an upload command and sets their Model
 * to itself, so running a command acts on that row. Current adventure data is read from
 * AdventureController.GetInstance() rather than kept here. Dropbox login, logout and token
 * registration go through the injected IDropboxService, and the button caption moves between
 * "LOGIN" and "LOGOUT" as the link changes.
 */
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using DND5E.Core.Controllers;
using DND5E.Core.Models;
using DND5E.Core.Services;
using DND5E.Core.ViewModels.Combat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DND5E.Core.ViewModels.Adventures
{
    /// <summary>
    /// List of saved adventures
    /// </summary>
    public class AdventureListItem : ViewModelBase
    {
        private readonly AdventuresViewModel _viewModel;
        private IMvxCommand _deleteCommand;
        public string Title { get; set; }
        public string LocalPath { get; set; }
        public Commands.LoadAdventureCommand LoadCommand { get; set; }
        public Commands.SaveAdventureCommand SaveCommand { get; set; }
        public Commands.UploadAdventureCommand UploadCommand { get; set; }
        /// <summary>
        /// Created on first read and reused afterwards, unlike the list-level commands, which build
        /// a new MvxCommand on every get.
        /// </summary>
        public IMvxCommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new MvxCommand(deleteAdventure));

        public AdventureListItem(AdventuresViewModel viewModel, Commands.LoadAdventureCommand loadCommand, Commands.SaveAdventureCommand saveCommand, Commands.UploadAdventureCommand uploadCommand)
        {
            _viewModel = viewModel;
            LoadCommand = loadCommand;
            // Each command instance is bound to this row through Model; if one instance were
            // passed to several rows, it would act on the last row built.
            LoadCommand.Model = this;
            SaveCommand = saveCommand;
            SaveCommand.Model = this;
            UploadCommand = uploadCommand;
            UploadCommand.Model = this;
        }

        private async void deleteAdventure()
        {
            // The adventure is deleted only when the awaited dialog returns true; because the
            // method is async void, callers cannot await it or observe its exceptions.
            bool result = await AlertService.ShowMessageAsync("Delete?", "Are you sure you want to delete this adventure?", "No", "Yes");
            if (result)
            {
                var controller = AdventureController.GetInstance();
                // The deletion is keyed by the row's Title.
                controller.DeleteAdventure(Title);
                AlertService.ShowToast($"Adventure {Title} Deleted!");
            }
        }
    }

    /// <summary>
    /// Show list of available adventures and options to load, save and delete
    /// </summary>
    public class AdventuresViewModel : ViewModelBase
    {
        private readonly IDropboxService _dropboxService;
        private AdventureController _controller;
        private ObservableCollection<AdventureListItem> _adventures;
        private Adventure _currentAdventure;
        private string _dropboxAuthenticationButtonText;

        public ICommand ShowAdventureAddCommand => new MvxCommand(() => ShowViewModel<CreateAdventureViewModel>());
        
        public ICommand ShowAdventureDownloadCommand
        {
            get
            {
                // A new command object is built on each read of this property.
                return new MvxCommand(showDownloadView);
            }
        }

        private void showDownloadView()
        {
            // A linked account goes straight to the download list. When unlinked, WPF with an
            // empty DropboxData.ACCESS_TOKEN opens the in-app login view, and every other case
            // calls Login on the service.
            if (_dropboxService.IsLinked())
            {
                ShowViewModel<AdventureDownloadViewModel>();
            }
            else
            {
                if (App.IsWpf && string.IsNullOrEmpty(DropboxData.ACCESS_TOKEN))
                {
                    ShowViewModel<AdventureDropboxLoginViewModel>();
                }
                else
                {
                    _dropboxService.Login();
                }
            }
        }

        public ICommand DropboxLogin => new MvxCommand(handleDropboxLink);

        private void handleDropboxLink()
        {
            // On WPF this command opens the login view when linked; on other platforms it logs in
            // when not linked and logs out when linked.
            if (App.IsWpf)
            {
                if (_dropboxService.IsLinked())
                {
                    ShowViewModel<AdventureDropboxLoginViewModel>();
                }
                else
                {
                    _dropboxService.Login();
                }
            }
            else if (!_dropboxService.IsLinked())
            {
                _dropboxService.Login();
            }
            else
            {
                // The Logout result only decides whether the toast appears; the caption is reset
                // to "LOGIN" either way.
                bool success = _dropboxService.Logout();
                if (success)
                {
                    AlertService.ShowToast("Dropbox Unlinked");
                }
                DropboxAuthenticationButtonText = "LOGIN";
            }
        }

        public AdventuresViewModel(IDropboxService dropboxService)
        {
            _dropboxService = dropboxService;
            // The controller is built around this view model, and Adventures is filled at once, so
            // the list is populated before any view binds.
            _controller = new AdventureController(this);
            _dropboxAuthenticationButtonText = "LOGIN";
            LoadAdventures();
        }

        public void LoadAdventures()
        {
            Adventures = _controller.GetAdventures();
        }

        public string Title
        {
            get
            {
                return "Adventures";
            }
        }

        public ObservableCollection<AdventureListItem> Adventures
        {
            get { return _adventures; }
            internal set
            {
                // Reassigning the same collection instance raises no notification; only a
                // different collection does.
                if (_adventures == value) return;
                _adventures = value;
                RaisePropertyChanged(() => Adventures);
            }
        }
        public Adventure CurrentAdventure
        {
            get
            {
                // The getter always reads the controller's current adventure, not
                // _currentAdventure. The setter only stores the value and announces AdventureName.
                var controller = AdventureController.GetInstance();
                return controller.CurrentAdventure;
            }
            set
            {
                _currentAdventure = value;
                RaisePropertyChanged(() => AdventureName);
            }
        }

        public string AdventureName
        {
            // Reads Title from CurrentAdventure, so the controller must hold a current adventure
            // when a view binds this.
            get { return CurrentAdventure.Title; }
        }

        public string DropboxAuthenticationButtonText
        {
            get
            {
                return _dropboxAuthenticationButtonText;
            }
            set
            {
                // Setting the same caption again is ignored and raises nothing.
                if (value == _dropboxAuthenticationButtonText) return;
                _dropboxAuthenticationButtonText = value;
                RaisePropertyChanged(() => DropboxAuthenticationButtonText);
            }
        }

        public void EnsureDataIsCurrent()
        {
            // The self-assignment runs the setter, which raises PropertyChanged for AdventureName
            // so bound views re-read the controller's current title.
            CurrentAdventure = CurrentAdventure;
        }
        public void FinishAuthentication()
        {
            _dropboxService.FinishAuthentication();
            // The caption switches to "LOGOUT" only if the service reports linked after finishing
            // authentication; otherwise it stays as it was.
            if (_dropboxService.IsLinked())
            {
                DropboxAuthenticationButtonText = "LOGOUT";
            }
        }
        public void RegisterWithAccessToken(string token)
        {
            // A token is ignored while the service is already linked.
            if (_dropboxService.IsLinked()) return;
            _dropboxService.RegisterWithAccessToken(token);
        }

        public void RaiseAll()
        {
            // Raises change notification for all properties at once, so bound views re-read every
            // value.
            RaiseAllPropertiesChanged();
        }
    }
}
