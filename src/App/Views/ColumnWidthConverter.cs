using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace App.Views
{
    /// <summary>
    /// Binds a column width kept as a double to a DataGrid column's width, both ways.
    /// </summary>
    internal sealed class ColumnWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new DataGridLength((double)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double width = ((DataGridLength)value).DisplayValue;
            return double.IsNaN(width) ? Binding.DoNothing : width;
        }
    }
}
