/*
 * Shows an upload log model as a filtered, sortable WPF list of entry view models, with commands
 * to step between error entries, export or re-upload the import files of selected entries, and
 * show or hide columns. The constructor starts with an empty view. Once the model's initialization
 * task completes, the work moves onto the captured dispatcher, which subscribes to the model's
 * read events and builds all entry view models. Each later read appends only the entries newer
 * than the last upload time seen. Search text and the state filter feed one collection-view
 * predicate, and changing either refreshes the view and raises the counts again. Auto-scroll is
 * worked out from scroll events and the first sort description; while it is active, the newest
 * entry for the current sort direction is selected and scrolled into view through messenger
 * messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.CommandWpf;
using log4net;
using Zenlelio.WELVIREL.PiWeb.Common.Collections;
using Zenlelio.WELVIREL.PiWeb.Common.Localization;
using Zenlelio.WELVIREL.PiWeb.Common.Logging.Import;
using Zenlelio.WELVIREL.PiWeb.Common.Strings;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.UploadLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.Controls;
using Zenlelio.WELVIREL.PiWeb.UI.Commanding;
using Zenlelio.WELVIREL.PiWeb.UI.Controls.NotificationArea;
using Zenlelio.WELVIREL.PiWeb.UI.Converters;
using Zenlelio.WELVIREL.PiWeb.UI.Messaging;
using Zenlelio.WELVIREL.PiWeb.UI.Mvvm;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.ViewModels
{
    internal class UploadLogViewModel : ViewModelBase<IUploadLogModel>, ILogViewModel
    {
        /// <summary>
        /// Shared logger, used here when writing or reimporting import files fails.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger("Logging.Common");

        /// <summary>
        /// Scroll offsets are doubles and may not land exactly on 0 or on the maximum, so they are
        /// compared within this tolerance.
        /// </summary>
        private const double FloatingPointComparisonTolerance = 0.0001;
        /// <summary>
        /// Same instance as the base class Model; kept so the model's read and failure events can
        /// be subscribed to once initialization succeeds.
        /// </summary>
        private readonly IUploadLogModel _UploadLogModel;
        private readonly LogSettingsModel _LogSettingsModel;
        /// <summary>
        /// Captured on the constructing thread. The initialization continuations run on the thread
        /// pool and the model's events may come from elsewhere, so handlers queue their UI work
        /// back onto this dispatcher.
        /// </summary>
        private readonly Dispatcher _CurrentDispatcher = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// Used only by search, so that the text matches the localized state and the upload time
        /// formatted with "G" in the current culture, not the raw values.
        /// </summary>
        private readonly EnumToLocalizedStringConverter _EnumToLocalizedStringConverter = new EnumToLocalizedStringConverter();
        private readonly DateTimeToStringConverter _DateTimeToStringConverter = new DateTimeToStringConverter();
        /// <summary>
        /// Host callback that re-uploads entries; it is null when the two-argument constructor is
        /// used, and that disables ReimportFilesCommand.
        /// </summary>
        private readonly Func<IEnumerable<UploadLogEntry>, Task> _ReuploadRequested;

        private UploadLogEntryViewModel _SelectedEntry;
        private bool _IsBusy;
        /// <summary>
        /// Replaced as a whole on the first load and on clear, so bindings must follow the
        /// property, not one view instance.
        /// </summary>
        private ListCollectionView _FilteredEntries;
        private string _SearchText;
        private UploadFileEntryState? _SelectedStateFilter;

        /// <summary>
        /// Upload time of the newest entry already turned into a view model;
        /// AppendNewEntryViewModels asks the model only for entries after it. It stays MinValue
        /// until the first load finds entries.
        /// </summary>
        private DateTime _LastEntryUploadTime = DateTime.MinValue;
        /// <summary>
        /// True when following new entries is possible at all: the source is updateable and the
        /// list is sorted by upload time or not sorted.
        /// </summary>
        private bool _IsAutoScrollEnabled;
        /// <summary>
        /// True when the view is currently following new entries; it is driven by scroll position
        /// and sort.
        /// </summary>
        private bool _IsAutoScrollActive;
        /// <summary>
        /// Switches HandleLogRead from building all entry view models to appending new ones, after
        /// the first read.
        /// </summary>
        private bool _HasLogBeenDisplayed;

        public NotificationCollection Notifications { get; } = new NotificationCollection();

        /// <summary>
        /// Builds the view model without a re-upload callback, so reimporting is never available.
        /// </summary>
        public UploadLogViewModel(IUploadLogModel model, LogSettingsModel logSettingsModel)
            : this(model, logSettingsModel, null)
        {

        }

        public UploadLogViewModel(IUploadLogModel model, LogSettingsModel logSettingsModel,
                                  Func<IEnumerable<UploadLogEntry>, Task> reuploadRequested)
            : base(model)
        {
            _UploadLogModel = model ?? throw new ArgumentNullException(nameof(model));
            _ReuploadRequested = reuploadRequested;

            // Starts with an empty view so FilteredEntries is never null for bindings or for the
            // filter setters, which call Refresh before the model has loaded.
            FilteredEntries = CreateListCollectionView(new List<UploadLogEntryViewModel>());

            // Busy shows only while initialization is pending. An already initialized model still
            // goes through the success continuation below.
            if (!model.IsInitialized())
            {
                IsBusy = true;
            }

            var modelInitialization = model.WhenInitialized();
            // Two continuations on one task split success from failure or cancellation. Both run
            // on the thread pool, which is why the success path dispatches its work to the UI
            // thread.
            modelInitialization.ContinueWith(HandleLogModelInitialized,
                                             CancellationToken.None,
                                             TaskContinuationOptions.OnlyOnRanToCompletion,
                                             TaskScheduler.Default);
            modelInitialization.ContinueWith(HandleLogModelInitializationFailed,
                                             CancellationToken.None,
                                             TaskContinuationOptions.NotOnRanToCompletion,
                                             TaskScheduler.Default);

            _LogSettingsModel = logSettingsModel;
            // The dictionary is shared by reference with the settings model. The column toggles
            // change it in place and then assign it back to the settings model.
            ColumnVisibilitiesDictionary = _LogSettingsModel.UploadLogColumnVisibilities;
            _LogSettingsModel.UploadSettingsChanged += UploadLogSettingsChanged;
        }

        /// <summary>
        /// Each getter builds a new command on every read, so any CanExecute state lives only in
        /// the delegates below.
        /// </summary>
        public ICommand ShowInExplorerCommand => new RelayCommand(ExecuteShowInExplorer, CanExecuteShowInExplorer);

        public ICommand ClearLogCommand => new RelayCommand(ExecuteClearLog);

        public ICommand DownloadImportFilesCommand => new RelayCommand<IList>(ExecuteDownloadImportFiles, CanExecuteDownloadImportFiles);

        /// <summary>
        /// The async command awaits ExecuteReimportFiles, which catches and reports its own
        /// exceptions.
        /// </summary>
        public ICommand ReimportFilesCommand => new AsyncCommand<IList>(ExecuteReimportFiles, CanExecuteReimportFiles);

        public ICommand ShowNextErrorCommand => new RelayCommand(ExecuteShowNextError, CanExecuteShowNextError);

        public ICommand ShowPreviousErrorCommand => new RelayCommand(ExecuteShowPreviousError, CanExecuteShowPreviousError);

        /// <summary>
        /// Receives the list's scroll events, which feed auto-scroll detection.
        /// </summary>
        public ICommand ScrollChangedCommand => new RelayCommand<LoggingScrollChangedEventArgs>(ExecuteScrollChanged);

        public ICommand ToggleColumnVisibilityCommand => new RelayCommand<string>(ExecuteToggleColumnVisibility);

        /// <summary>
        /// Hiding by header always hides the column, and it is disabled while only one column is
        /// visible.
        /// </summary>
        public ICommand ToggleHeaderVisibilityCommand => new RelayCommand<string>(ExecuteToggleColumnVisibilityByHeader, CanToggleColumnVisibilityByHeader);

        public ICommand ShowAllColumnsCommand => new RelayCommand(ExecuteShowAllColumns);

        public IMessenger Messenger => MessengerInstance;

        public bool IsAutoScrollActive
        {
            get
            {
                return _IsAutoScrollActive;
            }
            set
            {
                // The check below reads the field, not whether it changed, so assigning true again
                // still selects the last entry.
                Set(ref _IsAutoScrollActive, value);

                //if auto-scroll got activated by user scroll down then we need to bring the selected item into view.
                if (_IsAutoScrollActive)
                {
                    SelectLastEntryAndBringIntoView();
                }
            }
        }

        public ListCollectionView FilteredEntries
        {
            get
            {
                return _FilteredEntries;
            }
            set
            {
                Set(ref _FilteredEntries, value);
            }
        }

        public UploadLogEntryViewModel SelectedEntry
        {
            get
            {
                return _SelectedEntry;
            }
            set
            {
                Set(ref _SelectedEntry, value);
                // SelectedEntryDetails is computed from the selected entry, so it has to be raised
                // with it.
                RaisePropertyChanged(nameof(SelectedEntryDetails));
            }
        }

        public string SelectedEntryDetails => _SelectedEntry?.Details;

        public UploadFileEntryState? SelectedStateFilter
        {
            get
            {
                return _SelectedStateFilter;
            }
            set
            {
                // Null means no state filter; StateFilterMatches reads this value during the
                // Refresh that follows.
                Set(ref _SelectedStateFilter, value);
                // Refresh runs ShouldEntryBeDisplayed again over every item in the source list.
                FilteredEntries.Refresh();
                RaisePropertyChanged(nameof(AllEntriesCount));
                RaisePropertyChanged(nameof(FilteredEntriesCount));
                //if the item is not filtered out anymore, it has to be scrolled into view
                Messenger.Send(new ScrollIntoViewMessage(SelectedEntry){FocusItem = false});
            }
        }

        public bool IsBusy
        {
            get
            {
                return _IsBusy;
            }
            set
            {
                Set(ref _IsBusy, value);
            }
        }

        public string SearchText
        {
            get
            {
                return _SearchText;
            }
            set
            {
                // An empty or null search shows every entry; Refresh applies the new text at once.
                Set(ref _SearchText, value);
                FilteredEntries.Refresh();
                RaisePropertyChanged(nameof(AllEntriesCount));
                RaisePropertyChanged(nameof(FilteredEntriesCount));
                //if the item is not filtered out anymore, it has to be scrolled into view
                Messenger.Send(new ScrollIntoViewMessage(SelectedEntry){FocusItem = false});
            }
        }

        /// <summary>
        /// Same dictionary instance as the settings model holds, until UploadLogSettingsChanged
        /// replaces it.
        /// </summary>
        public Dictionary<UploadLogEntryColumnType, bool> ColumnVisibilitiesDictionary
        {
            get; private set;
        }

        /// <summary>
        /// Sets the backing field without running the IsAutoScrollActive setter, so scroll and sort
        /// changes can toggle auto-scroll without selecting and scrolling to the last entry.
        /// </summary>
        private void SetIsAutoScrollActiveWithoutBringingIntoView(bool value)
        {
            Set(ref _IsAutoScrollActive, value, nameof(IsAutoScrollActive));
        }

        private void HandleLogModelInitialized(Task modelInitialization)
        {
            // Queued at Background priority on the captured dispatcher. Events are subscribed only
            // after initialization has succeeded.
            _CurrentDispatcher.CheckBeginInvokeOnUI(
                delegate
                {
                    try
                    {
                        _UploadLogModel.ReadingLog += OnReadingLog;
                        _UploadLogModel.LogRead += OnLogRead;
                        _UploadLogModel.UpdateLogEntriesFailed += UploadLogModelOnUpdateLogEntriesFailed;

                        //only a writable model can be continuously scrolled/updated
                        IsAutoScrollEnabled = IsSourceUpdateable;
                        // This goes through the public setter, which tries to select the last
                        // entry; the view is still empty here, so that call returns early, and
                        // HandleLogRead selects after loading.
                        IsAutoScrollActive = IsSourceUpdateable;

                        HandleLogRead();
                    }
                    catch (Exception ex)
                    {
                        // A failure while subscribing or building the view is shown as a
                        // notification; the finally clears busy in every case.
                        Notifications.Error(ex.GetBaseException().Message, true);
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }, DispatcherPriority.Background);
        }

        private void HandleLogModelInitializationFailed(Task modelInitialization)
        {
            // Also called for cancellation, where Exception is null and only busy is cleared; for
            // a fault, the base message of the first inner exception is shown.
            var exception = modelInitialization?.Exception?.InnerExceptions.FirstOrDefault();
            if (exception != null)
            {
                Notifications.Error(exception.GetBaseException().Message, true);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Called by the view after a column sort without scroll arguments, so only the sort-based
        /// enabling runs: sorting by a non-time column disables and deactivates auto-scroll, and
        /// sorting by time enables it.
        /// </summary>
        public void OnColumnSorted()
        {
            ToggleAutoScrollIfNecessary();
        }

        private void ExecuteScrollChanged(LoggingScrollChangedEventArgs e)
        {
            ToggleAutoScrollIfNecessary(e);
        }

        /// <summary>
        /// Worked example: with a descending UploadTime sort and VerticalOffset 0.00005,
        /// auto-scroll becomes active because the newest entry is at the top; with an ascending
        /// sort or no sort, the bottom check below decides.
        /// </summary>
        private void ToggleAutoScrollIfNecessary(LoggingScrollChangedEventArgs e = null)
        {
            //only a writable logModel can be continuously scrolled/updated
            if (!IsSourceUpdateable)
            {
                return;
            }

            var sortDescription = FilteredEntries.SortDescriptions.FirstOrDefault();
            // A default SortDescription means no sort is applied; then only the scroll-position
            // rule runs and IsAutoScrollEnabled is left as it was.
            if (sortDescription != default(SortDescription))
            {
                //if not sorted by time, we can't autoscroll
                if (sortDescription.PropertyName != nameof(UploadLogEntry.UploadTime))
                {
                    IsAutoScrollEnabled = false;
                    SetIsAutoScrollActiveWithoutBringingIntoView(false);
                    return;
                }

                IsAutoScrollEnabled = true;

                //detect changes of ListView topmost item visibility to toggle auto scroll (changed by user scroll down)
                if (e != null && sortDescription.Direction == ListSortDirection.Descending)
                {
                    SetIsAutoScrollActiveWithoutBringingIntoView(Math.Abs(e.VerticalOffset) < FloatingPointComparisonTolerance);
                    return;
                }
            }

            // Otherwise auto-scroll is active when no scroll bar is shown or the view sits at the bottom,
            // e.g. MaxVerticalOffset 500 and VerticalOffset 499.99995 still counts as bottom.
            if (e != null)
            {
                SetIsAutoScrollActiveWithoutBringingIntoView(!e.IsScrollBarShown || Math.Abs(e.MaxVerticalOffset - e.VerticalOffset) < FloatingPointComparisonTolerance);
            }
        }

        private bool CanExecuteShowInExplorer()
        {
            // Checked each time the command is requeried, so the button follows whether the source
            // file exists on disk.
            return File.Exists(SourcePath);
        }

        private void ExecuteShowInExplorer()
        {
            // Runs explorer.exe from the Windows folder with /select so the containing folder
            // opens with the file highlighted; the path is quoted so spaces don't split it.
            Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe"),
                          $"/select,\"{SourcePath}\"");
        }

        /// <summary>
        /// Clears only the view. Model entries remain, so AllEntriesCount still reports the model,
        /// and _LastEntryUploadTime is kept so the next read appends only newer entries.
        /// </summary>
        private void ExecuteClearLog()
        {
            FilteredEntries = CreateListCollectionView(new List<UploadLogEntryViewModel>());
            SelectedEntry = null;

            RaisePropertyChanged(nameof(AllEntriesCount));
            RaisePropertyChanged(nameof(FilteredEntriesCount));
        }

        private static bool CanExecuteDownloadImportFiles(IList selectedItems)
        {
            // Enabled when at least one selected entry carries an import file with non-empty data.
            return HasAnyEntrySelectedWithFileHavingContent(selectedItems);
        }

        private void ExecuteDownloadImportFiles(IEnumerable selectedItems)
        {
            try
            {
                // Busy is set before the dialog opens and cleared in the callback's finally,
                // including when the dialog is cancelled or returns no path.
                IsBusy = true;
                var message = new OpenFileDialogMessage(
                    async (result, paths) =>
                    {
                        try
                        {
                            // Anything but a confirmed result with at least one path ends without
                            // writing; only the first chosen folder is used.
                            if (result != true || paths.Length == 0)
                            {
                                return;
                            }
                            // The selection is captured by the callback and enumerated only when
                            // the user confirms, then each entry view model is mapped to its model
                            // entry.
                            await Model.WriteImportFilesAsync(selectedItems.Cast<UploadLogEntryViewModel>().Select(viewModel => viewModel.Model), paths[0]);
                        }
                        catch (Exception exception)
                        {
                            Log.Error("Unable to write the import file(s).", exception);
                            Notifications.Error($"{ResourceHelper.Get<UploadLogViewModel>("WriteImportFiles")}{Environment.NewLine}{exception.GetBaseException().Message}",true);
                        }
                        finally
                        {
                            IsBusy = false;
                        }
                    })
                {
                    // Asks for a folder, starting in a subfolder of local application data.
                    FoldersOnly = true,
                    InitialPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Zenlelio\PiWeb\")
                };
                Messenger.Send(message);
            }
            catch (Exception exception)
            {
                // Covers only failures while building or sending the message; after a successful
                // send, the callback is responsible for clearing busy.
                Log.Error("Unable to write the import file(s).", exception);
                Notifications.Error($"{ResourceHelper.Get<UploadLogViewModel>("DownloadImportFiles")}{Environment.NewLine}{exception.GetBaseException().Message}", true);
                IsBusy = false;
            }
        }

        private bool CanExecuteReimportFiles(IList selectedItems)
        {
            return _ReuploadRequested != null && HasAnyEntrySelectedWithFileHavingContent(selectedItems);
        }

        private async Task ExecuteReimportFiles(IEnumerable selectedItems)
        {
            try
            {
                // Checked again because the command can be invoked without CanExecute being
                // consulted first.
                if (_ReuploadRequested == null)
                {
                    return;
                }

                // Projected lazily, so the callback enumerates the selected entries' models
                // itself.
                var uploadLogEntriesToReupload = selectedItems.Cast<UploadLogEntryViewModel>().Select(uploadLogEntryViewModel => uploadLogEntryViewModel.Model);
                await _ReuploadRequested(uploadLogEntriesToReupload);
            }
            catch (Exception exception)
            {
                Log.Error("Unable to reimport file(s).", exception);
                Notifications.Error($"{ResourceHelper.Get<UploadLogViewModel>("ReimportFiles")}{Environment.NewLine}{exception.GetBaseException().Message}", true);
            }
        }

        private bool CanExecuteShowNextError()
        {
            if (FilteredEntries.Count == 0 || SelectedEntry == null)
            {
                return false;
            }

            // Example: with 5 entries and the selection at index 2, the scan covers indices 3 and
            // 4; a selection hidden by the filter gives IndexOf −1, so the whole view is scanned.
            var selectedIndex = FilteredEntries.IndexOf(SelectedEntry) + 1;

            if (FilteredEntries.Count <= selectedIndex)
            {
                return false;
            }

            return FilteredEntries.Cast<UploadLogEntryViewModel>()
                                  .GetRange(selectedIndex, FilteredEntries.Count - selectedIndex)
                                  .Any(entry => entry.State == UploadFileEntryState.Error);
        }

        private void ExecuteShowNextError()
        {
            var selectedIndex = FilteredEntries.IndexOf(SelectedEntry) + 1;

            // First relies on CanExecuteShowNextError having found an error after the selection;
            // it throws if there is none.
            var errorEntry = FilteredEntries.Cast<UploadLogEntryViewModel>()
                                         .GetRange(selectedIndex, FilteredEntries.Count - selectedIndex)
                                         .First(entry => entry.State == UploadFileEntryState.Error);

            SelectEntryAndBringIntoView(errorEntry);
        }

        private bool CanExecuteShowPreviousError()
        {
            if (FilteredEntries.Count == 0 || SelectedEntry == null)
            {
                return false;
            }

            // Example: with the selection at index 2, indices 0 and 1 are scanned; a hidden
            // selection gives −2 and disables the command.
            var selectedIndex = FilteredEntries.IndexOf(SelectedEntry) - 1;

            if (selectedIndex < 0)
            {
                return false;
            }

            return FilteredEntries.Cast<UploadLogEntryViewModel>()
                                  .GetRange(0, selectedIndex + 1)
                                  .Any(entry => entry.State == UploadFileEntryState.Error);
        }

        private void ExecuteShowPreviousError()
        {
            var selectedIndex = FilteredEntries.IndexOf(SelectedEntry) - 1;

            // Last picks the error nearest before the selection.
            var errorEntry = FilteredEntries.Cast<UploadLogEntryViewModel>()
                                         .GetRange(0, selectedIndex + 1)
                                         .Last(entry => entry.State == UploadFileEntryState.Error);

            SelectEntryAndBringIntoView(errorEntry);
        }

        private void OnReadingLog(object sender, LogEventArgs e)
        {
            // Marks busy as soon as the model starts reading; HandleLogRead or the failure handler
            // clears it.
            IsBusy = true;
        }

        private void OnLogRead(object sender, LogEventArgs logEventArgs)
        {
            // The event may arrive off the UI thread, so handling is queued to the captured
            // dispatcher.
            _CurrentDispatcher.CheckBeginInvokeOnUI(HandleLogRead, DispatcherPriority.Background);
        }

        private void UploadLogModelOnUpdateLogEntriesFailed(object sender, string errorMessage)
        {
            // The failure message is shown and busy is cleared on the UI thread.
            _CurrentDispatcher.CheckBeginInvokeOnUI(
                () =>
                {
                    IsBusy = false;
                    Notifications.Error(errorMessage, true);
                }, DispatcherPriority.Background);
        }

        private void HandleLogRead()
        {
            IsBusy = false;
            // The first read builds the full list; later reads add only entries newer than the
            // bookmark.
            if (_HasLogBeenDisplayed)
            {
                AppendNewEntryViewModels();
            }
            else
            {
                CreateAllEntryViewModels();
                _HasLogBeenDisplayed = true;
            }

            // While following, each read moves the selection to the newest entry.
            if (IsAutoScrollActive)
            {
                SelectLastEntryAndBringIntoView();
            }

            RaisePropertyChanged(nameof(AllEntriesCount));
            RaisePropertyChanged(nameof(FilteredEntriesCount));
            // Display names come from the model and are raised again in case the read changed
            // them.
            RaisePropertyChanged(nameof(DisplayNameShort));
            RaisePropertyChanged(nameof(DisplayNameFull));
        }

        private static bool HasAnyEntrySelectedWithFileHavingContent(IEnumerable selectedItems)
        {
            if (selectedItems == null)
            {
                return false;
            }

            // Cast throws if an item isn't an UploadLogEntryViewModel; entries with null
            // ImportFiles count as having no content.
            return selectedItems.Cast<UploadLogEntryViewModel>()
                                .Any(uploadLogEntryViewModel =>
                                {
                                    if (uploadLogEntryViewModel.ImportFiles == null)
                                    {
                                        return false;
                                    }
                                    return uploadLogEntryViewModel.ImportFiles.Any(file => file.Data != null && file.Data.Length > 0);
                                });
        }

        private void CreateAllEntryViewModels()
        {
            var viewModels = new List<UploadLogEntryViewModel>(
                Model.LogEntries.Select(m => new UploadLogEntryViewModel(m)));
            // The new view starts with no sort descriptions of its own.
            FilteredEntries = CreateListCollectionView(viewModels);

            if (viewModels.Count > 0)
            {
                // The model's last entry becomes the bookmark for later appends.
                var lastEntry = viewModels[viewModels.Count - 1];
                _LastEntryUploadTime = lastEntry.Model.UploadTime;
            }
        }

        private ListCollectionView CreateListCollectionView(IList list)
        {
            // Every view gets the same predicate, so search and state filter still apply after
            // clear and reload.
            return new ListCollectionView(list)
            {
                Filter = ShouldEntryBeDisplayed
            };
        }

        private void AppendNewEntryViewModels()
        {
            var newViewModels = Model.GetLogEntriesAddedAfter(_LastEntryUploadTime);
            foreach (var model in newViewModels)
            {
                var viewModel = new UploadLogEntryViewModel(model);
                // AddNewItem followed by CommitNew adds the item to the source list through the
                // view, which places it by the current sort and filter without a Refresh.
                FilteredEntries.AddNewItem(viewModel);
                FilteredEntries.CommitNew();
            }

            if (newViewModels.Count > 0)
            {
                // The bookmark is taken from the newest fetched entry, whether the filter shows it
                // or not; the model's entries are in ascending upload time.
                var lastEntry = newViewModels[newViewModels.Count - 1];

                _LastEntryUploadTime = lastEntry.UploadTime;
            }
        }

        private bool ShouldEntryBeDisplayed(object item)
        {
            // Items that are not entry view models are hidden; entries must pass both search and
            // state filter.
            if (!(item is UploadLogEntryViewModel entryViewModel))
            {
                return false;
            }

            return SearchTextMatches(entryViewModel) && StateFilterMatches(entryViewModel);
        }

        private bool SearchTextMatches(UploadLogEntryViewModel entryViewModel)
        {
            if (String.IsNullOrEmpty(SearchText))
            {
                return true;
            }

            // Text is matched as formatted for the current culture, so, for example, searching
            // "12:05" finds entries whose "G"-formatted upload time contains it.
            var convertedState = (string)_EnumToLocalizedStringConverter.Convert(entryViewModel.State, typeof(string), null, CultureInfo.CurrentCulture);
            var convertedUploadTime = (string)_DateTimeToStringConverter.Convert(entryViewModel.UploadTime, typeof(string), "G", CultureInfo.CurrentCulture);

            // One match in any of the seven fields is enough, ignoring case.
            return convertedState.ContainsIgnoreCase(SearchText) ||
                   entryViewModel.ClientName.ContainsIgnoreCase(SearchText) ||
                   entryViewModel.ImportFileNames.ContainsIgnoreCase(SearchText) ||
                   entryViewModel.TargetPath.ContainsIgnoreCase(SearchText) ||
                   convertedUploadTime.ContainsIgnoreCase(SearchText) ||
                   entryViewModel.Summary.ContainsIgnoreCase(SearchText) ||
                   entryViewModel.Details.ContainsIgnoreCase(SearchText);
        }

        private bool StateFilterMatches(UploadLogEntryViewModel entryViewModel)
        {
            if (SelectedStateFilter != null)
            {
                // The nullable boxes to its underlying enum value, so Equals compares the two
                // states.
                return entryViewModel.State.Equals(SelectedStateFilter);
            }

            return true;
        }

        private void SelectEntryAndBringIntoView(UploadLogEntryViewModel entry)
        {
            if (entry == null)
            {
                return;
            }
            SelectedEntry = entry;
            // Unlike the filter setters, this message does not set FocusItem to false.
            Messenger.Send(new ScrollIntoViewMessage(SelectedEntry));
        }

        private void SelectLastEntryAndBringIntoView()
        {
            // An empty view leaves the selection unchanged.
            if (FilteredEntries.Count == 0)
            {
                return;
            }

            var latestEntryIndex = GetLatestEntryIndexWithRespectToSortDirection();
            if (latestEntryIndex < 0)
            {
                return;
            }

            SelectedEntry = (UploadLogEntryViewModel)FilteredEntries.GetItemAt(latestEntryIndex);
            Messenger.Send(new ScrollIntoViewMessage(SelectedEntry));
        }

        private int GetLatestEntryIndexWithRespectToSortDirection()
        {
            // Only the direction of the first sort description is checked, not its property:
            // descending puts the newest entry at index 0, and otherwise it is the last index.
            if (FilteredEntries.SortDescriptions.Count >= 1 &&
                FilteredEntries.SortDescriptions[0].Direction == ListSortDirection.Descending)
            {
                return 0;
            }

            return FilteredEntries.Count - 1;
        }
        
        private void ExecuteToggleColumnVisibility(string tag)
        {
            // The tag must be an enum member name; Enum.Parse throws for any other string.
            var uploadLogEntryColumnType = (UploadLogEntryColumnType)Enum.Parse(typeof(UploadLogEntryColumnType), tag);

            // Hiding the last visible column is refused. Raising the property makes bound toggles
            // resync to the unchanged dictionary; for example, with only Summary visible, toggling
            // Summary shows the info notification instead.
            if (IsLastVisible() && ColumnVisibilitiesDictionary[uploadLogEntryColumnType])
            {
                RaisePropertyChanged(nameof(ColumnVisibilitiesDictionary));
                Notifications.Info(ResourceHelper.Get<LogViewerViewModel>("NotAllColumnsInvisibleInfo"), true, true);
                return;
            }

            ColumnVisibilitiesDictionary[uploadLogEntryColumnType] = !ColumnVisibilitiesDictionary[uploadLogEntryColumnType];
            // The same dictionary is assigned back to the settings model after being changed in
            // place.
            _LogSettingsModel.UploadLogColumnVisibilities = ColumnVisibilitiesDictionary;
        }

        private bool IsLastVisible()
        {
            // True when at most one column is visible, which includes none.
            return ColumnVisibilitiesDictionary.Values.Count(v => v) <= 1;
        }

        private void ExecuteToggleColumnVisibilityByHeader(string columnHeader)
        {
            // The header text must match an enum member name; there is no last-column guard here,
            // so CanToggleColumnVisibilityByHeader is what prevents hiding the final column.
            var uploadLogEntryColumnType = (UploadLogEntryColumnType)Enum.Parse(typeof(UploadLogEntryColumnType), columnHeader);

            ColumnVisibilitiesDictionary[uploadLogEntryColumnType] = false;
            _LogSettingsModel.UploadLogColumnVisibilities = ColumnVisibilitiesDictionary;
        }

        private bool CanToggleColumnVisibilityByHeader(object arg)
        {
            return !IsLastVisible();
        }

        private void ExecuteShowAllColumns()
        {
            // Keys are copied first because assigning through the indexer while enumerating the
            // dictionary's Keys can throw InvalidOperationException.
            foreach (var visibilityEntry in ColumnVisibilitiesDictionary.Keys.ToList())
            {
                ColumnVisibilitiesDictionary[visibilityEntry] = true;
            }

            _LogSettingsModel.UploadLogColumnVisibilities = ColumnVisibilitiesDictionary;
        }

        private void UploadLogSettingsChanged(object sender, EventArgs e)
        {
            // Takes whatever dictionary the settings model now holds and raises it so the column
            // bindings reapply.
            ColumnVisibilitiesDictionary = _LogSettingsModel.UploadLogColumnVisibilities;
            RaisePropertyChanged(nameof(ColumnVisibilitiesDictionary));
        }

        /// <summary>
        /// Decides whether auto-scroll can be enabled at all.
        /// </summary>
        public bool IsSourceUpdateable => Model.IsSourceUpdateable;

        public bool IsAutoScrollEnabled
        {
            get
            {
                return _IsAutoScrollEnabled;
            }
            set
            {
                Set(ref _IsAutoScrollEnabled, value);
            }
        }

        /// <summary>
        /// Counts model entries, not the view, so after ClearLog this keeps the model's count while
        /// FilteredEntriesCount drops to 0.
        /// </summary>
        public int AllEntriesCount => Model.LogEntries.Count;

        public int FilteredEntriesCount => FilteredEntries.Count;

        public string DisplayNameShort => Model.DisplayNameShort;

        public string DisplayNameFull => Model.DisplayNameFull;

        public string SourcePath => Model.SourcePath;

        /// <summary>
        /// Exposes the typed model through the ILogViewModel interface.
        /// </summary>
        ILogModel ILogViewModel.Model => Model;
    }
}
