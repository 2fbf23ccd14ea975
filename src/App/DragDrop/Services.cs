/*
 * Provides the window's services: message dialogs sent as messenger messages, links opened through
 * the shell, the licensee name for display, and the saved main window state. SettingsService keeps
 * the window state in memory and writes it to SettingsStore under one key only when Save is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace App.DragDrop
{
    internal interface IMessageService
    {
        void ShowMessage(string message, string title, DialogIcon icon, IEnumerable<DialogButton>? buttons, string identifier);
    }

    /// <summary>
    /// Shows a message dialog by sending it to the dialog host named by identifier.
    /// </summary>
    internal sealed class MessageService : IMessageService
    {
        public void ShowMessage(string message, string title, DialogIcon icon, IEnumerable<DialogButton>? buttons, string identifier)
        {
            // With no buttons given, the dialog gets one OK button whose handler answers true at
            // once, so clicking it closes the dialog.
            DialogViewModel dialog = new DialogViewModel
            {
                Title = title,
                Message = message,
                IconKind = icon,
                Buttons = new ObservableCollection<DialogButton>(buttons ?? new[] { new DialogButton { Text = "OK", OnClicked = () => Task.FromResult(true) } })
            };
            // The dialog appears only if a recipient registered for ShowDialogMessage receives it;
            // the weak reference messenger holds its recipients weakly.
            WeakReferenceMessenger.Default.Send(new ShowDialogMessage { Content = dialog, Identifier = identifier });
        }
    }

    internal interface IExternalLinkService
    {
        void OpenLink(string url);
    }

    internal sealed class ExternalLinkService : IExternalLinkService
    {
        public void OpenLink(string url)
        {
            // UseShellExecute hands the URL to the shell, which opens it with the default handler
            // for its scheme.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }

    internal sealed class ThemeProvider : ObservableObject
    {
        private string? licenseeName;

        public string? LicenseeName
        {
            get => licenseeName;
            set => SetProperty(ref licenseeName, value);
        }
    }

    internal interface ISettingsService
    {
        SavedWindowState WindowState { get; set; }

        void RestoreWindowState();

        void Save();
    }

    /// <summary>
    /// Keeps the main window's state between runs.
    /// </summary>
    internal sealed class SettingsService : ObservableObject, ISettingsService
    {
        private const string WindowStateKey = "MainWindowState";
        private readonly SettingsStore store;
        private SavedWindowState windowState;

        public SettingsService(SettingsStore store)
        {
            this.store = store;
        }

        public SavedWindowState WindowState
        {
            get => windowState;
            set => SetProperty(ref windowState, value);
        }

        public void RestoreWindowState()
        {
            // Replaces the state with the stored one, or with the type's default when the key has
            // never been saved.
            WindowState = store.GetValue<SavedWindowState>(WindowStateKey);
        }

        public void Save()
        {
            // The store writes its file at once, so each Save is persisted immediately.
            store.SetValue(WindowStateKey, WindowState);
        }
    }
}
