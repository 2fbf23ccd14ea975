namespace App.DragDrop;

using MaterialDesignThemes.Wpf;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

/// <summary>
/// Acts as a view model for the dialog message user control.
/// </summary>
internal sealed class DialogViewModel : ObservableObject, IMessageDialog
{
	/// <summary>
	/// Gets or sets the notification session for this dialog message.
	/// </summary>
	public DialogSession? Session { get; set; }

	/// <summary>
	/// Gets or sets the localized title of this dialog message.
	/// </summary>
	public string Title
	{
		get => title;
		set => SetProperty(ref title, value);
	}
	private string? title;

	/// <summary>
	/// Gets or sets the localized message of this dialog message.
	/// </summary>
	public string Message
	{
		get => message;
		set => SetProperty(ref message, value);
	}
	private string? message;

	/// <summary>
	/// Gets or sets the icon of this dialog message.
	/// </summary>
	public DialogIcon? IconKind
	{
		get => iconKind;
		set => SetProperty(ref iconKind, value);
	}
	/// <summary>
	/// Starts as DialogIcon.None rather than null, so a dialog with no icon set still binds a
	/// defined value.
	/// </summary>
	private DialogIcon? iconKind = DialogIcon.None;

	/// <summary>
	/// Gets or sets the available buttons of this dialog message.
	/// </summary>
	public ObservableCollection<DialogButton> Buttons
	{
		get => buttons;
		set => SetProperty(ref buttons, value);
	}
	private ObservableCollection<DialogButton>? buttons;

	/// <summary>
	/// Gets the command that is executed when a button is clicked.
	/// </summary>
	public ICommand OnButtonClickedCommand => onButtonClickedCommand ?? new AsyncRelayCommand<DialogButton?>(CloseIfConfirmed);
	private ICommand? onButtonClickedCommand;

	/// <summary>
	/// Called when a button is clicked.
	/// </summary>
	protected async Task CloseIfConfirmed(DialogButton? button)
	{
		// Only a handler whose task completes with true closes the dialog; a null button, a
		// missing handler or a false result leaves it open. The task is awaited, so the UI thread
		// stays free while it runs.
		if (await (button?.OnClicked?.Invoke() ?? Task.FromResult(false)))
		{
			if (Session is not null)
			{
				Session.Close(button);
			}
			else
			{
				// Without a session, the close request goes out through the messenger keyed by
				// PrimaryKey.
				_ = WeakReferenceMessenger.Default.Send<DialogClosedMessage>(new(ResourceKeys.PrimaryKey));
			}
		}
	}
}
