namespace App.DragDrop;

using System.Windows.Controls;

/// <summary>
/// Represents an empty placeholder view.
/// </summary>
public sealed partial class PlaceholderView : UserControl
{
	/// <summary>
	/// Initializes a PlaceholderView object.
	/// </summary>
	public PlaceholderView() => InitializeComponent();
}
