using System.Windows;
using System.Windows.Controls;

namespace App.DragDrop
{
    /// <summary>
    /// Interaction logic for InfoPanel.xaml
    /// </summary>
    public sealed partial class InfoPanel : UserControl
    {
        /// <summary>
        /// Loads this panel's XAML; it must run before any named element is used.
        /// </summary>
        public InfoPanel() {
            InitializeComponent();
        }
    }
}
