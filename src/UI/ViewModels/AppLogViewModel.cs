/*
 * Presents one application log to a WPF view as a filterable, searchable list of entry view
 * models, plus a timeline of error, warning and other entries. The constructor waits on the log
 * model's initialization task. On success it hands work to the dispatcher, which subscribes to the
 * model's change events and builds the entry collection and its ListCollectionView. Level, search
 * text, long-running threshold and time-range changes all end in
 * RefreshLogEntriesFilterAndCurrentEntry, which re-runs the filter, updates the filtered count and
 * asks the view to scroll to the current entry. Column visibility is read from and written back to
 * the shared settings model, keyed by the log's entry format.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using GalaSoft.MvvmLight.CommandWpf;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using log4net;
using log4net.Core;
using Zenlelio.WELVIREL.PiWeb.Common.Collections;
using Zenlelio.WELVIREL.PiWeb.Common.Localization;
using Zenlelio.WELVIREL.PiWeb.Common.Strings;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;
using Zenlelio.WELVIREL.PiWeb.UI.Controls;
using Zenlelio.WELVIREL.PiWeb.UI.Controls.NotificationArea;
using Zenlelio.WELVIREL.PiWeb.UI.Messaging;
using Zenlelio.WELVIREL.PiWeb.UI.Mvvm;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.ViewModels
{
    public class AppLogViewModel : ViewModelBase, ILogViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger("Logging.Common");

        /// <summary>
        /// Matches a number followed by whitespace and "ms". The num group allows comma separators,
        /// a decimal part, and an exponent only after a decimal part. For example, "took 1,234.5
        /// ms" captures "1,234.5", and "took 12ms" does not match at all.
        /// </summary>
        private static readonly Regex LongRunningActionRegex = new Regex(@"\b(?<num>\d+(,\d+)*(\.\d+(e\d+)?)?)\sms", RegexOptions.Compiled);

        /// <summary>
        /// Captures the dispatcher of the thread that constructs the view model. Every model event
        /// handler below hands its work to this dispatcher rather than touching the collections on
        /// the raising thread.
        /// </summary>
        private readonly Dispatcher _CurrentDispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Built from the namespace, so the embedded resource must be named after this namespace
        /// for LoadHighlightingDefinition to find it.
        /// </summary>
        internal static readonly string LogViewerModeResourcePath = typeof(AppLogViewModel).Namespace + ".LogViewer-Mode.xshd";

        /// <summary>
        /// Static initializers run in textual order, so this must stay below
        /// LogViewerModeResourcePath. If it moves above, the path is still null when the load runs.
        /// </summary>
        public static readonly IHighlightingDefinition LogMessageSyntaxHighlighting = LoadHighlightingDefinition();

        /// <summary>
        /// One shared instance for every editor that binds to it, so changing it affects all open
        /// logs.
        /// </summary>
        public static readonly TextEditorOptions LogMessageEditorOptions = new TextEditorOptions
        {
            RequireControlModifierForHyperlinkClick = false,
            EnableRectangularSelection = false
        };

        private readonly IAppLogModel _AppLogModel;
        private readonly LogSettingsModel _LogSettingsModel;

        private string _LogName;

        public NotificationCollection Notifications { get; } = new NotificationCollection();

        private bool _IsAutoScrollEnabled;

        /// <summary>
        /// Replaced as a whole by CreateLogEntryViewModels. The add and remove handlers always work
        /// on the collection behind the current LogEntriesView.
        /// </summary>
        private ObservableCollection<AppLogEntryViewModel> _LogEntryViewModels = new ObservableCollection<AppLogEntryViewModel>();
        private AppLogEntryViewModel _CurrentEntry;
        private ListCollectionView _LogEntriesView;
        private bool _IsBusy;
        private bool _IsWrapping;
        private bool _IsShowingLongRunningActionsOnly;
        /// <summary>
        /// Milliseconds; a message counts as long-running only when its parsed number is strictly
        /// greater than this.
        /// </summary>
        private int _LongRunningActionThreshold = 1000;
        private Level _SelectedLevel = Level.Info;
        private string _SearchString;

        private bool _IsTimelineOpen;
        /// <summary>
        /// StartDate and EndDate give the timeline's displayed extent. BuildTimeline writes these
        /// fields directly, bypassing the setters.
        /// </summary>
        private DateTime _StartDate;
        private DateTime _EndDate;
        /// <summary>
        /// MinValue and MaxValue act as the "no time filter" sentinels checked by IsTimeFiltered.
        /// </summary>
        private DateTime _FilterStartDate = DateTime.MinValue;
        private DateTime _FilterEndDate = DateTime.MaxValue;
        /// <summary>
        /// Timeline series, one point per entry with the x value in ticks; they are rebuilt only by
        /// BuildTimeline.
        /// </summary>
        private IList<Point> _NormalLogs;
        private IList<Point> _WarningLogs;
        private IList<Point> _ErrorLogs;

        public AppLogViewModel(IAppLogModel appLogModel, LogSettingsModel logSettingsModel)
        {
            _AppLogModel = appLogModel ?? throw new ArgumentNullException(nameof(appLogModel));
            _LogSettingsModel = logSettingsModel ?? throw new ArgumentNullException(nameof(logSettingsModel));

            // Busy is raised only while initialization is pending. One of the two continuations
            // below clears it.
            if (!_AppLogModel.IsInitialized())
            {
                IsBusy = true;
            }

            Task modelInitialization = _AppLogModel.WhenInitialized();

            // The continuation options split the task's outcomes, so exactly one handler runs.
            // Both run on the thread pool, which is why the success handler posts to the
            // dispatcher. A cancelled task goes to the failure handler.
            modelInitialization.ContinueWith(HandleLogModelInitialized, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
            modelInitialization.ContinueWith(HandleLogModelInitializationFailed, CancellationToken.None, TaskContinuationOptions.NotOnRanToCompletion, TaskScheduler.Default);

            // Subscribes only to the settings event for this log's format; a format matching none
            // of the three receives no settings updates.
            var logEntryFormat = _AppLogModel.LogEntryFormat;
            if (logEntryFormat == WellKnownLogEntryFormats.ClientFormat)
            {
                _LogSettingsModel.ClientSettingsChanged += AppLogSettingsChanged;
            }
            if (logEntryFormat == WellKnownLogEntryFormats.ServerFormat)
            {
                _LogSettingsModel.ServerSettingsChanged += AppLogSettingsChanged;
            }
            if (logEntryFormat == WellKnownLogEntryFormats.AutoImporterFormat)
            {
                _LogSettingsModel.AutoImporterSettingsChanged += AppLogSettingsChanged;
            }

            // This dictionary instance is the one the toggle commands mutate and then write back
            // through SetRequiredVisibilityDictionary.
            ColumnVisibilitiesDictionary = _LogSettingsModel.GetRequiredVisibilityDictionary(_AppLogModel.LogEntryFormat);

            // Snapshot of the model's columns. CanToggleColumnVisibility and ExecuteShowAllColumns
            // consult it.
            AvailableColumns = new List<LogEntryColumnType>();
            foreach (LogEntryColumnType logEntryColumn in _AppLogModel.AvailableColumns)
            {
                AvailableColumns.Add(logEntryColumn);
            }
        }

        /// <summary>
        /// Each read of a command property creates a new RelayCommand instance.
        /// </summary>
        public ICommand ClearLogCommand => new RelayCommand(ExecuteClearLogCommand);

        public ICommand CloseLogCommand => new RelayCommand(ExecuteCloseLogCommand);

        public ICommand NextErrorCommand => new RelayCommand(() => ExecuteFindError(SearchDirection.Forward));

        public ICommand PreviousErrorCommand => new RelayCommand(() => ExecuteFindError(SearchDirection.Backward));

        public ICommand ShowInExplorerCommand => new RelayCommand(ExecuteShowInExplorer, CanExecuteShowInExplorer);

        public ICommand ToggleColumnVisibilityCommand => new RelayCommand<string>(ExecuteToggleColumnVisibility, CanToggleColumnVisibility);

        public ICommand ToggleHeaderVisibilityCommand => new RelayCommand<string>(ExecuteToggleColumnVisibilityByHeader, CanToggleColumnVisibilityByHeader);

        public ICommand ShowAllColumnsCommand => new RelayCommand(ExecuteShowAllColumns);

        public ICommand SelectRangeCommand => new RelayCommand<RangeSelectedEventArgs>(ExecuteSelectRange);

        public ICommand ShowRangeCommand => new RelayCommand<RangeSelectedEventArgs>(ExecuteShowRange);

        /// <summary>
        /// Enabled only while either filter bound differs from its sentinel.
        /// </summary>
        public ICommand ResetTimeFilterCommand => new RelayCommand(ExecuteResetTimeFilter, () => IsTimeFiltered);

        public IMessenger Messenger => MessengerInstance;

        public DateTime StartDate
        {
            get => _StartDate;
            private set
            {
                // Set returns false for an unchanged value, which skips both the notifications and
                // the refilter.
                if (!Set(ref _StartDate, value))
                {
                    return;
                }

                RaisePropertyChanged(nameof(StartDateTicks));
                RaisePropertyChanged(nameof(IsTimeFiltered));

                RefreshLogEntriesFilterAndCurrentEntry();
            }
        }

        public DateTime EndDate
        {
            get => _EndDate;
            private set
            {
                if (!Set(ref _EndDate, value))
                {
                    return;
                }

                RaisePropertyChanged(nameof(EndDateTicks));
                RaisePropertyChanged(nameof(IsTimeFiltered));

                RefreshLogEntriesFilterAndCurrentEntry();
            }
        }

        public DateTime FilterStartDate
        {
            get => _FilterStartDate;
            private set
            {
                if (!Set(ref _FilterStartDate, value))
                {
                    return;
                }

                RaisePropertyChanged(nameof(IsTimeFiltered));

                RefreshLogEntriesFilterAndCurrentEntry();
            }
        }

        public DateTime FilterEndDate
        {
            get => _FilterEndDate;
            private set
            {
                if (!Set(ref _FilterEndDate, value))
                {
                    return;
                }

                RaisePropertyChanged(nameof(IsTimeFiltered));

                RefreshLogEntriesFilterAndCurrentEntry();
            }
        }

        /// <summary>
        /// Ticks are exposed as double for the timeline axis; ExecuteSelectRange casts range values
        /// back to long.
        /// </summary>
        public double StartDateTicks => StartDate.Ticks;

        public double EndDateTicks => EndDate.Ticks;

        public bool IsTimeFiltered => _FilterStartDate != DateTime.MinValue || _FilterEndDate != DateTime.MaxValue;

        public IList<Point> NormalLogs
        {
            get => _NormalLogs;
            private set => Set(ref _NormalLogs, value);
        }

        public IList<Point> WarningLogs
        {
            get => _WarningLogs;
            private set => Set(ref _WarningLogs, value);
        }

        public IList<Point> ErrorLogs
        {
            get => _ErrorLogs;
            private set => Set(ref _ErrorLogs, value);
        }

        public string LogName
        {
            // Without a name this returns a fixed title. The setter stores the value with that
            // title prepended, so reading back gives the prefixed text rather than what was
            // assigned.
            get => _LogName ?? "PiWeb Log Viewer";
            set => _LogName = "PiWeb Log Viewer - " + value;
        }

        /// <summary>
        /// Offered from most to least severe.
        /// </summary>
        public IEnumerable<Level> AvailableLevels => new[] { Level.Error, Level.Warn, Level.Info, Level.Debug, Level.Trace };

        public AppLogEntryViewModel CurrentEntry
        {
            get => _CurrentEntry;
            set => Set(ref _CurrentEntry, value);
        }

        public ListCollectionView LogEntriesView
        {
            get => _LogEntriesView;
            set => Set(ref _LogEntriesView, value);
        }

        public bool IsBusy
        {
            get => _IsBusy;
            set => Set(ref _IsBusy, value);
        }

        public bool IsWrapping
        {
            get => _IsWrapping;
            set => Set(ref _IsWrapping, value);
        }

        public Level SelectedLevel
        {
            // A null assignment reads back as Info, and the filter then compares against that.
            get => _SelectedLevel ?? Level.Info;
            set
            {
                if (!Set(ref _SelectedLevel, value))
                {
                    return;
                }

                // Rebuilding resets StartDate and EndDate to the first and last entry. The
                // timeline itself plots every level regardless of the selection.
                BuildTimeline();
                RefreshLogEntriesFilterAndCurrentEntry();
            }
        }

        public string SearchString
        {
            get => _SearchString;
            set
            {
                if (Set(ref _SearchString, value))
                {
                    RefreshLogEntriesFilterAndCurrentEntry();
                }
            }
        }

        public bool IsTimelineOpen
        {
            get => _IsTimelineOpen;
            set
            {
                // The timeline is only rebuilt when opened; while closed the series stay empty and
                // are not kept up to date, and the filter drops the time range.
                if (Set(ref _IsTimelineOpen, value))
                {
                    // Opening needs no explicit refresh here, because BuildTimeline refreshes the
                    // filter itself when the log has entries.
                    if (value)
                    {
                        BuildTimeline();
                    }
                    else
                    {
                        RefreshLogEntriesFilterAndCurrentEntry();
                    }
                }
            }
        }

        public bool IsShowingLongRunningActionsOnly
        {
            get => _IsShowingLongRunningActionsOnly;
            set
            {
                if (Set(ref _IsShowingLongRunningActionsOnly, value))
                {
                    RefreshLogEntriesFilterAndCurrentEntry();
                }
            }
        }

        public int LongRunningActionThreshold
        {
            get => _LongRunningActionThreshold;
            set
            {
                if (Set(ref _LongRunningActionThreshold, value))
                {
                    RefreshLogEntriesFilterAndCurrentEntry();
                }
            }
        }

        public List<LogEntryColumnType> AvailableColumns { get; }

        /// <summary>
        /// Replaced with a new instance from the settings model whenever this format's settings
        /// change.
        /// </summary>
        public Dictionary<LogEntryColumnType, bool> ColumnVisibilitiesDictionary { get; private set; }

        /// <summary>
        ///     Loads the highlighting definition from the embedded resource.
        /// </summary>
        /// <returns>
        ///     The highlighting definition.
        /// </returns>
        private static IHighlightingDefinition LoadHighlightingDefinition()
        {
            // Runs during static initialization, so a missing or invalid resource surfaces as a
            // TypeInitializationException on the first use of the type.
            using (Stream textEditorStream = ResourceHelper.GetEmbeddedResourceStream(typeof(AppLogViewModel).Assembly, LogViewerModeResourcePath))
            using (var xmlReader = new XmlTextReader(textEditorStream))
            {
                return HighlightingLoader.Load(xmlReader, HighlightingManager.Instance);
            }
        }

        #region App log events

        private void HandleLogModelInitialized(Task modelInitialization)
        {
            // Subscription and building happen in one dispatcher callback. Added or removed events
            // raised meanwhile are queued behind it and applied to the freshly built collection.
            _CurrentDispatcher.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    IsAutoScrollEnabled = _AppLogModel.IsSourceUpdateable;
                    _AppLogModel.LogEntryModelsCleared += AppLogModelOnLogEntryModelsCleared;
                    _AppLogModel.LogEntryModelRemoved += AppLogModelOnLogEntryModelRemoved;
                    _AppLogModel.LogEntryModelAdded += AppLogModelOnLogEntryModelAdded;
                    _AppLogModel.LogEntryModelUpdated += AppLogModelOnLogEntryModelUpdated;
                    _AppLogModel.UpdateLogEntriesFailed += AppLogModelOnUpdateLogEntriesFailed;
                    CreateLogEntryViewModels();
                }
                catch (Exception ex)
                {
                    // Only the innermost exception's message is shown; IsBusy is cleared in
                    // finally either way.
                    Notifications.Error(ex.GetBaseException().Message, true, false);
                }
                finally
                {
                    IsBusy = false;
                }
            }, DispatcherPriority.Background);
        }

        private void HandleLogModelInitializationFailed(Task modelInitialization)
        {
            // For a cancelled task Exception is null, so no notification is shown and only IsBusy
            // is cleared. Otherwise only the first inner exception is reported.
            Exception ex = modelInitialization?.Exception?.InnerExceptions.FirstOrDefault();
            if (ex != null)
            {
                Notifications.Error(ex.GetBaseException().Message, true, false);
            }

            IsBusy = false;
        }

        private void AppLogModelOnLogEntryModelsCleared(object sender, EventArgs e)
        {
            _CurrentDispatcher.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    // A clear is handled by rebuilding from the model's current entries. That
                    // replaces both the collection and LogEntriesView.
                    CreateLogEntryViewModels();
                }
                catch (Exception ex)
                {
                    Notifications.Error(ex.GetBaseException().Message, true, false);
                }
            }, DispatcherPriority.Background);
        }

        private void AppLogModelOnLogEntryModelAdded(object sender, IAppLogEntryModel e)
        {
            _CurrentDispatcher.CheckBeginInvokeOnUI(() =>
            {
                // Appended at the end; the view applies its filter to the new item through the
                // collection's change notification.
                _LogEntryViewModels.Add(new AppLogEntryViewModel(e));

                RaisePropertyChanged(nameof(AllEntriesCount));
                RaisePropertyChanged(nameof(FilteredEntriesCount));
            }, DispatcherPriority.Background);
        }

        private void AppLogModelOnLogEntryModelUpdated(object sender, IAppLogEntryModel e)
        {
            _CurrentDispatcher.CheckBeginInvokeOnUI(() =>
            {
                // The collection and filter are left untouched; only a change notification for
                // LogEntriesView is raised.
                RaisePropertyChanged(nameof(LogEntriesView));
            }, DispatcherPriority.Background);
        }

        private void AppLogModelOnLogEntryModelRemoved(object sender, IAppLogEntryModel e)
        {
            _CurrentDispatcher.CheckBeginInvokeOnUI(() =>
            {
                // Found by model equality with a linear search. If no view model matches, nothing
                // is removed but the counts are still re-raised.
                var matching = _LogEntryViewModels.FirstOrDefault(vm => vm.Model.Equals(e));
                if (matching != null)
                {
                    _LogEntryViewModels.Remove(matching);
                }

                RaisePropertyChanged(nameof(AllEntriesCount));
                RaisePropertyChanged(nameof(FilteredEntriesCount));
            }, DispatcherPriority.Background);
        }

        private void AppLogModelOnUpdateLogEntriesFailed(object sender, string errorMessage)
        {
            _CurrentDispatcher.CheckBeginInvokeOnUI(() =>
            {
                IsBusy = false;
                Notifications.Error(errorMessage, true, false);

                // Logged at Info level, after the message has been shown to the user.
                Log.Info("Update log entries failed with message: '" + errorMessage + "'.");
            }, DispatcherPriority.Background);
        }

        #endregion

        #region Command implementations

        private void ExecuteClearLogCommand()
        {
            // The list is not cleared here; it is rebuilt when the model raises
            // LogEntryModelsCleared.
            _AppLogModel.Clear();
        }

        private void ExecuteCloseLogCommand()
        {
            Close();
        }

        private void ExecuteFindError(SearchDirection searchDirection)
        {
            // The model searches from the current entry's model, which is null when nothing is
            // selected. The result is mapped back by equality; when no view model matches,
            // CurrentEntry becomes null.
            if (_AppLogModel.TryFindNextError(searchDirection, CurrentEntry?.Model, out IAppLogEntryModel errorEntry))
            {
                CurrentEntry = _LogEntryViewModels.FirstOrDefault(vm => vm.Model.Equals(errorEntry));
            }
        }

        /// <summary>
        /// Queried on each CanExecute check, so the button follows the file's existence on disk.
        /// </summary>
        private bool CanExecuteShowInExplorer() => File.Exists(SourcePath);

        private void ExecuteShowInExplorer()
        {
            // /select with the quoted path opens the containing folder with the file highlighted;
            // quoting keeps paths with spaces intact.
            Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe"), "/select,\"" + SourcePath + "\"");
        }

        private void ExecuteToggleColumnVisibility(string tag)
        {
            // The tag must be a LogEntryColumnType member name, or Enum.Parse throws. The column
            // must also be a key in the dictionary.
            LogEntryColumnType logEntryColumn = (LogEntryColumnType)Enum.Parse(typeof(LogEntryColumnType), tag);

            // Hiding the only visible column is refused. The property notification makes the bound
            // check state revert to visible, and the info explains why. With two visible columns,
            // hiding one succeeds and hiding the last is refused.
            if (IsLastVisible() && ColumnVisibilitiesDictionary[logEntryColumn])
            {
                RaisePropertyChanged(nameof(ColumnVisibilitiesDictionary));
                Notifications.Info(ResourceHelper.Get<LogViewerViewModel>("NotAllColumnsInvisibleInfo"), true, true);
                return;
            }

            ColumnVisibilitiesDictionary[logEntryColumn] = !ColumnVisibilitiesDictionary[logEntryColumn];
            _LogSettingsModel.SetRequiredVisibilityDictionary(ColumnVisibilitiesDictionary, _AppLogModel.LogEntryFormat);
        }

        private bool CanToggleColumnVisibility(string tag)
        {
            // Enabled only for columns this log's format provides.
            LogEntryColumnType logEntryColumn = (LogEntryColumnType)Enum.Parse(typeof(LogEntryColumnType), tag);
            return AvailableColumns.Contains(logEntryColumn);
        }

        private void ExecuteToggleColumnVisibilityByHeader(string columnHeader)
        {
            LogEntryColumnType logEntryColumn = (LogEntryColumnType)Enum.Parse(typeof(LogEntryColumnType), columnHeader);

            // Always hides. The last-column guard lives in CanToggleColumnVisibilityByHeader,
            // which ignores its argument.
            ColumnVisibilitiesDictionary[logEntryColumn] = false;
            _LogSettingsModel.SetRequiredVisibilityDictionary(ColumnVisibilitiesDictionary, _AppLogModel.LogEntryFormat);
        }

        private bool CanToggleColumnVisibilityByHeader(object arg)
        {
            return !IsLastVisible();
        }

        private void ExecuteShowAllColumns()
        {
            foreach (LogEntryColumnType availableColumn in AvailableColumns)
            {
                // Only available columns are set; any other keys keep their value.
                ColumnVisibilitiesDictionary[availableColumn] = true;
            }

            _LogSettingsModel.SetRequiredVisibilityDictionary(ColumnVisibilitiesDictionary, _AppLogModel.LogEntryFormat);
        }

        /// <summary>
        /// Counts visible columns; an empty dictionary also counts as "last visible".
        /// </summary>
        private bool IsLastVisible() => ColumnVisibilitiesDictionary.Values.Count(v => v) <= 1;

        private void ExecuteSelectRange(RangeSelectedEventArgs e)
        {
            // Range bounds arrive as tick values in double and are truncated to long. Each of the
            // four setters refilters on change, so one selection can refresh the view up to four
            // times.
            DateTime date = new DateTime((long)e.Start);
            FilterStartDate = date;
            StartDate = date;

            date = new DateTime((long)e.End);
            FilterEndDate = date;
            EndDate = date;
        }

        private void ExecuteShowRange(RangeSelectedEventArgs e)
        {
            DateTime start = new DateTime((long)e.Start);
            // Picks the first entry strictly after the start and only scrolls; the filter is
            // unchanged. When no later entry exists, the message carries null.
            IAppLogEntryModel first = _AppLogModel.LogEntries.FirstOrDefault(l => l.Timestamp > start);
            Messenger.Send(new ScrollIntoViewMessage(_LogEntryViewModels.FirstOrDefault(vm => vm.Model.Equals(first)))
            {
                FocusItem = false
            });
        }

        private void ExecuteResetTimeFilter()
        {
            // Assumes entries are in time order; a cleared log keeps its displayed dates.
            if (_AppLogModel.LogEntries.Count > 0)
            {
                StartDate = _AppLogModel.LogEntries[0].Timestamp;
                EndDate = _AppLogModel.LogEntries[_AppLogModel.LogEntries.Count - 1].Timestamp;
            }

            FilterStartDate = DateTime.MinValue;
            FilterEndDate = DateTime.MaxValue;
        }

        #endregion

        /// <summary>
        /// The filter closure reads the fields at evaluation time. Later setting changes therefore
        /// need only Refresh, not a new view.
        /// </summary>
        private void CreateLogEntryViewModels()
        {
            _LogEntryViewModels = new ObservableCollection<AppLogEntryViewModel>(_AppLogModel.LogEntries.Select(m => new AppLogEntryViewModel(m)));
            LogEntriesView = new ListCollectionView(_LogEntryViewModels)
            {
                Filter = o =>
                {
                    AppLogEntryViewModel vm = (AppLogEntryViewModel)o;

                    // The time range applies only while the timeline is open, so closing it shows
                    // entries outside the selected range again.
                    if (IsTimelineOpen)
                    {
                        var date = vm.Timestamp;

                        if (date < _FilterStartDate || date > _FilterEndDate)
                        {
                            return false;
                        }
                    }

                    bool result = true;
                    if (!_SearchString.IsNullOrEmpty())
                    {
                        // Case-insensitive match on any of five fields. The timestamp is formatted
                        // the way the entry displays it, so the search matches the shown text.
                        result =
                            vm.Timestamp.ToString(vm.TimestampFormat).ContainsIgnoreCase(_SearchString) ||
                            vm.Process.ContainsIgnoreCase(_SearchString) ||
                            vm.Level.ToString().ContainsIgnoreCase(_SearchString) ||
                            vm.Message.ContainsIgnoreCase(_SearchString) ||
                            vm.Component.ContainsIgnoreCase(_SearchString);
                    }

                    if (_IsShowingLongRunningActionsOnly)
                    {
                        result = result && IsLongRunningAction(vm.Message);
                    }

                    // log4net levels rise with severity, so with SelectedLevel Warn, Warn and
                    // Error entries pass and Info is dropped.
                    return result && vm.Level >= SelectedLevel;
                }
            };

            // Runs after LogEntriesView is assigned so that BuildTimeline's refresh applies to the
            // new view.
            BuildTimeline();

            RaisePropertyChanged(nameof(AllEntriesCount));
            RaisePropertyChanged(nameof(FilteredEntriesCount));
        }

        private bool IsLongRunningAction(string message)
        {
            // A cheap substring test that skips the regex for most messages.
            if (!message.Contains("ms"))
            {
                return false;
            }

            try
            {
                // Only the first number-before-"ms" match counts. With the default threshold,
                // "done in 1,500 ms" parses to 1500 and is long-running, while "1000 ms" is not,
                // because the comparison is strict. Parse errors fall through to false.
                Match match = LongRunningActionRegex.Match(message);
                if (match.Success)
                {
                    Group group = match.Groups["num"];
                    if (!string.IsNullOrEmpty(group?.Value))
                    {
                        return double.Parse(group.Value, CultureInfo.InvariantCulture) > _LongRunningActionThreshold;
                    }
                }
            }
            catch
            {
                // ignored
            }

            return false;
        }

        private void BuildTimeline()
        {
            // While closed or empty, every series is replaced with an empty list and the dates are
            // left alone.
            if (!IsTimelineOpen || _AppLogModel.LogEntries == null || _AppLogModel.LogEntries.Count == 0)
            {
                NormalLogs = new List<Point>();
                WarningLogs = new List<Point>();
                ErrorLogs = new List<Point>();
                return;
            }

            List<Point> normalLogs = new List<Point>(_AppLogModel.LogEntries.Count);
            List<Point> warningLogs = new List<Point>(_AppLogModel.LogEntries.Count);
            List<Point> errorLogs = new List<Point>(_AppLogModel.LogEntries.Count);

            try
            {
                // Takes the extent from the first and last entry and writes the fields directly,
                // so the setters' per-date refreshes are avoided. The notifications and a single
                // refresh follow.
                _StartDate = _AppLogModel.LogEntries[0].Timestamp;
                _EndDate = _AppLogModel.LogEntries[_AppLogModel.LogEntries.Count - 1].Timestamp;

                RaisePropertyChanged(nameof(StartDate));
                RaisePropertyChanged(nameof(EndDate));
                RaisePropertyChanged(nameof(StartDateTicks));
                RaisePropertyChanged(nameof(EndDateTicks));
                RaisePropertyChanged(nameof(IsTimeFiltered));

                RefreshLogEntriesFilterAndCurrentEntry();

                // Points are added in parallel under one lock per list, so their order within a
                // series is not fixed. Every point has y = 1.
                Parallel.ForEach(_AppLogModel.LogEntries, m =>
                {
                    DateTime date = m.Timestamp;
                    double xPosition = date.Ticks;

                    if (m.Level == Level.Error)
                    {
                        lock (errorLogs)
                        {
                            errorLogs.Add(new Point(xPosition, 1));
                        }
                    }
                    else if (m.Level == Level.Warn)
                    {
                        lock (warningLogs)
                        {
                            warningLogs.Add(new Point(xPosition, 1));
                        }
                    }
                    else
                    {
                        lock (normalLogs)
                        {
                            normalLogs.Add(new Point(xPosition, 1));
                        }
                    }
                });
            }
            catch
            {
                // ignored
            }

            // Even after a swallowed exception, whatever points were collected are published.
            NormalLogs = normalLogs;
            WarningLogs = warningLogs;
            ErrorLogs = errorLogs;
        }

        private void RefreshLogEntriesFilterAndCurrentEntry()
        {
            // Nothing to refresh before initialization has built the view.
            if (_LogEntriesView == null)
            {
                return;
            }

            _LogEntriesView?.Refresh();
            RaisePropertyChanged(nameof(FilteredEntriesCount));

            // Sent even when no entry is selected, in which case the message carries null.
            Messenger.Send(new ScrollIntoViewMessage(_CurrentEntry) { FocusItem = false });
        }

        /// <summary>
        /// Disposes the model and detaches the settings handlers; the model's handlers go with it.
        /// </summary>
        public void Close()
        {
            _LogSettingsModel.ClientSettingsChanged -= AppLogSettingsChanged;
            _LogSettingsModel.ServerSettingsChanged -= AppLogSettingsChanged;
            _LogSettingsModel.AutoImporterSettingsChanged -= AppLogSettingsChanged;
            _AppLogModel.Dispose();
        }

        private void AppLogSettingsChanged(object sender, EventArgs e)
        {
            // Reached only for the settings event subscribed in the constructor. It swaps in a
            // fresh dictionary instance and notifies the view.
            ColumnVisibilitiesDictionary = _LogSettingsModel.GetRequiredVisibilityDictionary(_AppLogModel.LogEntryFormat);
            RaisePropertyChanged(nameof(ColumnVisibilitiesDictionary));
        }

        #region IAppLogModel proxy code

        public bool IsSourceUpdateable => _AppLogModel.IsSourceUpdateable;

        public bool IsAutoScrollEnabled
        {
            get => _IsAutoScrollEnabled;
            set => Set(ref _IsAutoScrollEnabled, value);
        }

        public string DisplayNameShort => _AppLogModel.DisplayNameShort;

        public string DisplayNameFull => _AppLogModel.DisplayNameFull;

        public string SourcePath => _AppLogModel.SourcePath;

        /// <summary>
        /// Number of entries passing the filter; 0 until the view exists.
        /// </summary>
        public int FilteredEntriesCount => LogEntriesView?.Count ?? 0;

        /// <summary>
        /// Counts every model entry, ignoring the filter.
        /// </summary>
        public int AllEntriesCount => _AppLogModel.LogEntries?.Count ?? 0;

        public ILogModel Model => _AppLogModel;

        #endregion
    }
}
