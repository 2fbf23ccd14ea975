using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace App.DragDrop {
    /// <summary> Class for behaviours regarding the scroll functionality. </summary>
    internal sealed class DataGridNestedScrollBehavior {
        /// <summary> Behaviour for scroll cascade. </summary>
        public static readonly DependencyProperty ParentDataGridProperty = DependencyProperty.RegisterAttached(StringDecoder.Decode(-1537764673), typeof(DataGrid), typeof(DataGridNestedScrollBehavior), new FrameworkPropertyMetadata(null, OnParentDataGridChanged));

        /// <summary> Getter function for the parent data grid property. </summary>
        /// <param name="element"> The object to get the property off. </param>
        public static DataGrid GetParentDataGrid(DependencyObject element) {
            // Cast and return the value of the parent data grid property off the object specified.
            return (DataGrid)element.GetValue(ParentDataGridProperty);
        }

        /// <summary> Setter function for the parent data grid property. </summary>
        /// <param name="element"> The object to assign the property to. </param>
        /// <param name="value"> Value to set the property to. </param>
        public static void SetParentDataGrid(DependencyObject element, DataGrid value) {
            // Call the set value function with the data to set.
            element.SetValue(ParentDataGridProperty, value);
        }

        /// <summary> Callback triggering when the parent data grid property changes. </summary>
        /// <param name="sender"> The object the property is assigned to. </param>
        /// <param name="args"> Information regarding the property change. </param>
        public static void OnParentDataGridChanged(object sender, DependencyPropertyChangedEventArgs args) {
            // Convert the object to perform checks on.
            DataGrid dataGrid = sender as DataGrid;
            // Check if the object is no data grid.
            if (dataGrid == null) {
                // Throw an invalid argument exception.
                throw new System.ArgumentException(StringDecoder.Decode(-1537764694), StringDecoder.Decode(-1537764843));
            }
            // Set the new value of the object.
            DataGrid parentDataGrid = args.NewValue as DataGrid;
            // Check if the object exists.
            if (parentDataGrid != null) {
                // Subscribe the data grid to prevent the event passing to the parent.
                dataGrid.PreviewMouseWheel += OnPreviewMouseWheel;
                // Disable the can content scroll for the parent data grid to allow a scroll of it.
                parentDataGrid.SetValue(ScrollViewer.CanContentScrollProperty, false);
            }
            // Otherwise, the property is cleared so perform the reverse functions.
            else {
                // Unsubscribe the data grid to allow the event passing to the parent.
                dataGrid.PreviewMouseWheel -= OnPreviewMouseWheel;
                // Set the new value of the object.
                DataGrid oldParentDataGrid = args.OldValue as DataGrid;
                // Check if the old value exists to perform rollback commands.
                if (oldParentDataGrid != null) {
                    // Replace the can scroll property of the viewer to the default.
                    oldParentDataGrid.SetValue(ScrollViewer.CanContentScrollProperty, ScrollViewer.CanContentScrollProperty.DefaultMetadata.DefaultValue);
                }
            }
        }

        /// <summary> Function triggering when the mouse wheel is scrolled over a data grid with the behaviour. </summary>
        /// <param name="sender"> Data grid the mouse wheel was scrolled over. </param>
        /// <param name="args"> Event arguments/information regarding the event trigger. </param>
        private static void OnPreviewMouseWheel(object sender, MouseWheelEventArgs args) {
            // Check if the event has already been handled to prevent infinite loop.
            if (args.Handled == true) {
                // If an inner control has already consumed the wheel, it is not forwarded. Without
                // this check, the wheel would scroll both the inner control and the outer grid.
                return;
            }
            // Convert the object to perform checks on.
            DataGrid dataGrid = sender as DataGrid;
            // Check if the object is no data grid.
            if (dataGrid == null) {
                // Only a DataGrid sender is forwarded. Any other sender keeps normal wheel
                // handling because the event is not marked handled. Otherwise, the preview is
                // marked handled so the inner grid does not scroll. A new bubbling MouseWheel
                // event with the same delta is then raised on the visual parent, so the
                // surrounding grid scrolls instead. The outer grid has CanContentScroll turned
                // off, so it scrolls by pixels rather than by whole rows.
                return;
            }
            // Check the event as handled.
            args.Handled = true;
            // Create a new mouse wheel event, modelled off the current one.
            MouseWheelEventArgs forwardedArgs = new MouseWheelEventArgs(args.MouseDevice, args.Timestamp, args.Delta) { RoutedEvent = UIElement.MouseWheelEvent, Source = dataGrid };
            // Check if the parent is a UI element to get that as the event propagator.
            if (VisualTreeHelper.GetParent(dataGrid) is UIElement parent) {
                // Raise the event from the propagator.
                parent.RaiseEvent(forwardedArgs);
            }
        }
    }
}
