using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace App.DragDrop;

/// <summary>
/// Interaction logic for PrimaryView.xaml
/// </summary>
public sealed partial class PrimaryView : UserControl
{
    public PrimaryView()
    {
        // Loads the XAML layout; named elements stay null until this runs.
        this.InitializeComponent();
    }
}
