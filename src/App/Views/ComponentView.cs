/*
 * WPF user control whose content is built from its markup.
 */
using System.Windows.Controls;

namespace App.Views
{
    public sealed partial class ComponentView : UserControl
    {
        public ComponentView()
        {
            this.InitializeComponent();
        }
    }
}
