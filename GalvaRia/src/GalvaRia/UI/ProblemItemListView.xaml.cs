/*
 * User control wrapping an inner ListView, with bindable ItemsSource and description wrapping
 * properties. Scroll changes, from the scroll viewer or a scroll bar, are deferred on the
 * dispatcher, then turned into the index range of item containers overlapping the visible area.
 * That range is raised through VisibleRangeChanged. OnTargetUpdated resets the scroll position to
 * the top.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace GalvaRia.UI
{
	public partial class ProblemItemListView : UserControl
	{
		#region Fields

		public static readonly DependencyProperty ItemsSourceProperty =
			DependencyProperty.Register(
				"ItemsSource",
				typeof(IEnumerable),
				typeof(ProblemItemListView));

		public static readonly DependencyProperty
			DescriptionTextWrappingProperty =
				DependencyProperty.Register(
					"DescriptionTextWrapping",
					typeof(TextWrapping),
					typeof(ProblemItemListView),
					new FrameworkPropertyMetadata(TextWrapping.NoWrap));

		#endregion

		#region Properties

		public IEnumerable ItemsSource
		{
			get => GetValue(ItemsSourceProperty) as IEnumerable;
			set => SetValue(ItemsSourceProperty, value);
		}

		public TextWrapping DescriptionTextWrapping
		{
			get => (TextWrapping) GetValue(DescriptionTextWrappingProperty);
			set => SetValue(DescriptionTextWrappingProperty, value);
		}

		#endregion

		#region Events

		internal delegate void VisibleRangeChangedEvent(int min, int max);

		internal event VisibleRangeChangedEvent VisibleRangeChanged;

		#endregion

		#region Constructors

		public ProblemItemListView()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Reaches the scroll viewer by assuming the first visual child is a Decorator wrapping a
		/// ScrollViewer; with no template child yet GetChild throws ArgumentOutOfRangeException,
		/// and other failures are logged as warnings.
		/// </summary>
		public void OnTargetUpdated(object sender, DataTransferEventArgs e)
		{
			try
			{
				((VisualTreeHelper.GetChild(InternalListView, 0) as Decorator)
					.Child as ScrollViewer).ScrollToTop();
			}
			catch (ArgumentOutOfRangeException)
			{
				Shared.Logger.Info("There is no scroll");
			}
			catch (Exception ex)
			{
				Shared.Logger.LogException(
					Shared.Logger.LogLevel.Warning, ex,
					"Failed moving the scroll to top");
			}
		}

		#endregion

		#region Event Handlers

		private void OnScrollViewerScrollChanged(
			object sender, ScrollChangedEventArgs e)
		{
			// Deferring to Loaded priority lets layout catch up with the new offset before
			// containers are measured.
			Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
			{
				if (e.Source is ScrollViewer scrollViewer)
				{
					HandleScrollEvent(scrollViewer.ContentVerticalOffset);
				}
			}));
		}

		private void OnRangeBaseValueChanged(
			object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
			{
				if (e.Source is ScrollBar scrollBar)
				{
					HandleScrollEvent(scrollBar.Value);
				}
			}));
		}

		/// <summary>
		/// Shifts the list's layout slot by the offset, then scans containers in order. E.g. items
		/// 0 and 1 miss, 2 to 5 intersect and 6 misses: min is 2, max is 5, and the scan stops at
		/// 6. An ungenerated container ends the call without raising; with no hits, min stays -1
		/// and nothing is raised.
		/// </summary>
		private void HandleScrollEvent(double offset)
		{
			var visibleRect = LayoutInformation.GetLayoutSlot(InternalListView);
			visibleRect.Offset(0, offset);

			var count = InternalListView.Items?.Count ?? 0;
			var min = -1;
			var max = count;
			for (var i = 0; i < count; i++)
			{
				if (!(InternalListView.ItemContainerGenerator.ContainerFromIndex(
					i) is ListViewItem currentItem))
					return;

				var currentRect = LayoutInformation.GetLayoutSlot(currentItem);

				if (currentRect.IntersectsWith(visibleRect))
				{
					max = i;
					if (min < 0)
					{
						min = i;
					}
				}
				else if (max != count)
				{
					break;
				}
			}

			if ((min >= 0) && (max < count))
			{
				VisibleRangeChanged?.Invoke(min, max);
			}
		}

		#endregion
	}
}
