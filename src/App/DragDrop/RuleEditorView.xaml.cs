/*
 * Code-behind that only loads the rule editor's XAML-defined content when constructed.
 */
using System.Windows.Controls;

namespace App.DragDrop
{
    public sealed partial class RuleEditorView : UserControl
    {
        public RuleEditorView()
        {
            InitializeComponent();
        }
    }
}
