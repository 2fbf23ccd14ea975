// Stand-in for MaterialDesignThemes.Wpf (not served here): the snackbar and dialog host calls the
// program makes. A dialog is a modal window showing the content; its result is given back.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf;

public sealed class SnackbarMessageQueue
{
    internal event Action<object, object?, Action?>? Queued;

    public void Enqueue(object content)
    {
        Enqueue(content, null, null);
    }

    public void Enqueue(object content, object? actionContent, Action? actionHandler)
    {
        Queued?.Invoke(content, actionContent, actionHandler);
    }
}

/// <summary>Shows each queued message for a few seconds, with its action button when given.</summary>
public sealed class Snackbar : ContentControl
{
    private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(4) };
    private SnackbarMessageQueue? messageQueue;

    public Snackbar()
    {
        timer.Tick += (sender, args) => { timer.Stop(); Content = null; };
    }

    public SnackbarMessageQueue? MessageQueue
    {
        get => messageQueue;
        set
        {
            if (messageQueue != null) messageQueue.Queued -= Show;
            messageQueue = value;
            if (messageQueue != null) messageQueue.Queued += Show;
        }
    }

    private void Show(object content, object? actionContent, Action? actionHandler)
    {
        StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
        panel.Children.Add(new TextBlock { Text = content?.ToString(), Margin = new Thickness(8) });
        if (actionContent != null && actionHandler != null)
        {
            Button action = new Button { Content = actionContent, Margin = new Thickness(8) };
            action.Click += (sender, args) => { actionHandler(); Content = null; };
            panel.Children.Add(action);
        }
        // A new message replaces the one on show at once and restarts the four-second timer,
        // whereas the library's queue shows messages one after another.
        Content = panel;
        timer.Stop();
        timer.Start();
    }
}

public sealed class DialogSession
{
    private readonly Window window;

    internal DialogSession(Window window)
    {
        this.window = window;
    }

    internal object? Result { get; private set; }

    public void Close(object? parameter)
    {
        Result = parameter;
        window.Close();
    }
}

public sealed class DialogOpenedEventArgs : EventArgs
{
    public DialogOpenedEventArgs(DialogSession session)
    {
        Session = session;
    }

    public DialogSession Session { get; }
}

public sealed class DialogClosingEventArgs : EventArgs
{
    public DialogClosingEventArgs(DialogSession session, object? parameter)
    {
        Session = session;
        Parameter = parameter;
    }

    public DialogSession Session { get; }

    public object? Parameter { get; }
}

public delegate void DialogOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs);

public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

public static class DialogHost
{
    private static readonly Dictionary<object, DialogSession> sessions = new Dictionary<object, DialogSession>();

    public static Task<object?> Show(object content, object identifier)
    {
        return Show(content, identifier, null, null);
    }

    public static Task<object?> Show(object content, object identifier, DialogOpenedEventHandler? openedEventHandler, DialogClosingEventHandler? closingEventHandler)
    {
        // Any identifier opens its own window here; the library instead needs a loaded DialogHost
        // with that identifier.
        Window window = new Window
        {
            Content = content,
            SizeToContent = SizeToContent.WidthAndHeight,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Owner = Application.Current?.MainWindow
        };
        DialogSession session = new DialogSession(window);
        sessions[identifier] = session;
        window.Loaded += (sender, args) => openedEventHandler?.Invoke(window, new DialogOpenedEventArgs(session));
        window.Closing += (sender, args) => closingEventHandler?.Invoke(window, new DialogClosingEventArgs(session, session.Result));
        // ShowDialog blocks until the window closes, so the task is already complete; in the
        // library the call returns at once and the task completes on close.
        window.ShowDialog();
        sessions.Remove(identifier);
        return Task.FromResult(session.Result);
    }

    public static void Close(object identifier, object? parameter)
    {
        if (sessions.TryGetValue(identifier, out DialogSession? session))
        {
            session.Close(parameter);
        }
    }
}
