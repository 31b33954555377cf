/*
 * A WPF user control that wraps an inner list view and exposes its items source, description text
 * wrapping, selected item and selected index as dependency properties, the two selection
 * properties binding two-way by default. Scroll changes from a scroll viewer or a scroll bar are
 * queued on the dispatcher at Loaded priority and then passed to HandleScrollEvent. That method
 * finds the first and last items whose layout slots overlap the scrolled viewport and reports them
 * through VisibleRangeChanged. OnTargetUpdated resets the inner list's scroll position to the top.
 */
using System.Collections;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace GalvaRia.UI
{
	public partial class ItemListView : UserControl
	{
		/// <summary>
		/// Both arguments are inclusive item indices; the event is raised only from
		/// HandleScrollEvent, and only when at least one item is visible.
		/// </summary>
		internal delegate void VisibleRangeChangedEvent(int min, int max);
		internal event VisibleRangeChangedEvent VisibleRangeChanged;

		public ItemListView()
		{
			InitializeComponent();
		}

		#region Dependency properties

		/// <summary>
		/// No metadata is given, so the default is null.
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemListView));

		public IEnumerable ItemsSource
		{
			get => GetValue(ItemsSourceProperty) as IEnumerable;
			set => SetValue(ItemsSourceProperty, value);
		}

		public static readonly DependencyProperty DescriptionTextWrappingProperty = DependencyProperty.Register(
			nameof(DescriptionTextWrapping), typeof(TextWrapping), typeof(ItemListView), new FrameworkPropertyMetadata(TextWrapping.NoWrap));

		public TextWrapping DescriptionTextWrapping
		{
			get => (TextWrapping)GetValue(DescriptionTextWrappingProperty);
			set => SetValue(DescriptionTextWrappingProperty, value);
		}

		/// <summary>
		/// Two-way by default, so a selection made in the list is written back to the bound source
		/// without setting Mode on the binding.
		/// </summary>
		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
			nameof(SelectedItem), typeof(Model.ListItem), typeof(ItemListView), new FrameworkPropertyMetadata(default(object), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public object SelectedItem
		{
			get => GetValue(SelectedItemProperty);
			set => SetValue(SelectedItemProperty, value);
		}

		public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
			nameof(SelectedIndex), typeof(int), typeof(ItemListView), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public int SelectedIndex
		{
			get => (int)GetValue(SelectedIndexProperty);
			set => SetValue(SelectedIndexProperty, value);
		}
		#endregion

		/// <summary>
		/// The signature fits a Binding.TargetUpdated handler.
		/// </summary>
		public void OnTargetUpdated(object sender, DataTransferEventArgs e)
		{
			// Work around a WPF bug where the scroll doesn't move to the top when updating the list source
			// Basicaly it doesn't update the scrolling when the ItemsSource is a distinct list with the same amount of items
			// Here is the MSFT remark on the issue(4 years old...), they don't even consider it a bug. They suggest to call
			// ScrollView.ScrollToVeriticalOffset() as here.
			// https://connect.microsoft.com/VisualStudio/feedback/details/552124/listbox-not-scrolling-when-itemssource-is-set-to-the-same-number-of-items#tabs

			try
			{
				// Ge the ListView's scrollviewer
				// https://blogs.msdn.microsoft.com/atc_avalon_team/2006/01/09/scrollviewer/
				((VisualTreeHelper.GetChild(InternalListView, 0) as Decorator).Child as ScrollViewer).ScrollToTop();
			}
			catch (System.ArgumentOutOfRangeException)
			{
				// If the scroll is not required, it will not exsit
				Shared.Logger.Info("There is no scroll");
			}
			catch (System.Exception exc)
			{
				// A first child that is not a Decorator, or a Decorator whose Child is not a
				// ScrollViewer, ends up here as a NullReferenceException and is logged as an error
				// rather than rethrown.
				Shared.Logger.LogException(Shared.Logger.LogLevel.Error, exc, "Failed moving the scroll to top");
			}
		}

		private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// Loaded priority is below Render, so pending layout and render work runs first and
			// the item layout slots read by HandleScrollEvent reflect the new scroll position.
			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, (Action)(() =>
			{
				if (e.Source is ScrollViewer scrollViewer)
				{
					HandleScrollEvent(scrollViewer.ContentVerticalOffset);
				}
			}));
		}

		private void OnRangeBaseValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, (Action)(() =>
			{
				// The variable holds a ScrollBar despite its name; its Value is used as the
				// offset.
				if (e.Source is ScrollBar scrollViewer)
				{
					HandleScrollEvent(scrollViewer.Value);
				}
			}));
		}

		private void HandleScrollEvent(double offset)
		{
			// The viewport is the list's layout slot shifted down by the scroll offset, so it can
			// be compared directly with each item container's layout slot.
			var viewportRect = LayoutInformation.GetLayoutSlot(InternalListView);
			viewportRect.Offset(0, offset);

			// A null Items collection counts as zero items, so the loop is skipped and no event is
			// raised.
			var itemsCount = InternalListView.Items?.Count ?? 0;
			int min = -1;
			// min = -1 and max = itemsCount mean that no visible item has been found yet.
			int max = itemsCount;
			for (int i = 0; i < itemsCount; i++)
			{
				var itemContainer = InternalListView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
				// A container is null when it has not been generated. Forcing a layout pass can
				// generate it and can also move the list, so the viewport is recomputed before
				// retrying; a container that is still missing is skipped.
				if (itemContainer == null)
				{
					InternalListView.UpdateLayout();
					viewportRect = LayoutInformation.GetLayoutSlot(InternalListView);
					viewportRect.Offset(0, offset);
					itemContainer = InternalListView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
					if (itemContainer == null)
					{
						continue;
					}
				}

				var itemLocation = LayoutInformation.GetLayoutSlot(itemContainer);
				if (itemLocation.IntersectsWith(viewportRect))
				{
					max = i;
					if (min < 0)
					{
						min = i;
					}
				}
				else
				{
					// Items before the first visible one are passed over, but the first
					// non-visible item after a visible run ends the scan. For example, with 20
					// items where 5 to 9 overlap, the scan stops at item 10 with min 5 and max 9.
					if (max != itemsCount)
					{
						break;
					}
				}
			}

			// Both conditions hold only after some item overlapped the viewport.
			if (min >= 0 && max < itemsCount)
			{
				VisibleRangeChanged?.Invoke(min, max);
			}
		}
	}
}
