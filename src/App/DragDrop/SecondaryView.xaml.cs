using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace App.DragDrop;

/// <summary>
/// Interaction logic for SecondaryView.xaml
/// </summary>
public sealed partial class SecondaryView : UserControl
{
    public SecondaryView()
    {
        // Must run first so the markup-defined content exists before use.
        this.InitializeComponent();
    }
}
