/*
 * Shows the logs of a multi-log model as a list of log view models in a WPF viewer, with commands
 * to open, close and exit, and with drag-and-drop of files. Files picked in a dialog or dropped
 * are turned into log sources by LogSourceFactory and passed to the model's OpenLog. The view
 * model listens to the model's OpeningLog event and, for each event, asks the factory for a view
 * model, adds it to LogFiles and selects it. Failures are written to the log and shown as error
 * notifications instead of being thrown, except for a null drop argument.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using GongSolutions.Wpf.DragDrop;
using log4net;
using Zenlelio.WELVIREL.PiWeb.Common.IO;
using Zenlelio.WELVIREL.PiWeb.Common.Localization;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.Factories;
using Zenlelio.WELVIREL.PiWeb.UI.Controls.NotificationArea;
using Zenlelio.WELVIREL.PiWeb.UI.Messaging;
using Zenlelio.WELVIREL.PiWeb.UI.Mvvm;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.ViewModels
{
    /// <summary>
    /// Implements IDropTarget so the GongSolutions drag-drop handler can call DragOver and Drop on
    /// this instance.
    /// </summary>
    public class LogViewerViewModel : ViewModelBase<IMultiLogModel>, IDropTarget, IDisposable
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger("Logging.Common");

        private readonly ILogViewModelFactory _LogViewModelFactory;
        private ILogViewModel _SelectedLog;
        private readonly LogSettingsModel _LogSettingsModel;

        public NotificationCollection Notifications { get; } = new NotificationCollection();

        public ObservableCollection<ILogViewModel> LogFiles { get; } = new ObservableCollection<ILogViewModel>();

        /// <summary>
        /// The handler is attached before the existing logs are wrapped, so logs the model opens
        /// later also get view models. Because AddViewModel selects every view model it adds, the
        /// last log in model.Logs ends up selected.
        /// </summary>
        public LogViewerViewModel( IMultiLogModel model, ILogViewModelFactory logViewModelFactory, LogSettingsModel logSettingsModel, bool supportsMultipleLogs ) : base( model )
        {
            _LogSettingsModel = logSettingsModel;
            _LogViewModelFactory = logViewModelFactory ?? throw new ArgumentNullException( nameof( logViewModelFactory ) );
            model.OpeningLog += OnOpeningLog;
            SupportsMultipleLogs = supportsMultipleLogs;
            AddViewModels( model.Logs );
        }

        /// <summary>
        /// Every read of these command properties builds a new RelayCommand instance.
        /// </summary>
        public ICommand OpenFileCommand => new RelayCommand( ExecuteOpenFile );

        public ICommand CloseFileCommand => new RelayCommand<ILogViewModel>( ExecuteCloseFile );

        public ICommand ExitCommand => new RelayCommand( ExecuteExit );

        public IMessenger Messenger
        {
            get { return MessengerInstance; }
        }

        public ILogViewModel SelectedLog
        {
            get { return _SelectedLog; }
            set { Set( ref _SelectedLog, value ); }
        }

        public string LogName { get; set; }

        /// <summary>
        /// Built from the localized "Title" resource, with " - " and the name appended when LogName
        /// is not blank; for LogName "app" the result is the resource text followed by " - app".
        /// </summary>
        public string Title
        {
            get
            {
                var title = ResourceHelper.Format<LogViewerViewModel>( "Title" );

                if( !string.IsNullOrWhiteSpace( LogName ) )
                    title += " - " + LogName;

                return title;
            }
        }

        public bool SupportsMultipleLogs { get; }

        private void ExecuteOpenFile()
        {
            try
            {
                // The callback runs once the dialog handler answers. Only a result of exactly true
                // with at least one path goes on. The opened logs reach LogFiles through
                // OnOpeningLog, not through this callback.
                var message = new OpenFileDialogMessage( ( result, filePaths ) =>
                {
                    try
                    {
                        if( result != true || filePaths.Length == 0 )
                            return;

                        // One file path can yield several log sources, and each of them is opened
                        // as its own log. An exception stops the remaining paths.
                        foreach( var filePath in filePaths )
                            foreach( var logSource in LogSourceFactory.CreateLogSources( filePath ) )
                                Model.OpenLog( logSource );
                    }
                    catch( Exception ex )
                    {
                        // Failures inside the callback use the OpenFileDialogError text, while
                        // failures building or sending the message use OpenFileError below.
                        Log.Error( "Unable to open the selected file(s).", ex );
                        Notifications.Error( ResourceHelper.Get<LogViewerViewModel>( "OpenFileDialogError" ) + Environment.NewLine + ex.GetBaseException().Message, true, false );
                    }
                } )
                {
                    MultiSelect = true,
                    Filters = new List<FileExtensionFilter>
                    {
                        FileExtensionFilter.Create( FileExtensionFilter.CommonFilter.LogFiles ),
                        FileExtensionFilter.Create( FileExtensionFilter.CommonFilter.FlatFiles ),
                        FileExtensionFilter.Create( FileExtensionFilter.CommonFilter.InfoFiles ),
                        FileExtensionFilter.Create( FileExtensionFilter.CommonFilter.TextFiles ),
                        FileExtensionFilter.Create( FileExtensionFilter.CommonFilter.AllFiles )
                    },
                    InitialPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), "Zenlelio\\PiWeb\\" ),
                    DefaultFileName = "PiWeb.log"
                };

                Messenger.Send( message );
            }
            catch( Exception ex )
            {
                Log.Error( "Unable to open the selected file(s).", ex );
                Notifications.Error( ResourceHelper.Get<LogViewerViewModel>( "OpenFileError" ) + Environment.NewLine + ex.GetBaseException().Message, true, false );
            }
        }

        private void OnOpeningLog( object sender, LogEventArgs logEventArgs )
        {
            AddViewModel( logEventArgs.LogModel );
        }

        /// <summary>
        /// The model is closed first. If CloseLog throws, the view model stays in LogFiles and the
        /// settings are not saved.
        /// </summary>
        private void ExecuteCloseFile( ILogViewModel logViewModel )
        {
            try
            {
                Model.CloseLog( logViewModel.Model );

                LogFiles.Remove( logViewModel );
                _LogSettingsModel.SaveCurrentConfig();

                // Selection moves to the first remaining log, or to null once the list is empty;
                // another selected log keeps its selection.
                if( SelectedLog == logViewModel )
                    SelectedLog = LogFiles.FirstOrDefault();
            }
            catch( Exception ex )
            {
                Log.Error( "An error occurred during closing the log file " + logViewModel.SourcePath + ".", ex );
                Notifications.Error( String.Format( ResourceHelper.Get<LogViewerViewModel>( "CloseFileError" ), logViewModel.SourcePath ) + Environment.NewLine + ex.GetBaseException().Message, true, false );
            }
        }

        /// <summary>
        /// The order is: save the settings, dispose the model, then ask the view to close through a
        /// CloseViewMessage.
        /// </summary>
        private void ExecuteExit()
        {
            _LogSettingsModel.SaveCurrentConfig();
            Model.Dispose();
            Messenger.Send( new CloseViewMessage( true ) );
        }

        private void AddViewModels( IEnumerable<ILogModel> logModels )
        {
            foreach( var logModel in logModels )
                AddViewModel( logModel );
        }

        /// <summary>
        /// Catching here means one log whose view model cannot be built is reported, and
        /// AddViewModels still goes on with the rest.
        /// </summary>
        private void AddViewModel( ILogModel logModel )
        {
            try
            {
                var viewModel = _LogViewModelFactory.CreateViewModel( logModel, _LogSettingsModel );

                LogFiles.Add( viewModel );
                SelectedLog = viewModel;
            }
            catch( Exception ex )
            {
                Log.Error( "Unable to to create view model for file " + logModel.SourcePath + ".", ex );
                Notifications.Error( String.Format( ResourceHelper.Get<LogViewerViewModel>( "CreateViewModelError" ), logModel.SourcePath ) + Environment.NewLine + ex.GetBaseException().Message, true, false );
            }
        }

        /// <summary>
        /// The only cleanup is detaching the OpeningLog handler. When disposing is false, nothing
        /// is done.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            if( disposing )
            {
                Model.OpeningLog -= OnOpeningLog;
            }
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Sets the Copy effect only when the data is a DataObject holding at least one file.
        /// Otherwise the effects are left as they were, so the drop is not offered.
        /// </summary>
        public void DragOver( IDropInfo dropInfo )
        {
            if( dropInfo == null )
                throw new ArgumentNullException( nameof( dropInfo ) );

            try
            {
                var files = (dropInfo.Data as DataObject)?.GetFileDropList();
                if( files != null && files.Count > 0 )
                    dropInfo.Effects = DragDropEffects.Copy;
            }
            catch( Exception ex )
            {
                Log.Error( "An error occurred during dragging files.", ex );
                Notifications.Error( ResourceHelper.Get<LogViewerViewModel>( "DragError" ) + Environment.NewLine + ex.GetBaseException().Message, true, false );
            }
        }

        /// <summary>
        /// Follows the same path as the open-file dialog, without the dialog. Each dropped file may
        /// give several log sources, and the first exception aborts the files that remain.
        /// </summary>
        public void Drop( IDropInfo dropInfo )
        {
            if( dropInfo == null )
                throw new ArgumentNullException( nameof( dropInfo ) );

            try
            {
                var files = (dropInfo.Data as DataObject)?.GetFileDropList();
                if( files != null && files.Count > 0 )
                    foreach( var file in files )
                        foreach( var logSource in LogSourceFactory.CreateLogSources( file ) )
                            Model.OpenLog( logSource );
            }
            catch( Exception ex )
            {
                Log.Error( "An error occurred during dropping files.", ex );
                Notifications.Error( ResourceHelper.Get<LogViewerViewModel>( "DropError" ) + Environment.NewLine + ex.GetBaseException().Message, true, false );
            }
        }
    }
}
