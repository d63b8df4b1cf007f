/*
 * Extends the WPF DataGrid with two bubbling routed events: one reports the inner ScrollViewer's
 * vertical offset and its maximum, and one is raised after a column sort. On load the grid finds a
 * ScrollViewer among its descendants and subscribes to its scroll changes. On unload it looks that
 * viewer up again and unsubscribes, so the handler is attached only while the grid is loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.Core.Utilities;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.Controls
{
	internal class LoggingDataGrid : DataGrid
	{
		/// <summary>
		/// This property is registered as a routed event.
		/// Routed Events are events registered with the Windows Presentation Foundation (WPF) event system that can invoke handlers on multiple listeners in an element tree
		/// </summary>
		public static readonly RoutedEvent ScrollChangedEvent = EventManager.RegisterRoutedEvent("ScrollChanged", RoutingStrategy.Bubble, typeof(EventHandler<LoggingScrollChangedEventArgs>), typeof(LoggingDataGrid));

		/// <summary>
		/// Raised with plain RoutedEventArgs, so handlers are typed as EventHandler.
		/// </summary>
		public static readonly RoutedEvent ColumnSortedEvent = EventManager.RegisterRoutedEvent("ColumnSorted", RoutingStrategy.Bubble, typeof(EventHandler), typeof(LoggingDataGrid));

		public LoggingDataGrid()
		{
			// The ScrollViewer comes from the control template, so it can only be found once the
			// grid is loaded.
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}

		/// <summary>
		/// This event will be raised when scroll position is changed
		/// </summary>
		public event EventHandler<LoggingScrollChangedEventArgs> ScrollChanged
		{
			add => AddHandler(ScrollChangedEvent, value);
			remove => RemoveHandler(ScrollChangedEvent, value);
		}

		public event EventHandler ColumnSorted
		{
			add => AddHandler(ColumnSortedEvent, value);
			remove => RemoveHandler(ColumnSortedEvent, value);
		}

		protected override void OnSorting(DataGridSortingEventArgs eventArgs)
		{
			base.OnSorting(eventArgs);

			// Keeps the selected row in view after the sort has reordered the rows.
			if (SelectedItem != null)
				ScrollIntoView(SelectedItem);

			// Raised only after the base sorting step and the scroll above have run.
			RaiseEvent(new RoutedEventArgs(ColumnSortedEvent));
		}

		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			if (!(sender is DataGrid grid))
				return;

			// If no ScrollViewer is found, ScrollChanged is never raised for this grid.
			var scrollViewer = VisualTreeHelperEx.FindDescendantByType<ScrollViewer>(grid);
			if (scrollViewer != null)
				scrollViewer.ScrollChanged += HandleScrollChanged;
		}

		private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
		{
			if (!(sender is DataGrid grid))
				return;

			var scrollViewer = VisualTreeHelperEx.FindDescendantByType<ScrollViewer>(grid);
			if (scrollViewer != null)
				scrollViewer.ScrollChanged -= HandleScrollChanged;
		}

		private void HandleScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// The maximum offset is extent minus viewport height. For example, an extent of 1000
			// and a viewport of 300 give 700. When all rows fit, the result is 0 or less.
			RaiseEvent(new LoggingScrollChangedEventArgs(ScrollChangedEvent, e.VerticalOffset, e.ExtentHeight - e.ViewportHeight));
		}
	}

	internal class LoggingScrollChangedEventArgs : RoutedEventArgs
	{
		public LoggingScrollChangedEventArgs(RoutedEvent routedEvent, double verticalOffset, double maxVerticalOffset) : base(routedEvent)
		{
			VerticalOffset = verticalOffset;
			MaxVerticalOffset = maxVerticalOffset;
		}

		public double VerticalOffset { get; }
		public double MaxVerticalOffset { get; }
		/// <summary>
		/// A maximum of 0 or less means nothing can scroll, so the scroll bar counts as hidden.
		/// </summary>
		public bool IsScrollBarShown => MaxVerticalOffset > 0;
	}
}
