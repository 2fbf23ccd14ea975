using System.Windows;
using System.Windows.Controls;

namespace App.DragDrop
{
    /// <summary>
    /// Interaction logic for MessagePanel.xaml
    /// </summary>
    public sealed partial class MessagePanel : UserControl
    {
        /// <summary>
        /// Loads this panel's XAML; it must run before any named element is used.
        /// </summary>
        public MessagePanel() {
            InitializeComponent();
        }
    }
}
