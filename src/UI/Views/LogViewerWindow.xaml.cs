using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Win32;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.Controls;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.ViewModels;
using Zenlelio.WELVIREL.PiWeb.UI.Converters;
using Zenlelio.WELVIREL.PiWeb.UI.Messaging;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.Views
{
    /// <summary>
    /// Window over a LogViewerViewModel: builds the grid columns and handles the view models' messages.
    /// </summary>
    public partial class LogViewerWindow : Window
    {
        /// <summary>
        /// Fields, so that Unregister gets the same delegates.
        /// </summary>
        private readonly Action<OpenFileDialogMessage> _OpenFileDialogHandler;
        private readonly Action<CloseViewMessage> _CloseViewHandler;
        private readonly Dictionary<ILogViewModel, Action<ScrollIntoViewMessage>> _TabHandlers = new Dictionary<ILogViewModel, Action<ScrollIntoViewMessage>>();
        /// <summary>
        /// Loaded grids and the tab view model each one shows.
        /// </summary>
        private readonly Dictionary<DataGrid, object> _Grids = new Dictionary<DataGrid, object>();
        private readonly IValueConverter _VisibilityConverter = new BooleanToVisibilityConverter();
        private LogViewerViewModel _ViewModel;
        private bool _IsClosed;

        public LogViewerWindow()
        {
            _OpenFileDialogHandler = OnOpenFileDialog;
            _CloseViewHandler = OnCloseView;
            InitializeComponent();
            // The upload log grid's events bubble up here (not set in XAML: the grid type is internal).
            AddHandler(LoggingDataGrid.ScrollChangedEvent, new EventHandler<LoggingScrollChangedEventArgs>(OnGridScrollChanged));
            AddHandler(LoggingDataGrid.ColumnSortedEvent, new EventHandler(OnGridColumnSorted));
            DataContextChanged += (sender, e) => Attach(e.NewValue as LogViewerViewModel);
        }

        protected override void OnClosed(EventArgs e)
        {
            _IsClosed = true;
            Attach(null);
            base.OnClosed(e);
        }

        private void Attach(LogViewerViewModel viewModel)
        {
            if (_ViewModel != null)
            {
                _ViewModel.Messenger.Unregister(this, _OpenFileDialogHandler);
                _ViewModel.Messenger.Unregister(this, _CloseViewHandler);
                _ViewModel.LogFiles.CollectionChanged -= OnLogFilesChanged;
            }

            _ViewModel = viewModel;
            if (_ViewModel != null)
            {
                _ViewModel.Messenger.Register(this, _OpenFileDialogHandler);
                _ViewModel.Messenger.Register(this, _CloseViewHandler);
                _ViewModel.LogFiles.CollectionChanged += OnLogFilesChanged;
            }

            OnLogFilesChanged(null, null);
        }

        /// <summary>
        /// Registers with the messenger of each new tab and unregisters from removed tabs.
        /// </summary>
        private void OnLogFilesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var tabs = _ViewModel?.LogFiles.ToList() ?? new List<ILogViewModel>();
            foreach (var tab in _TabHandlers.Keys.Except(tabs).ToList())
            {
                GetMessenger(tab)?.Unregister(this, _OpenFileDialogHandler);
                GetMessenger(tab)?.Unregister(this, _TabHandlers[tab]);
                _TabHandlers.Remove(tab);
            }

            foreach (var tab in tabs.Except(_TabHandlers.Keys).ToList())
            {
                _TabHandlers[tab] = message => OnScrollIntoView(tab, message);
                GetMessenger(tab)?.Register(this, _OpenFileDialogHandler);
                GetMessenger(tab)?.Register(this, _TabHandlers[tab]);
            }
        }

        private static IMessenger GetMessenger(object viewModel)
        {
            if (viewModel is AppLogViewModel app)
                return app.Messenger;
            if (viewModel is UploadLogViewModel upload)
                return upload.Messenger;
            return null;
        }

        private void OnOpenFileDialog(OpenFileDialogMessage message)
        {
            if (message.FoldersOnly)
            {
                var dialog = new OpenFolderDialog { Multiselect = message.MultiSelect, InitialDirectory = message.InitialPath };
                message.Callback(dialog.ShowDialog(this), dialog.FolderNames);
            }
            else
            {
                var dialog = new OpenFileDialog
                {
                    Multiselect = message.MultiSelect,
                    Filter = string.Join("|", message.Filters?.Select(filter => filter.ToDialogFilter()) ?? new string[0]),
                    InitialDirectory = message.InitialPath,
                    FileName = message.DefaultFileName ?? string.Empty
                };
                message.Callback(dialog.ShowDialog(this), dialog.FileNames);
            }
        }

        private void OnCloseView(CloseViewMessage message)
        {
            try
            {
                // Allowed only in a window shown with ShowDialog, which it closes.
                DialogResult = message.DialogResult;
            }
            catch (InvalidOperationException)
            {
                // Shown with Show: no dialog result.
            }

            if (!_IsClosed)
                Close();
        }

        /// <summary>
        /// Scrolls the grid of the sending tab, if shown.
        /// </summary>
        private void OnScrollIntoView(ILogViewModel sender, ScrollIntoViewMessage message)
        {
            var grid = _Grids.FirstOrDefault(pair => ReferenceEquals(pair.Value, sender)).Key;
            var item = message.Item;
            if (grid == null || item == null)
                return;

            grid.ScrollIntoView(item);
            if (message.FocusItem)
            {
                grid.SelectedItem = item;
                grid.UpdateLayout();
                (grid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow)?.Focus();
            }
        }

        private void OnGridLoaded(object sender, RoutedEventArgs e)
        {
            var grid = (DataGrid)sender;
            if (grid.ColumnHeaderStyle == null)
            {
                // The header menu is filled each time it opens.
                var menu = new ContextMenu();
                menu.Opened += (s, args) => FillHeaderMenu(grid, menu);
                grid.ColumnHeaderStyle = new Style(typeof(DataGridColumnHeader)) { Setters = { new Setter(ContextMenuProperty, menu) } };
            }

            OnGridUnloaded(sender, e);
            grid.DataContextChanged += OnGridDataContextChanged;
            ((INotifyCollectionChanged)grid.Items).CollectionChanged += OnGridItemsChanged;
            OnGridDataContextChanged(grid, default);
            // The selection may have been made before the grid existed.
            OnGridSelectionChanged(grid, null);
        }

        private void OnGridUnloaded(object sender, RoutedEventArgs e)
        {
            var grid = (DataGrid)sender;
            grid.DataContextChanged -= OnGridDataContextChanged;
            ((INotifyCollectionChanged)grid.Items).CollectionChanged -= OnGridItemsChanged;
            _Grids.Remove(grid);
        }

        /// <summary>
        /// Tabs of one type share the template, so the columns are rebuilt for each view model.
        /// </summary>
        private void OnGridDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var grid = (DataGrid)sender;
            if (_Grids.TryGetValue(grid, out var old) && ReferenceEquals(old, grid.DataContext))
                return;

            _Grids[grid] = grid.DataContext;
            grid.Columns.Clear();
            foreach (var name in GetColumns(grid.DataContext, out var toggle, out var hide, out var showAll))
            {
                var column = new DataGridTextColumn { Header = name, Binding = CreateBinding(name) };
                // Re-read when the view model raises ColumnVisibilitiesDictionary; a missing key shows the column.
                var visibility = new Binding($"ColumnVisibilitiesDictionary[{name}]") { Source = grid.DataContext, Converter = _VisibilityConverter };
                BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty, visibility);
                grid.Columns.Add(column);
            }
        }

        /// <summary>
        /// While IsAutoScrollEnabled is set, the application log grid follows new entries.
        /// </summary>
        private void OnGridItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var grid = _Grids.Keys.FirstOrDefault(g => ReferenceEquals(g.Items, sender));
            if (e.Action == NotifyCollectionChangedAction.Add && grid?.DataContext is AppLogViewModel viewModel && viewModel.IsAutoScrollEnabled && grid.Items.Count > 0)
                grid.ScrollIntoView(grid.Items[grid.Items.Count - 1]);
        }

        /// <summary>
        /// Next and previous error select the found entry; the grid does not scroll to it by itself.
        /// </summary>
        private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var grid = (DataGrid)sender;
            if (grid.SelectedItem != null)
                grid.ScrollIntoView(grid.SelectedItem);
        }

        /// <summary>
        /// The grid comes from OriginalSource: leaving the tab's template, Source becomes the TabControl.
        /// </summary>
        private void OnGridScrollChanged(object sender, LoggingScrollChangedEventArgs e)
        {
            var command = ((e.OriginalSource as FrameworkElement)?.DataContext as UploadLogViewModel)?.ScrollChangedCommand;
            if (command != null && command.CanExecute(e))
                command.Execute(e);
        }

        private void OnGridColumnSorted(object sender, EventArgs e)
        {
            (((e as RoutedEventArgs)?.OriginalSource as FrameworkElement)?.DataContext as UploadLogViewModel)?.OnColumnSorted();
        }

        private void OnClearStateFilter(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is UploadLogViewModel viewModel)
                viewModel.SelectedStateFilter = null;
        }

        /// <summary>
        /// Column type names (also the row properties) and the column commands.
        /// </summary>
        private static IEnumerable<string> GetColumns(object viewModel, out ICommand toggle, out ICommand hide, out ICommand showAll)
        {
            if (viewModel is AppLogViewModel app)
            {
                toggle = app.ToggleColumnVisibilityCommand;
                hide = app.ToggleHeaderVisibilityCommand;
                showAll = app.ShowAllColumnsCommand;
                return app.AvailableColumns.Select(column => column.ToString());
            }

            if (viewModel is UploadLogViewModel upload)
            {
                toggle = upload.ToggleColumnVisibilityCommand;
                hide = upload.ToggleHeaderVisibilityCommand;
                showAll = upload.ShowAllColumnsCommand;
                return Enum.GetNames(typeof(UploadLogEntryColumnType));
            }

            toggle = hide = showAll = null;
            return Enumerable.Empty<string>();
        }

        private static Binding CreateBinding(string name)
        {
            var binding = new Binding(name) { Mode = BindingMode.OneWay };
            if (name == nameof(AppLogEntryViewModel.Timestamp))
                binding.StringFormat = AppLogEntryViewModel.DefaultTimestampFormat;
            // Upload time and state as the upload log search matches them.
            if (name == nameof(UploadLogEntryColumnType.UploadTime))
            {
                binding.StringFormat = "G";
                binding.ConverterCulture = CultureInfo.CurrentCulture;
            }
            if (name == nameof(UploadLogEntryColumnType.State))
                binding.Converter = new EnumToLocalizedStringConverter();
            return binding;
        }

        /// <summary>
        /// CommandParameter goes before Command: CanExecute cannot take a null column name.
        /// </summary>
        private static void FillHeaderMenu(DataGrid grid, ContextMenu menu)
        {
            GetColumns(grid.DataContext, out var toggle, out var hide, out var showAll);
            var header = (menu.PlacementTarget as DataGridColumnHeader)?.Column?.Header as string;
            menu.Items.Clear();
            foreach (var column in grid.Columns)
                menu.Items.Add(new MenuItem { Header = column.Header, IsCheckable = true, IsChecked = column.Visibility == Visibility.Visible, CommandParameter = column.Header, Command = toggle });
            menu.Items.Add(new Separator());
            if (header != null)
                menu.Items.Add(new MenuItem { Header = "Hide this column", CommandParameter = header, Command = hide });
            menu.Items.Add(new MenuItem { Header = "Show all columns", Command = showAll });
        }
    }
}
