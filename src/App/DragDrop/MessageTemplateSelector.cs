namespace App.DragDrop;

using System.Windows.Controls;
using System.Windows;

/// <summary>
/// Provides the ability to select a template from a value.
/// </summary>
internal sealed class MessageTemplateSelector : DataTemplateSelector
{
	/// <summary>
	/// Gets or sets the template used for all other items.
	/// </summary>
	public DataTemplate DefaultTemplate
	{
		get => defaultTemplate;
		set => defaultTemplate = value;
	}
	private DataTemplate? defaultTemplate;

	/// <summary>
	/// Gets or sets the template used for file search items.
	/// </summary>
	public DataTemplate FileSearchTemplate
	{
		get => fileSearchTemplate;
		set => fileSearchTemplate = value;
	}
	private DataTemplate? fileSearchTemplate;

	/// <inheritdoc/>
	public override DataTemplate? SelectTemplate(object item, DependencyObject container)
	{
		// FileSearchViewModel items get FileSearchTemplate; null and every other item get
		// DefaultTemplate. An unset template returns null to WPF.
		if (item is not null && item is FileSearchViewModel)
			return FileSearchTemplate;
		return DefaultTemplate;
	}
}
