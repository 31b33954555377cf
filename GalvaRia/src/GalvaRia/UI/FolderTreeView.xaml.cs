/*
 * Wraps a folder tree whose item source and two-way selected index are exposed as dependency
 * properties, and scrolls it back to the top whenever the bound data updates. The template
 * selector shows real folders with the folder template and any other tree item as a loading
 * spinner placeholder.
 */
using Shared;
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace GalvaRia.UI
{
    public partial class FolderTreeView
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(FolderTreeView));

        /// <summary>
        /// Binds two-way unless a binding says otherwise, and starts at 0.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(Int32), typeof(FolderTreeView), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public FolderTreeView()
        {
            InitializeComponent();
        }

        public IEnumerable ItemsSource
        {
            get { return GetValue(ItemsSourceProperty) as IEnumerable; }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Int32 SelectedIndex
        {
            get { return (Int32)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public void OnTargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                // If the first child is not a Decorator, or its child is not a ScrollViewer, the
                // resulting null dereference is caught by the general handler and logged instead
                // of thrown.
                var firstChild = VisualTreeHelper.GetChild(InternalTreeView, 0) as Decorator;
                var scrollViewer = firstChild.Child as ScrollViewer;
                scrollViewer.ScrollToTop();
            }
            catch (ArgumentOutOfRangeException)
            {
                // the scroll is not in the current visual tree, no need to handle the error
                Logger.Info("There is no scroll");
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex, "Failed moving the scroll to top");
            }
        }
    }

    public sealed class FolderTreeViewItemDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            if (element != null && item != null)
            {
                var treeItem = item as Model.TreeItem;
                if (treeItem != null)
                {
                    // A TreeItem that is a FolderTreeViewItem gets the folder template; any other
                    // TreeItem gets the spinner template.
                    return (treeItem as Model.FolderTreeViewItem) != null ? element.FindResource("FolderTreeViewItemTemplate") as DataTemplate : element.FindResource("LoadingSpinnerPseudoItemTemplate") as DataTemplate;
                }
            }

            // Null items, items that are not TreeItem, or a container that is not a
            // FrameworkElement get no template from this selector.
            return null;
        }
    }
}
