using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.DragDrop
{
    /// <summary>
    /// Maps WindowState2 to WPF's WindowState by matching names, and back again for two-way
    /// bindings.
    /// </summary>
    internal sealed class WindowStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is WindowState2)
            {
                WindowState2 windowState = (WindowState2)value;
                if (windowState == WindowState2.Maximized)
                {
                    return System.Windows.WindowState.Maximized;
                }
                if (windowState == WindowState2.Minimized)
                {
                    return System.Windows.WindowState.Minimized;
                }
                if (windowState == WindowState2.Normal)
                {
                    return System.Windows.WindowState.Normal;
                }
            }
            // Other types and unmatched WindowState2 values give UnsetValue, so the binding uses
            // its fallback value.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is System.Windows.WindowState)
            {
                System.Windows.WindowState state = (System.Windows.WindowState)value;
                if (state == System.Windows.WindowState.Maximized)
                {
                    return WindowState2.Maximized;
                }
                if (state == System.Windows.WindowState.Minimized)
                {
                    return WindowState2.Minimized;
                }
                if (state == System.Windows.WindowState.Normal)
                {
                    return WindowState2.Normal;
                }
            }
            // Unmatched input gives null, not UnsetValue, so the binding still tries to write to
            // the source.
            return null;
        }
    }
}
