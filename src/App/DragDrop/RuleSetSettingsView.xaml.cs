/*
 * Code-behind that only loads the rule set settings view's XAML-defined content when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.DragDrop
{
    public sealed partial class RuleSetSettingsView : UserControl
    {
        public RuleSetSettingsView()
        {
            InitializeComponent();
        }
    }
}
