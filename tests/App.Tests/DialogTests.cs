/*
 * Checks the dialog, log and license view models through their commands and the shared
 * WeakReferenceMessenger. Each messenger test registers the test object, acts, then unregisters
 * before asserting, so later tests meet no stale recipient. FailingLinks records each link before
 * throwing, and QueueContext keeps posted callbacks until its own thread runs them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.DragDrop;
using CommunityToolkit.Mvvm.Messaging;
using Xunit;

public class DialogTests
{
    private sealed class FailingLinks : IExternalLinkService
    {
        public List<string> Opened { get; } = new List<string>();

        public void OpenLink(string url)
        {
            Opened.Add(url);
            throw new InvalidOperationException();
        }
    }

    /// <summary>Holds what is posted until the owning thread runs it, as a UI thread does.</summary>
    private sealed class QueueContext : SynchronizationContext
    {
        public Queue<(SendOrPostCallback Callback, object? State)> Posted { get; } = new Queue<(SendOrPostCallback, object?)>();

        public override void Post(SendOrPostCallback callback, object? state) => Posted.Enqueue((callback, state));
    }

    [Fact]
    public void ShowMessage_SendsADialogViewModelWithWhatWasPassed()
    {
        List<ShowDialogMessage> sent = new List<ShowDialogMessage>();
        WeakReferenceMessenger.Default.Register<ShowDialogMessage>(this, (recipient, message) => sent.Add(message));

        new MessageService().ShowMessage("message", "title", DialogIcon.Warning, null, ResourceKeys.SecondaryKey);
        WeakReferenceMessenger.Default.UnregisterAll(this);

        // With null given for the buttons, the dialog is expected to carry the secondary
        // identifier, the title, message and icon, and exactly one button whose handler answers
        // true.
        ShowDialogMessage shown = Assert.Single(sent);
        Assert.Equal(ResourceKeys.SecondaryKey, shown.Identifier);
        DialogViewModel dialog = Assert.IsType<DialogViewModel>(shown.Content);
        Assert.Equal(("title", "message", DialogIcon.Warning), (dialog.Title, dialog.Message, dialog.IconKind));
        Assert.True(Assert.Single(dialog.Buttons).OnClicked().Result);
    }

    [Fact]
    public void DialogButton_ClosesTheDialogOnlyWhenItsHandlerAnswersTrue()
    {
        List<DialogClosedMessage> closed = new List<DialogClosedMessage>();
        WeakReferenceMessenger.Default.Register<DialogClosedMessage>(this, (recipient, message) => closed.Add(message));
        DialogViewModel dialog = new DialogViewModel();

        // A handler answering false must leave the dialog open, so nothing is sent; the true
        // answer sends one DialogClosedMessage, addressed to the primary identifier though none
        // was given.
        dialog.OnButtonClickedCommand.Execute(new DialogButton { OnClicked = () => Task.FromResult(false) });
        Assert.Empty(closed);
        dialog.OnButtonClickedCommand.Execute(new DialogButton { OnClicked = () => Task.FromResult(true) });
        WeakReferenceMessenger.Default.UnregisterAll(this);

        Assert.Equal(ResourceKeys.PrimaryKey, Assert.Single(closed).Identifier);
    }

    [Fact]
    public void DialogButton_AwaitsAHandlerThatNeedsTheUiThreadWithoutBlockingIt()
    {
        List<DialogClosedMessage> closed = new List<DialogClosedMessage>();
        WeakReferenceMessenger.Default.Register<DialogClosedMessage>(this, (recipient, message) => closed.Add(message));
        Thread ui = new Thread(() =>
        {
            QueueContext context = new QueueContext();
            SynchronizationContext.SetSynchronizationContext(context);
            // The handler yields, so its continuation is posted to QueueContext; Execute must
            // return instead of waiting on it, or the loop below never runs and Join gives up
            // after ten seconds.
            new DialogViewModel().OnButtonClickedCommand.Execute(new DialogButton { OnClicked = async () => { await Task.Yield(); return true; } });
            // Runs posted work on this thread, as a dispatcher would; callbacks that post again
            // are picked up, and the loop ends once the queue is empty.
            while (context.Posted.TryDequeue(out (SendOrPostCallback Callback, object? State) post))
                post.Callback(post.State);
        }) { IsBackground = true };

        ui.Start();
        bool finished = ui.Join(TimeSpan.FromSeconds(10));
        WeakReferenceMessenger.Default.UnregisterAll(this);

        Assert.True(finished);
        Assert.Single(closed);
    }

    [Fact]
    public void LogPane_PutsTheNewestEntryFirstAndDropsLowLevelAndEmptyEntries()
    {
        LogPaneViewModel log = new LogPaneViewModel();

        log.AppendLog("first", LogSeverity.Information, DateTimeOffset.Now);
        log.AppendLog("hidden", LogSeverity.Debug, null);
        log.AppendLog("", LogSeverity.Error, null);
        log.AppendLog("second", LogSeverity.Error, null);

        // Of four entries, the Debug one and the empty one are expected to be dropped, leaving two
        // lines with the later entry, second, on top.
        string[] lines = log.LogText.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(2, lines.Length);
        Assert.EndsWith("second", lines[0]);
        Assert.EndsWith("first", lines[1]);
    }

    [Fact]
    public void LogPane_TogglesAndClears()
    {
        LogPaneViewModel log = new LogPaneViewModel();
        log.AppendLog("entry", LogSeverity.Warning, null);

        // The first toggle gives true, so the pane is expected to start collapsed; Clear is
        // expected to empty the text fully.
        log.ToggleLogPaneCommand.Execute(null);
        Assert.True(log.IsExpanded);
        log.ToggleLogPaneCommand.Execute(null);
        Assert.False(log.IsExpanded);
        log.ClearCommand.Execute(null);
        Assert.Equal(string.Empty, log.LogText);
    }

    [Fact]
    public void BrowseForLicenseFile_KeepsTheFirstChosenPathAndIgnoresACancel()
    {
        FakeFileDialogs dialogs = new FakeFileDialogs();
        LicenseViewModel license = new LicenseViewModel(dialogs, new FailingLinks());

        // Two files are chosen, but only the first becomes the path; the null answer queued next
        // is a cancel and must leave it.
        dialogs.Answers.Enqueue(new List<string> { "/a.lic", "/b.lic" });
        license.BrowseForLicenseFileCommand.Execute(null);
        dialogs.Answers.Enqueue(null);
        license.BrowseForLicenseFileCommand.Execute(null);

        Assert.Equal("/a.lic", license.LicenseFilePath);
    }

    [Fact]
    public void LinkCommands_ReachTheLinkServiceAndSwallowItsFailure()
    {
        FailingLinks links = new FailingLinks();
        LicenseViewModel license = new LicenseViewModel(new FakeFileDialogs(), links);

        // Both calls throw inside FailingLinks, so the test passes only if the view model catches
        // that; two distinct URLs show each command opens its own link.
        license.LaunchCompanyUrlCommand.Execute(null);
        license.LaunchPurchaseUrlCommand.Execute(null);

        Assert.Equal(2, links.Opened.Distinct().Count());
    }
}
