using System.Windows;
using System.Windows.Controls;

namespace App.DragDrop
{
    /// <summary>
    /// Interaction logic for HandlerPanel.xaml
    /// </summary>
    public sealed partial class HandlerPanel : UserControl
    {
        /// <summary>
        /// Loads this panel's XAML; it must run before any named element is used.
        /// </summary>
        public HandlerPanel() {
            InitializeComponent();
        }
    }
}
