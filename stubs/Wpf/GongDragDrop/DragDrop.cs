// Stand-in for the gong-wpf-dragdrop package, which no registry here serves: only the members this project calls.
using System;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
	/// <summary>
	/// Attached properties making an element a drop target. Drags over it and drops on it go to its
	/// DropHandler, or to its DataContext when that is an IDropTarget and no handler is set.
	/// </summary>
	public static class DragDrop
	{
		#region Fields

		public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
			"IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata( false, OnIsDropTargetChanged ) );

		public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
			"DropHandler", typeof(IDropTarget), typeof(DragDrop) );

		#endregion

		#region Public

		public static void SetIsDropTarget( UIElement element, bool value )
		{
			element.SetValue( IsDropTargetProperty, value );
		}

		public static IDropTarget GetDropHandler( UIElement element )
		{
			return (IDropTarget)element.GetValue( DropHandlerProperty );
		}

		public static void SetDropHandler( UIElement element, IDropTarget value )
		{
			element.SetValue( DropHandlerProperty, value );
		}

		#endregion

		#region Implementation

		private static void OnIsDropTargetChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			if( !( d is UIElement element ) )
			{
				return;
			}

			element.PreviewDragOver -= OnDragOver;
			element.PreviewDrop -= OnDrop;
			element.AllowDrop = (bool)e.NewValue;
			if( (bool)e.NewValue )
			{
				element.PreviewDragOver += OnDragOver;
				element.PreviewDrop += OnDrop;
			}
		}

		private static void OnDragOver( object sender, DragEventArgs e )
		{
			Handle( sender, e, ( target, info ) => target.DragOver( info ) );
		}

		private static void OnDrop( object sender, DragEventArgs e )
		{
			Handle( sender, e, ( target, info ) => target.Drop( info ) );
		}

		private static void Handle( object sender, DragEventArgs e, Action<IDropTarget, IDropInfo> call )
		{
			var element = (UIElement)sender;
			IDropTarget target = GetDropHandler( element ) ?? ( element as FrameworkElement )?.DataContext as IDropTarget;
			if( target == null )
			{
				return;
			}

			var dropInfo = new DropInfo( e );
			call( target, dropInfo );
			e.Effects = dropInfo.Effects;
			e.Handled = true;
		}

		#endregion
	}
}
