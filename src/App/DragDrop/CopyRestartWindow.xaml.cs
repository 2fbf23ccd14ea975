/*
 * Backs a window that copies a text box's contents to the clipboard, restarts the program by
 * starting its own executable again, or closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace App.DragDrop
{
    /// <summary>
    /// Interaction logic for CopyRestartWindow.xaml
    /// </summary>
    public sealed partial class CopyRestartWindow : Window
    {
        public CopyRestartWindow() {
            InitializeComponent();
        }

        private void OnCopyClick(object sender, RoutedEventArgs e) {
            // Empty or null text clears the clipboard rather than copying anything.
            if (!string.IsNullOrEmpty(clipboardTextBox.Text)) {
                Clipboard.SetText(clipboardTextBox.Text, TextDataFormat.UnicodeText);
                return;
            }
            Clipboard.Clear();
        }

        private void OnRestartClick(object sender, RoutedEventArgs e) {
            try {
                string fileName = System.IO.Path.GetFullPath(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                if (!string.IsNullOrEmpty(fileName)) {
                    System.Diagnostics.Process.Start(fileName);
                }
                // Close runs only after the start call returns; any exception skips it and is
                // swallowed, leaving the window open.
                Close();
            }
            catch (Exception) {
            }
        }
        private void OnCloseClick(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
