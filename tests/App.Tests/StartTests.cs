/*
 * Builds the whole program through ServiceLocator, drops files into its file set and adds one rule
 * that puts "new_" before the name. The tests then drive the preview, rename, pause and cancel
 * commands and check the disk, each item's state and the log. Dispose unregisters the started file
 * set from the default messenger.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.DragDrop;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Xunit;

public class StartTests : System.IDisposable
{
    /// <summary>
    /// The app last built by Start, kept so Dispose can unregister it.
    /// </summary>
    private AppConfig? started;

    /// <summary>
    /// The file set of the started program would save its column layout into the user's own
    /// settings file on a later LayoutSaveMessage, so it stops listening once the test is done.
    /// </summary>
    public void Dispose()
    {
        if (started != null)
        {
            WeakReferenceMessenger.Default.UnregisterAll(started.FileSet);
        }
    }

    private AppConfig Start(params string[] files)
    {
        AppConfig app = started = new ServiceLocator().MainViewModel;
        app.FileSet.HandleDroppedItemsCommand.Execute(files);
        // The rule's text and stop location are set afterwards on the single rule.
        app.RuleSet.NewRuleCommand.Execute(app.RuleSet.RuleChoices.Single());
        ((RenameRuleViewModel)app.RuleSet.Rules.Single()).TextValue = "new_";
        ((RenameRuleViewModel)app.RuleSet.Rules.Single()).SelectedStopLocation = typeof(BeginningLocation);
        return app;
    }

    [Fact]
    public async Task ServiceLocator_JoinsAppConfigThatPreviewsAndRenames()
    {
        using TempFolder folder = new TempFolder();
        string a = folder.File("a.txt", "A");
        AppConfig app = Start(a);

        await ((IAsyncRelayCommand)app.PreviewCommand).ExecuteAsync(null);
        Assert.Equal(Path.Combine(folder.Path, "new_a.txt"), app.FileSet.Items.Single().NewFullPath);
        Assert.True(File.Exists(a));

        await ((IAsyncRelayCommand)app.RenameCommand).ExecuteAsync(null);

        TreeNodeBase item = app.FileSet.Items.Single();
        Assert.Equal(Path.Combine(folder.Path, "new_a.txt"), item.FullPath);
        Assert.Equal(ItemStatusKind.Success, item.Status.Kind);
        Assert.Equal("A", File.ReadAllText(item.FullPath));
        Assert.False(File.Exists(a));
        Assert.Contains("Rename finished.", app.LogPane.LogText);
    }

    [Fact]
    public async Task Rename_LeavesDuplicatesInPlace()
    {
        using TempFolder folder = new TempFolder();
        string a = folder.File("a.txt", "A"), b = folder.File("b.txt", "B");
        AppConfig app = Start(a, b);
        RenameRuleViewModel rule = (RenameRuleViewModel)app.RuleSet.Rules.Single();
        // The stop moves to the end, so the whole name becomes "same". Both files then aim at
        // same.txt; the first is renamed and the second keeps its place, marked Duplicate.
        rule.SelectedStopLocation = typeof(EndLocation);
        rule.TextValue = "same";

        await ((IAsyncRelayCommand)app.RenameCommand).ExecuteAsync(null);

        Assert.Equal("A", File.ReadAllText(Path.Combine(folder.Path, "same.txt")));
        Assert.Equal("B", File.ReadAllText(b));
        Assert.Equal("Duplicate", app.FileSet.Items[1].StateString);
    }

    [Fact]
    public async Task Cancel_EndsAPausedRunCleanly()
    {
        using TempFolder folder = new TempFolder();
        string a = folder.File("a.txt");
        AppConfig app = Start(a);

        // Pausing first keeps the rename from finishing before the cancel arrives. The log text
        // shows the cancel lands during the preview that RenameCommand runs.
        app.PauseCommand.Execute(null);
        Task rename = ((IAsyncRelayCommand)app.RenameCommand).ExecuteAsync(null);
        app.CancelCommand.Execute(null);
        await rename;

        Assert.True(File.Exists(a));
        Assert.False(app.IsPaused);
        // The cancelled item is left with no status text.
        Assert.Null(app.FileSet.Items.Single().Status.Text);
        Assert.Contains("Preview cancelled.", app.LogPane.LogText);
    }
}
