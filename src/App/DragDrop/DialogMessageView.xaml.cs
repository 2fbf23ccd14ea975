/*
 * Shows snackbar notices and modal dialogs in response to messenger messages. The constructor
 * builds the XAML tree, then registers three handlers: notices go to the snackbar queue,
 * show-dialog messages open a dialog and store its result in the message, and closed messages
 * close it; dialog handlers act only when the identifier equals the secondary key.
 */
namespace App.DragDrop;

using MaterialDesignThemes.Wpf;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Windows.Controls;

/// <summary>
/// Represents a user control for the Dialog Message.
/// </summary>
public sealed partial class NotificationHost : UserControl
{
	/// <summary>
	/// Initializes a NotificationHost object.
	/// </summary>
	public NotificationHost()
	{
		InitializeComponent();
		// Registration must follow InitializeComponent because the handlers use MessageSnackbar.
		RegisterMessageHandlers();
	}

	/// <summary>
	/// Registers all relevant messages.
	/// </summary>
	protected void RegisterMessageHandlers()
	{
		// Register notification message.
		WeakReferenceMessenger.Default.Register<NotificationHost, NotificationMessage>(this, static(recipient, message) =>
		{
			// An action button appears only when both action text and actions are set.
			if (!string.IsNullOrEmpty(message.ActionText) && message.Actions is not null)
			{
				recipient.MessageSnackbar.MessageQueue?.Enqueue(message.Text, message.ActionText, message.Actions);
			}
			else
			{
				recipient.MessageSnackbar.MessageQueue?.Enqueue(message.Text);
			}
		});

		// Register show dialog message.
		WeakReferenceMessenger.Default.Register<NotificationHost, ShowDialogMessage>(this, static async(recipient, message) =>
		{
			if (message.Content is not null && string.Equals(message.Identifier as string, ResourceKeys.SecondaryKey, StringComparison.Ordinal))
			{
				try
				{
					// The opened handler passes the session to IMessageDialog content so its
					// buttons can close the dialog.
					message.Result = await DialogHost.Show(message.Content, message.Identifier, (sender, eventArgs) => { if (message.Content is IMessageDialog dialog) dialog.Session = eventArgs.Session; }, (sender, eventArgs) => { }).ConfigureAwait(true);
				}
				catch(Exception)
				{
					// A failure while showing leaves a null result.
					message.Result = null;
				}
			}
		});

		// Register dismiss dialog message.
		WeakReferenceMessenger.Default.Register<NotificationHost, DialogClosedMessage>(this, static async(recipient, message) =>
		{
			if (string.Equals(message.Identifier as string, ResourceKeys.SecondaryKey, StringComparison.Ordinal))
			{
				try
				{
					DialogHost.Close(ResourceKeys.SecondaryKey, message.Result);
				}
				catch(Exception) { }
			}
		});
	}
}
