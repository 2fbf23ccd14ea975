namespace App.DragDrop;

using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

/// <summary>
/// Employs the <see cref="IValueConverter"/> interface and converts a data grid or its selection change to the selected items.
/// </summary>
internal sealed class SelectedItemsConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Handle DataGrid case.
		if (value is DataGrid dataGrid)
		{
			// Returns the grid's own SelectedItems collection, not a copy.
			return dataGrid.SelectedItems;
		}
		// Handle SelectionChangedEventArgs as well.
		if (value is SelectionChangedEventArgs eventArgs)
		{
			// SelectionChanged bubbles, so a ComboBox inside a cell raises it with the ComboBox as
			// OriginalSource; that case yields null.
			if (eventArgs.OriginalSource is DataGrid sourceGrid)
			{
				return sourceGrid.SelectedItems;
			}
		}

		return null;
	}

	/// <inheritdoc/>
	public object? ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
}
