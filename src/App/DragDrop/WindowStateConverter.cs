/*
 * Converts between the saved window state enum and WPF's WindowState for bindings, covering the
 * Maximized, Minimized and Normal values in each direction.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.DragDrop
{
    /// <summary>
    /// Maps SavedWindowState to WPF's WindowState by matching names, and back again for two-way
    /// bindings.
    /// </summary>
    internal sealed class WindowStateConverter : IValueConverter
    {
        /// <summary>
        /// For example, a SavedWindowState.Minimized value returns WindowState.Minimized; a null
        /// value fails the type test and falls through to UnsetValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is SavedWindowState windowState)
            {
                if (windowState == SavedWindowState.Maximized)
                {
                    return System.Windows.WindowState.Maximized;
                }
                if (windowState == SavedWindowState.Minimized)
                {
                    return System.Windows.WindowState.Minimized;
                }
                if (windowState == SavedWindowState.Normal)
                {
                    return System.Windows.WindowState.Normal;
                }
            }
            // Other types and unmatched SavedWindowState values give UnsetValue, so the binding uses
            // its fallback value.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Checks the three WindowState members in turn, so each WPF state maps to the same-named
        /// SavedWindowState.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is System.Windows.WindowState state)
            {
                if (state == System.Windows.WindowState.Maximized)
                {
                    return SavedWindowState.Maximized;
                }
                if (state == System.Windows.WindowState.Minimized)
                {
                    return SavedWindowState.Minimized;
                }
                if (state == System.Windows.WindowState.Normal)
                {
                    return SavedWindowState.Normal;
                }
            }
            // Values that are not a WindowState, or match none of the three members, give null
            // here instead of UnsetValue, unlike Convert.
            return null;
        }
    }
}
