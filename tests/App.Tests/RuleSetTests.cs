/*
 * Exercises the rule list view model. It is built with fake file dialogs that hand back queued
 * answers as the user's picks, a recorder for shown messages, a serializer and a rule factory.
 * Rules are added with the single offered choice, then reordered, removed, exported to JSON and
 * imported back. Most tests await the async commands through ExecuteAsync. One runs Execute under
 * a recording synchronization context to check that a failed import posts no exception there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.DragDrop;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Xunit;

public class RuleSetTests
{
    /// <summary>
    /// A provider kind the factory has no rule for; NewRuleCommand is expected to ignore it.
    /// </summary>
    private sealed class UnknownProvider : NamedProviderBase
    {
    }

    /// <summary>Stands in for the UI thread's context: runs what is posted and keeps what it throws.</summary>
    private sealed class RecordingContext : SynchronizationContext
    {
        /// <summary>
        /// Exceptions that a fire-and-forget command posts back to the context end up here instead
        /// of escaping the test.
        /// </summary>
        public List<System.Exception> Thrown { get; } = new List<System.Exception>();

        /// <summary>
        /// Runs the callback inline, so anything it throws is caught and recorded straight away.
        /// </summary>
        public override void Post(SendOrPostCallback callback, object? state)
        {
            try
            {
                callback(state);
            }
            catch (System.Exception exception)
            {
                Thrown.Add(exception);
            }
        }
    }

    private readonly FakeFileDialogs dialogs = new FakeFileDialogs();
    private readonly RecordingMessages messages = new RecordingMessages();
    private readonly RuleSetViewModel ruleSet;

    public RuleSetTests()
    {
        ruleSet = new RuleSetViewModel(dialogs, messages, new RuleSetSerializer(), new RuleFactory());
    }

    private RenameRuleViewModel AddRule(string text)
    {
        // Single() also asserts that exactly one rule kind is offered. The new rule is appended at
        // the end.
        ruleSet.NewRuleCommand.Execute(ruleSet.RuleChoices.Single());
        RenameRuleViewModel rule = (RenameRuleViewModel)ruleSet.Rules.Last();
        rule.TextValue = text;
        return rule;
    }

    /// <summary>
    /// TextValue in list order, used to check ordering after each command.
    /// </summary>
    private IEnumerable<string?> Texts => ruleSet.Rules.Cast<RenameRuleViewModel>().Select(rule => rule.TextValue);

    [Fact]
    public void NewRule_AddsAnExpandedRuleOfAKnownKindOnly()
    {
        ruleSet.NewRuleCommand.Execute(new UnknownProvider());
        Assert.Empty(ruleSet.Rules);

        ruleSet.NewRuleCommand.Execute(ruleSet.RuleChoices.Single());

        IRenameItem rule = Assert.Single(ruleSet.Rules);
        Assert.IsType<RenameRuleViewModel>(rule);
        Assert.True(rule.IsExpanded);
        Assert.Equal(new NamedProvider().Name, rule.Title);
    }

    [Fact]
    public void MoveAndRemoveCommands_ReorderAndRemoveRules()
    {
        // Order trace: to top [c,a,b,d]; c down [a,c,b,d]; a to bottom [c,b,d,a]; d up [c,d,b,a].
        // Moving c up when it is already first changes nothing.
        RenameRuleViewModel a = AddRule("a"), b = AddRule("b"), c = AddRule("c"), d = AddRule("d");

        ruleSet.MoveSelectedToTopCommand.Execute(c);
        Assert.Equal(new[] { "c", "a", "b", "d" }, Texts);
        ruleSet.MoveSelectedDownCommand.Execute(c);
        Assert.Equal(new[] { "a", "c", "b", "d" }, Texts);
        ruleSet.MoveSelectedToBottomCommand.Execute(a);
        Assert.Equal(new[] { "c", "b", "d", "a" }, Texts);
        ruleSet.MoveSelectedUpCommand.Execute(d);
        Assert.Equal(new[] { "c", "d", "b", "a" }, Texts);
        ruleSet.MoveSelectedUpCommand.Execute(c);
        Assert.Equal(new[] { "c", "d", "b", "a" }, Texts);

        ruleSet.RemoveRuleCommand.Execute(b);
        Assert.Equal(new[] { "c", "d", "a" }, Texts);
        ruleSet.RemoveAllRulesCommand.Execute(null);
        Assert.Empty(ruleSet.Rules);
    }

    [Fact]
    public async Task ExportThenImport_AppendsRulesWithTheirSettings()
    {
        using TempFolder folder = new TempFolder();
        string file = Path.Combine(folder.Path, "rules.json");
        // A null text, so this rule appears as null in Texts.
        RenameRuleViewModel sequence = AddRule(null!);
        sequence.IsEnabled = false;
        sequence.SelectedParts = PathPart.Extension;
        sequence.SelectedType = typeof(SequenceType);
        sequence.StartAt = 3;
        sequence.StepBy = 2;
        sequence.Padding = 4;
        sequence.PerFolder = true;
        sequence.SelectedStartLocation = typeof(PositionLocation);
        sequence.StartPosition = 1;
        sequence.IsStartPositionFromTheRight = true;
        sequence.SelectedStopLocation = typeof(BeginningLocation);
        AddRule("text");
        List<NotificationMessage> notifications = new List<NotificationMessage>();
        // Notifications are collected only during export, since the listener is unregistered
        // before import. Export is expected to send exactly one.
        WeakReferenceMessenger.Default.Register<NotificationMessage>(this, (recipient, message) => notifications.Add(message));

        dialogs.Answers.Enqueue(file);
        await ((IAsyncRelayCommand)ruleSet.ExportRuleSetCommand).ExecuteAsync(null);
        WeakReferenceMessenger.Default.UnregisterAll(this);
        dialogs.Answers.Enqueue(new List<string> { file });
        await ((IAsyncRelayCommand)ruleSet.ImportRuleSetCommand).ExecuteAsync(null);

        Assert.Single(notifications);
        // Import appends: the two existing rules are followed by the two read back from the file.
        Assert.Equal(new[] { null, "text", null, "text" }, Texts);
        RenameRuleViewModel imported = (RenameRuleViewModel)ruleSet.Rules[2];
        Assert.False(imported.IsEnabled);
        Assert.Equal(PathPart.Extension, imported.SelectedParts);
        // The Show flags confirm that the chosen type and locations were restored.
        Assert.True(imported.ShowSequenceTypeSettings);
        Assert.Equal((3, 2, 4, true), (imported.StartAt, imported.StepBy, imported.Padding, imported.PerFolder));
        Assert.True(imported.ShowStartPositionLocationSettings);
        Assert.Equal((1, true), (imported.StartPosition, imported.IsStartPositionFromTheRight));
        Assert.True(imported.ShowStopBeginningLocationSettings);
        Assert.Empty(messages.Shown);
    }

    [Fact]
    public async Task Import_WarnsOnARuleThatCannotBeBuiltAndKeepsThoseBuiltBefore()
    {
        using TempFolder folder = new TempFolder();
        AddRule("kept");
        dialogs.Answers.Enqueue(Path.Combine(folder.Path, "rules.json"));
        await ((IAsyncRelayCommand)ruleSet.ExportRuleSetCommand).ExecuteAsync(null);
        string json = File.ReadAllText(Path.Combine(folder.Path, "rules.json"));
        // The exported array is spliced into itself with an object between the copies that the
        // factory cannot build as a rule. The first copy is imported and the one after the bad
        // entry is not.
        string file = folder.File("broken.json", json.TrimEnd(']') + ",{\"$type\":\"EnabledPolicy\",\"IsEnabled\":true}," + json.TrimStart('['));

        dialogs.Answers.Enqueue(new List<string> { file });
        await ((IAsyncRelayCommand)ruleSet.ImportRuleSetCommand).ExecuteAsync(null);

        Assert.Equal(new[] { "kept", "kept" }, Texts);
        Assert.Single(messages.Shown);
    }

    [Fact]
    public async Task Import_OfAnUnreadableFileThroughExecute_KeepsTheRulesAndPostsNoFault()
    {
        using TempFolder folder = new TempFolder();
        AddRule("a");
        // Malformed JSON, so reading it throws.
        dialogs.Answers.Enqueue(new List<string> { folder.File("bad.json", "[{\"oops\":") });
        RecordingContext context = new RecordingContext();
        SynchronizationContext? previous = SynchronizationContext.Current;
        // Execute on an async command does not wait for it. Setting this context catches anything
        // the command posts to it, and the finally restores the previous context for other tests.
        SynchronizationContext.SetSynchronizationContext(context);
        try
        {
            ruleSet.ImportRuleSetCommand.Execute(null);
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }
        // The fault shows up on ExecutionTask instead, while nothing reached the context.
        await Assert.ThrowsAnyAsync<System.Exception>(() => ((IAsyncRelayCommand)ruleSet.ImportRuleSetCommand).ExecutionTask!);

        Assert.Equal(new[] { "a" }, Texts);
        Assert.Empty(context.Thrown);
    }

    [Fact]
    public async Task CancelledDialogs_ChangeNothing()
    {
        AddRule("a");

        // A null answer is a dialog the user dismissed.
        dialogs.Answers.Enqueue(null);
        await ((IAsyncRelayCommand)ruleSet.ExportRuleSetCommand).ExecuteAsync(null);
        dialogs.Answers.Enqueue(null);
        await ((IAsyncRelayCommand)ruleSet.ImportRuleSetCommand).ExecuteAsync(null);

        Assert.Equal(new[] { "a" }, Texts);
        Assert.Empty(messages.Shown);
    }
}
