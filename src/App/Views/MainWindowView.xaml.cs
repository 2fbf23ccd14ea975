using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using App.DragDrop;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Views
{
    /// <summary>
    /// The main window: the file list, the rules, preview and rename, and the log.
    /// </summary>
    public sealed partial class MainWindowView : Window
    {
        private readonly SelectedItemsConverter selectedItemsConverter = new SelectedItemsConverter();

        public MainWindowView()
        {
            InitializeComponent();
        }

        private AppConfig ViewModel => (AppConfig)DataContext;

        // The drop behaviour's attached property is registered under a hidden name, so it is set here.
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DragDropBehavior.SetDragDrop(FilesGrid, ViewModel.FileSet.HandleDroppedItemsCommand);
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            WeakReferenceMessenger.Default.Send(new LayoutSaveMessage());
            ViewModel.Settings.Save();
        }

        private void OnFilesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from the nested grids and combo boxes of the row details.
            if (e.OriginalSource != FilesGrid)
            {
                return;
            }
            ViewModel.FileSet.HandleSelectedItemsChangedCommand.Execute(selectedItemsConverter.Convert(e, typeof(IList), null, CultureInfo.CurrentCulture));
        }

        private void OnFilesRightClick(object sender, MouseButtonEventArgs e)
        {
            Point point = FilesGrid.PointToScreen(e.GetPosition(FilesGrid));
            ViewModel.FileSet.ShellContextMenuCommand.Execute(new System.Drawing.Point((int)point.X, (int)point.Y));
        }

        private void OnNestedGridLoaded(object sender, RoutedEventArgs e)
        {
            DataGridNestedScrollBehavior.SetParentDataGrid((DataGrid)sender, FilesGrid);
        }
    }
}
