using System.Windows;
using System.Windows.Controls;

namespace App.DragDrop
{
    /// <summary>
    /// Interaction logic for TogglePanel.xaml
    /// </summary>
    public sealed partial class TogglePanel : UserControl
    {
        /// <summary>
        /// Loads this panel's XAML; it must run before any named element is used.
        /// </summary>
        public TogglePanel() {
            InitializeComponent();
        }
    }
}
