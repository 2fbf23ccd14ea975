using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace App.DragDrop {
    /// <summary> Class for behaviours regarding the drag and drop functionality. </summary>
    internal sealed class DragDropBehavior {
        /// <summary> Behaviour for drag and drop with commands. </summary>
        public static readonly DependencyProperty DragDropCommandProperty = DependencyProperty.RegisterAttached(StringDecoder.Decode(-1537764834), typeof(ICommand), typeof(DragDropBehavior), new PropertyMetadata(null, OnDragDropChanged));

        /// <summary> Behaviour for enabling or disabling drag and drop. </summary>
        public static readonly DependencyProperty IsDragDropEnabledProperty = DependencyProperty.RegisterAttached(StringDecoder.Decode(-1537764849), typeof(bool), typeof(DragDropBehavior), new PropertyMetadata(true, OnIsDragDropEnabledChanged));

        /// <summary> Getter function for the drag drop property. </summary>
        /// <param name="element"> The object to get the property off. </param>
        public static ICommand GetDragDrop(DependencyObject element) {
            // Cast and return the value of the drag drop property off the object specified.
            return element.GetValue(DragDropCommandProperty) as ICommand;
        }

        /// <summary> Setter function for the drag drop property. </summary>
        /// <param name="element"> The object to assign the property to. </param>
        /// <param name="command"> Command to call on drop. </param>
        public static void SetDragDrop(DependencyObject element, ICommand command) {
            // Call the set value function with the data to set.
            element.SetValue(DragDropCommandProperty, command);
        }

        /// <summary> Callback triggering when the drag drop property changes. </summary>
        /// <param name="element"> The object the property is assigned to. </param>
        /// <param name="args"> Information regarding the property change. </param>
        private static void OnDragDropChanged(DependencyObject element, DependencyPropertyChangedEventArgs args) {
            // Check that the object is derived from the UI element type.
            if (element is UIElement uiElement) {
                // Check that the new value exists and no command was set before, so a change from
                // one command to another keeps the handlers attached once.
                if (args.NewValue != null && args.OldValue == null) {
                    // Setup the other UI element handles for the attached UI element.
                    uiElement.PreviewDragOver += OnPreviewDragOver;
                    // DragOver and Drop are attached only while a non-null command is set. Without
                    // a command, a drop on this element does nothing here.
                    uiElement.DragOver += OnDragOver;
                    // Drop passes the dropped data to the command. The command receives a string
                    // array for files, or a string for text, so it must accept both.
                    uiElement.Drop += OnDrop;
                }
                // Otherwise, if the command is cleared, remove UI element handles from the attached
                // UI element.
                else if (args.NewValue == null) {
                    // Setting the command back to null detaches all three handlers. Removing a
                    // handler that was never added has no effect, so clearing an unset value does
                    // no harm.
                    uiElement.PreviewDragOver -= OnPreviewDragOver;
                    // This mirrors the removal above, so the element stops reporting a Copy effect
                    // once the command is cleared.
                    uiElement.DragOver -= OnDragOver;
                    // Once this handler is removed, drops on the element are no longer turned into
                    // command calls.
                    uiElement.Drop -= OnDrop;
                }
            }
        }

        /// <summary> Getter function for the is drag drop enabled property. </summary>
        /// <param name="element"> The object to get the property off. </param>
        public static bool GetIsDragDropEnabled(DependencyObject element) {
            // Cast and return the value of the is drag drop enabled property off the object specified.
            return (bool)element.GetValue(IsDragDropEnabledProperty);
        }

        /// <summary> Setter function for the is drag drop enabled property. </summary>
        /// <param name="element"> The object to assign the property to. </param>
        /// <param name="isEnabled"> Setting of whether drag drop is enabled. </param>
        public static void SetIsDragDropEnabled(DependencyObject element, bool isEnabled) {
            // Call the set value function with the data to set.
            element.SetValue(IsDragDropEnabledProperty, isEnabled);
        }

        /// <summary> Callback triggering when the is drag drop enabled property changes. </summary>
        /// <param name="element"> The object the property is assigned to. </param>
        /// <param name="args"> Information regarding the property change. </param>
        private static void OnIsDragDropEnabledChanged(DependencyObject element, DependencyPropertyChangedEventArgs args) {
            // No implementation necessary.
        }

        /// <summary> Function triggering when an object is previewed to be dragged over another. </summary>
        /// <param name="sender"> UI component to handle the drag and drop change regarding. </param>
        /// <param name="args"> Event arguments/information regarding the event trigger. </param>
        private static void OnPreviewDragOver(object sender, DragEventArgs args) {
            // Check if the UI element should be handling drag and drop stuff.
            if (GetIsDragDropEnabled(sender as DependencyObject)) {
                // Cast the command from the property of the UI element.
                ICommand command = GetDragDrop(sender as DependencyObject);
                // Check if the data being dragged in is a file drop.
                if (args.Data.GetDataPresent(DataFormats.FileDrop)) {
                    // Callback handled, dont pass it up.
                    args.Handled = true;
                }
                // Otherwise, check if the data being dragged in is non-file drop.
                else if (args.Data.GetDataPresent(DataFormats.Text)) {
                    // Callback handled, dont pass it up.
                    args.Handled = true;
                }
                // Otherwise, check if the data being dragged in is unicode text.
                else if (args.Data.GetDataPresent(DataFormats.UnicodeText)) {
                    // Callback handled, dont pass it up.
                    args.Handled = true;
                }
            }
            // Otherwise, handle the function appropriately.
            else {
                // When disabled, the preview event is left unhandled so that other handlers along
                // the route can still process it.
                args.Handled = false;
            }
        }

        /// <summary> Function triggering when drag and drop occurs on a UI element with the behaviour. </summary>
        /// <param name="sender"> UI component to handle the drag and drop change regarding. </param>
        /// <param name="args"> Event arguments/information regarding the event trigger. </param>
        private static void OnDrop(object sender, DragEventArgs args) {
            // Check if the UI element should be handling drag and drop stuff.
            if (GetIsDragDropEnabled(sender as DependencyObject)) {
                // Cast the command from the property of the UI element.
                ICommand command = GetDragDrop(sender as DependencyObject);
                // Check if the data being dropped in is a file drop.
                if (args.Data.GetDataPresent(DataFormats.FileDrop)) {
                    // Cast the stored data and execute the command of the object.
                    string[] files = args.Data.GetData(DataFormats.FileDrop) as string[];
                    // File drops are checked before text, so data that offers both formats is sent
                    // as a string array. If the cast fails, the command receives null.
                    command.Execute(files);
                    // Callback handled, dont pass it up.
                    args.Handled = true;
                }
                // Otherwise, check if the data being dragged in is non-file drop.
                else if (args.Data.GetDataPresent(DataFormats.Text)) {
                    // Cast the stored data and execute the command of the object.
                    string text = args.Data.GetData(DataFormats.Text) as string;
                    // Plain text is only reached when no file list is present. Unicode text is the
                    // last fallback.
                    command.Execute(text);
                    // Callback handled, dont pass it up.
                    args.Handled = true;
                }
                // Otherwise, check if the data being dragged in is unicode text.
                else if (args.Data.GetDataPresent(DataFormats.UnicodeText)) {
                    // Cast the stored data and execute the command of the object.
                    string unicodeText = args.Data.GetData(DataFormats.UnicodeText) as string;
                    // If none of the three formats is present, the event stays unhandled and the
                    // command is not called.
                    command.Execute(unicodeText);
                    // Callback handled, dont pass it up.
                    args.Handled = true;
                }
            }
            // Otherwise, handle the function appropriately.
            else {
                // When disabled, the drop is left unhandled so other handlers can still receive
                // it.
                args.Handled = false;
            }
        }

        /// <summary> Function triggering when an object is dragged over another. </summary>
        /// <param name="sender"> UI component to handle the drag and drop change regarding. </param>
        /// <param name="args"> Event arguments/information regarding the event trigger. </param>
        private static void OnDragOver(object sender, DragEventArgs args) {
            // Check if the UI element should be handling drag and drop stuff.
            if (GetIsDragDropEnabled(sender as DependencyObject)) {
                // Set the drag drop effects to enable the drag drop and check the event passing is handled.
                args.Effects = DragDropEffects.Copy;
                // Copy is reported for any dragged data, including formats that OnDrop ignores.
                // The cursor may therefore show that a drop is allowed when the drop will have no
                // effect.
                args.Handled = true;
            }
            // Otherwise, handle the function appropriately.
            else {
                // A disabled element shows the no-drop cursor.
                args.Effects = DragDropEffects.None;
                // The event is still marked handled so that no element further along the route can
                // change the effect back.
                args.Handled = true;
            }
        }
    }
}
