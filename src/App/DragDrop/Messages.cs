using System;
using System.Security;
using System.Threading.Tasks;
using MaterialDesignThemes.Wpf;

namespace App.DragDrop
{
    internal enum DialogIcon
    {
        None,
        Warning,
        Alert
    }

    internal enum LogSeverity
    {
        Debug,
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// A dialog button; the dialog closes when its handler answers true.
    /// </summary>
    internal sealed class DialogButton
    {
        public string Text { get; set; }

        public Func<Task<bool>> OnClicked { get; set; }
    }

    internal interface IMessageDialog
    {
        DialogSession? Session { get; set; }
    }

    /// <summary>
    /// Asks the dialog host named by Identifier to show Content; Result is what the dialog closed
    /// with.
    /// </summary>
    internal sealed class ShowDialogMessage
    {
        public object Content { get; set; }

        public object Identifier { get; set; }

        public object? Result { get; set; }
    }

    internal sealed class DialogClosedMessage
    {
        public DialogClosedMessage(object identifier)
        {
            Identifier = identifier;
        }

        public object Identifier { get; }

        public object? Result { get; set; }
    }

    /// <summary>
    /// A snackbar message, with an action button when both its text and handler are configured.
    /// </summary>
    internal sealed class NotificationMessage
    {
        public string Text { get; set; }

        public string? ActionText { get; private set; }

        public Action? Actions { get; private set; }

        public void Configure(string actionText)
        {
            ActionText = actionText;
        }

        public void Configure(Action action)
        {
            Actions = action;
        }
    }

    internal sealed class LicenseInfoMessage
    {
        public SecureString? LicenseeName { get; set; }
    }

    internal sealed class CloseWindowMessage
    {
    }

    /// <summary>
    /// Sent when the main window closes, so the views save their layout.
    /// </summary>
    internal sealed class LayoutSaveMessage
    {
    }
}
