/*
 * Code-behind that only loads the license panel's XAML-defined content when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.DragDrop
{
    public sealed partial class LicensePanelView : UserControl
    {
        public LicensePanelView()
        {
            InitializeComponent();
        }
    }
}
