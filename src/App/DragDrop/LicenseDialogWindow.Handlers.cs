using System;
using MaterialDesignThemes.Wpf;

namespace App.DragDrop;

public sealed partial class LicenseDialogWindow
{
	private sealed partial class DialogContext
	{
		/// <summary>
		/// Hands the open session to a message dialog, so its buttons can close it.
		/// </summary>
		public void OnDialogOpened(object sender, DialogOpenedEventArgs eventArgs)
		{
			if (Message?.Content is IMessageDialog dialog)
			{
				dialog.Session = eventArgs.Session;
			}
		}

		public void OnDialogClosing(object sender, DialogClosingEventArgs eventArgs)
		{
			if (Message?.Content is IMessageDialog dialog)
			{
				dialog.Session = null;
			}
		}
	}

	/// <summary>
	/// Closes the dialog shown for PrimaryKey; a failure to close is ignored.
	/// </summary>
	private void OnDialogClosed(LicenseDialogWindow recipient, DialogClosedMessage message)
	{
		if (string.Equals(message.Identifier as string, ResourceKeys.PrimaryKey, StringComparison.Ordinal))
		{
			try
			{
				DialogHost.Close(ResourceKeys.PrimaryKey, message.Result);
			}
			catch (Exception) { }
		}
	}
}
