// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.PiWeb.UI.Controls
{
	/// <summary>
	/// A plain timeline: two sliders choose a range on the axis Minimum..Maximum, the buttons select or
	/// show it. The points are only counted, not drawn. The content is built in code, without a template.
	/// </summary>
	public class TimelineControl : Control
	{
		#region Fields

		public static readonly DependencyProperty NormalPointsProperty = RegisterPoints( nameof(NormalPoints) );
		public static readonly DependencyProperty WarningPointsProperty = RegisterPoints( nameof(WarningPoints) );
		public static readonly DependencyProperty ErrorPointsProperty = RegisterPoints( nameof(ErrorPoints) );

		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
			nameof(Minimum), typeof(double), typeof(TimelineControl), new PropertyMetadata( 0.0, OnAxisChanged ) );

		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
			nameof(Maximum), typeof(double), typeof(TimelineControl), new PropertyMetadata( 1.0, OnAxisChanged ) );

		public static readonly DependencyProperty SelectRangeCommandProperty = DependencyProperty.Register(
			nameof(SelectRangeCommand), typeof(ICommand), typeof(TimelineControl) );

		public static readonly DependencyProperty ShowRangeCommandProperty = DependencyProperty.Register(
			nameof(ShowRangeCommand), typeof(ICommand), typeof(TimelineControl) );

		private readonly StackPanel _Root;
		private readonly TextBlock _CountText;
		private readonly Slider _StartSlider;
		private readonly Slider _EndSlider;

		#endregion

		#region Constructors

		public TimelineControl()
		{
			_CountText = new TextBlock { Margin = new Thickness( 2 ) };
			_StartSlider = new Slider { Margin = new Thickness( 2 ), ToolTip = "Range start" };
			_EndSlider = new Slider { Margin = new Thickness( 2 ), ToolTip = "Range end" };

			var selectButton = new Button { Content = "Select range", Margin = new Thickness( 2 ), Padding = new Thickness( 6, 1, 6, 1 ) };
			selectButton.Click += ( sender, e ) => Raise( SelectRangeCommand );
			var showButton = new Button { Content = "Show", Margin = new Thickness( 2 ), Padding = new Thickness( 6, 1, 6, 1 ) };
			showButton.Click += ( sender, e ) => Raise( ShowRangeCommand );

			var buttons = new StackPanel { Orientation = Orientation.Horizontal };
			buttons.Children.Add( selectButton );
			buttons.Children.Add( showButton );

			_Root = new StackPanel();
			_Root.Children.Add( _CountText );
			_Root.Children.Add( _StartSlider );
			_Root.Children.Add( _EndSlider );
			_Root.Children.Add( buttons );
			AddVisualChild( _Root );

			UpdateAxis();
			UpdateCounts();
		}

		#endregion

		#region Properties

		public IList<Point> NormalPoints
		{
			get => (IList<Point>)GetValue( NormalPointsProperty );
			set => SetValue( NormalPointsProperty, value );
		}

		public IList<Point> WarningPoints
		{
			get => (IList<Point>)GetValue( WarningPointsProperty );
			set => SetValue( WarningPointsProperty, value );
		}

		public IList<Point> ErrorPoints
		{
			get => (IList<Point>)GetValue( ErrorPointsProperty );
			set => SetValue( ErrorPointsProperty, value );
		}

		public double Minimum
		{
			get => (double)GetValue( MinimumProperty );
			set => SetValue( MinimumProperty, value );
		}

		public double Maximum
		{
			get => (double)GetValue( MaximumProperty );
			set => SetValue( MaximumProperty, value );
		}

		public ICommand SelectRangeCommand
		{
			get => (ICommand)GetValue( SelectRangeCommandProperty );
			set => SetValue( SelectRangeCommandProperty, value );
		}

		public ICommand ShowRangeCommand
		{
			get => (ICommand)GetValue( ShowRangeCommandProperty );
			set => SetValue( ShowRangeCommandProperty, value );
		}

		protected override int VisualChildrenCount => 1;

		#endregion

		#region Implementation

		protected override Visual GetVisualChild( int index )
		{
			if( index != 0 )
			{
				throw new ArgumentOutOfRangeException( nameof(index) );
			}

			return _Root;
		}

		protected override Size MeasureOverride( Size constraint )
		{
			_Root.Measure( constraint );
			return _Root.DesiredSize;
		}

		protected override Size ArrangeOverride( Size arrangeBounds )
		{
			_Root.Arrange( new Rect( arrangeBounds ) );
			return arrangeBounds;
		}

		private static DependencyProperty RegisterPoints( string name )
		{
			return DependencyProperty.Register( name, typeof(IList<Point>), typeof(TimelineControl),
				new PropertyMetadata( null, ( d, e ) => ( (TimelineControl)d ).UpdateCounts() ) );
		}

		private static void OnAxisChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			( (TimelineControl)d ).UpdateAxis();
		}

		/// <summary>
		/// A new axis resets the range to the whole axis.
		/// </summary>
		private void UpdateAxis()
		{
			double width = Math.Max( 0, Maximum - Minimum );
			foreach( Slider slider in new[] { _StartSlider, _EndSlider } )
			{
				slider.Minimum = Minimum;
				slider.Maximum = Maximum;
				slider.SmallChange = width / 100;
				slider.LargeChange = width / 10;
			}

			_StartSlider.Value = Minimum;
			_EndSlider.Value = Maximum;
		}

		private void UpdateCounts()
		{
			_CountText.Text = $"{NormalPoints?.Count ?? 0} entries, {WarningPoints?.Count ?? 0} warnings, {ErrorPoints?.Count ?? 0} errors";
		}

		private void Raise( ICommand command )
		{
			var args = new RangeSelectedEventArgs( Math.Min( _StartSlider.Value, _EndSlider.Value ), Math.Max( _StartSlider.Value, _EndSlider.Value ) );
			if( command != null && command.CanExecute( args ) )
			{
				command.Execute( args );
			}
		}

		#endregion
	}
}
