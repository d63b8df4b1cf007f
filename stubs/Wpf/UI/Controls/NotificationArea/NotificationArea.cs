// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.PiWeb.UI.Controls.NotificationArea
{
	/// <summary>
	/// Shows its notifications (ItemsSource) as text lines, errors in red, each closable one with a
	/// close button. The rows are built in code.
	/// </summary>
	public class NotificationArea : ItemsControl
	{
		#region Implementation

		protected override void PrepareContainerForItemOverride( DependencyObject element, object item )
		{
			base.PrepareContainerForItemOverride( element, item );

			if( element is ContentPresenter presenter && item is Notification notification )
			{
				presenter.ContentTemplate = null;
				presenter.Content = CreateRow( notification );
			}
		}

		private UIElement CreateRow( Notification notification )
		{
			var row = new DockPanel { Margin = new Thickness( 2 ) };

			if( notification.IsClosable )
			{
				var closeButton = new Button { Content = "\u00D7", Padding = new Thickness( 4, 0, 4, 0 ), ToolTip = "Close" };
				closeButton.Click += ( sender, e ) => Close( notification );
				DockPanel.SetDock( closeButton, Dock.Right );
				row.Children.Add( closeButton );
			}

			var text = new TextBlock { Text = notification.Message, TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center };
			if( notification.IsError )
			{
				text.Foreground = Brushes.Red;
			}
			row.Children.Add( text );

			return row;
		}

		private void Close( Notification notification )
		{
			if( ItemsSource is IList source )
			{
				source.Remove( notification );
			}
			else if( ItemsSource == null )
			{
				Items.Remove( notification );
			}
		}

		#endregion
	}
}
