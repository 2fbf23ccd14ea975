/*
 * Exercises the renaming engine. Rules are set up through the view model and turned into models; a
 * FileRenamer with default options maps each source path to a new full path in PreviewAsync, and
 * RenameAsync applies such a map on disk and returns a result per old path. Preview tests cover
 * rule chaining, per-folder numbering, duplicates, disabled rules and relative paths. Rename tests
 * cover moving, copying, replacing, skipping, failures and case-only changes. Strategy tests call
 * RenameStrategy.ApplyAsync on one path without a renamer. Tests that touch the disk work inside a
 * TempFolder that is disposed when the test ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.DragDrop;
using Xunit;

public class RenamerTests
{
    /// <summary>
    /// Sets the same view-model properties the UI would and returns the model form, which is what
    /// PreviewAsync and ApplyAsync accept.
    /// </summary>
    private static SourceItem Rule(Action<RenameRuleViewModel> configure)
    {
        RenameRuleViewModel rule = new RenameRuleViewModel();
        configure(rule);
        return rule.ToModel();
    }

    /// <summary>
    /// No start or stop location is set, so the rule replaces the whole chosen part with the text,
    /// as the Strategy theory below expects.
    /// </summary>
    private static SourceItem TextRule(PathPart part, string text) => Rule(rule =>
    {
        rule.SelectedParts = part;
        rule.TextValue = text;
    });

    /// <summary>
    /// Every test builds its own renamer, so event handlers added in one test never fire in
    /// another.
    /// </summary>
    private static FileRenamer Renamer() => new FileRenamer(new RenameOptions(), new NameResolver());

    /// <summary>The path of a file relative to the program's folder, which the renamer takes relative paths against.</summary>
    private static string FromProgramFolder(string path) => Path.GetRelativePath(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule!.FileName)!, path);

    [Fact]
    public async Task Preview_ChainsTextAndPerFolderSequenceRules()
    {
        using TempFolder folder = new TempFolder();
        // b is passed relative to the program's folder while a and c are absolute, so one run
        // checks that a relative input is still resolved into folder A and numbered with it.
        string a = folder.File("A/a.txt"), b = FromProgramFolder(folder.File("A/b.txt")), c = folder.File("B/c.txt");
        // Rules apply in list order: "a" becomes "x_a" and then "x_a01". PerFolder restarts the
        // count at StartAt for each folder, and Padding 2 turns 1 into "01".
        List<SourceItem> rules = new List<SourceItem>
        {
            Rule(rule => { rule.TextValue = "x_"; rule.SelectedStopLocation = typeof(BeginningLocation); }),
            Rule(rule =>
            {
                rule.SelectedType = typeof(SequenceType);
                rule.SelectedStartLocation = typeof(EndLocation);
                rule.StartAt = 1;
                rule.StepBy = 1;
                rule.Padding = 2;
                rule.PerFolder = true;
            })
        };

        // The last argument is the pause token; null runs the preview without pausing.
        Dictionary<string, string> names = await Renamer().PreviewAsync(new List<string> { a, b, c }, rules, CancellationToken.None, null);

        Assert.Equal(Path.Combine(folder.Path, "A", "x_a01.txt"), names[a]);
        // The key is b's relative string exactly as given, but the value is an absolute path in A,
        // numbered 02 because b is the second file in that folder.
        Assert.Equal(Path.Combine(folder.Path, "A", "x_b02.txt"), names[b]);
        Assert.Equal(Path.Combine(folder.Path, "B", "x_c01.txt"), names[c]);
    }

    [Fact]
    public async Task Preview_DisabledRuleChangesNothing()
    {
        // The rule is disabled through its command before ToModel, so the preview is expected to
        // map the path to itself.
        SourceItem rule = Rule(rule => { rule.TextValue = "x"; rule.DisableRuleCommand.Execute(null); });

        Dictionary<string, string> names = await Renamer().PreviewAsync(new List<string> { "/d/a.txt" }, new List<SourceItem> { rule }, CancellationToken.None, null);

        Assert.Equal("/d/a.txt", names["/d/a.txt"]);
    }

    [Fact]
    public async Task Preview_ReportsLaterFilesReachingATakenNameAsDuplicates()
    {
        FileRenamer renamer = Renamer();
        List<ItemProcessedEventArgs> previewed = new List<ItemProcessedEventArgs>();
        renamer.FilePreviewed += (sender, args) => previewed.Add(args);

        // Both a.txt files reach /target/a.txt. The first claims the name, the second is flagged,
        // and /e/b.txt goes to /target/b.txt without a clash. The flag order below assumes
        // FilePreviewed fires once per file, in input order.
        await renamer.PreviewAsync(new List<string> { "/d/a.txt", "/e/a.txt", "/e/b.txt" }, new List<SourceItem> { TextRule(PathPart.Directory, "/target") }, CancellationToken.None, null);

        Assert.Equal(new[] { false, true, false }, previewed.Select(args => args.IsDuplicate));
        // A duplicate still reports the name it would have taken.
        Assert.Equal("/target/a.txt", previewed[1].NewName);
    }

    [Fact]
    public async Task Preview_RelativeRuleOutputIsTakenAgainstTheFormerFolder()
    {
        // "sub" is a relative directory and is resolved against the file's former folder /d, which
        // gives /d/sub/a.txt.
        Dictionary<string, string> names = await Renamer().PreviewAsync(new List<string> { "/d/a.txt" }, new List<SourceItem> { TextRule(PathPart.Directory, "sub") }, CancellationToken.None, null);

        Assert.Equal("/d/sub/a.txt", names["/d/a.txt"]);
    }

    [Fact]
    public async Task Rename_MovesFiles()
    {
        using TempFolder folder = new TempFolder();
        string a = folder.File("a.txt", "A");
        FileRenamer renamer = Renamer();
        Dictionary<string, string> names = await renamer.PreviewAsync(new List<string> { a }, new List<SourceItem> { TextRule(PathPart.Name, "b") }, CancellationToken.None, null);

        // The preview map, from old path to new full path, is the input RenameAsync expects.
        Dictionary<string, RenameResult> results = await renamer.RenameAsync(names, CancellationToken.None);

        Assert.Equal(RenameStatus.Succeeded, results[a].Status);
        Assert.False(File.Exists(a));
        // Finding the original content under the new name shows the file was moved, not recreated.
        Assert.Equal("A", File.ReadAllText(Path.Combine(folder.Path, "b.txt")));
    }

    [Fact]
    public async Task Rename_TakesARelativePathAgainstTheProgramsFolderAsThePreviewDoes()
    {
        using TempFolder folder = new TempFolder();
        // The input path is relative. The preview and the rename must both resolve it against the
        // program's folder, and the results stay keyed by the relative string.
        string relative = FromProgramFolder(folder.File("a.txt", "A"));
        FileRenamer renamer = Renamer();
        Dictionary<string, string> names = await renamer.PreviewAsync(new List<string> { relative }, new List<SourceItem> { TextRule(PathPart.Name, "b") }, CancellationToken.None, null);

        Dictionary<string, RenameResult> results = await renamer.RenameAsync(names, CancellationToken.None);

        Assert.Equal(RenameStatus.Succeeded, results[relative].Status);
        Assert.Equal("A", File.ReadAllText(Path.Combine(folder.Path, "b.txt")));
    }

    [Fact]
    public async Task Rename_WaitsForTheRequestHandlerToSkipAnItem()
    {
        using TempFolder folder = new TempFolder();
        string a = folder.File("a.txt");
        FileRenamer renamer = Renamer();
        // The delay means Skipped only comes out if RenameAsync awaits the async handler before it
        // reads Cancel.
        renamer.ItemRenameRequested += async request =>
        {
            await Task.Delay(50);
            request.Cancel = true;
        };

        // RenameAsync accepts any old-to-new map, so no preview is needed here.
        Dictionary<string, RenameResult> results = await renamer.RenameAsync(new Dictionary<string, string> { [a] = a + ".new" }, CancellationToken.None);

        Assert.Equal(RenameStatus.Skipped, results[a].Status);
        Assert.True(File.Exists(a));
    }

    [Fact]
    public async Task Rename_InCopyModeCopiesFilesAndFolders()
    {
        using TempFolder folder = new TempFolder();
        string file = folder.File("a.txt", "A");
        folder.File("dir/inner/c.txt", "C");
        string dir = Path.Combine(folder.Path, "dir");
        Dictionary<string, string> names = new Dictionary<string, string>
        {
            [file] = Path.Combine(folder.Path, "b.txt"),
            [dir] = Path.Combine(folder.Path, "copy")
        };

        // With CopyFiles set, sources stay where they are, and a folder is copied together with
        // its nested contents.
        Dictionary<string, RenameResult> results = await Renamer().RenameAsync(names, CancellationToken.None, null, new RenameSettings { CopyFiles = true });

        Assert.All(results.Values, result => Assert.Equal(RenameStatus.Succeeded, result.Status));
        Assert.True(File.Exists(file));
        Assert.Equal("A", File.ReadAllText(Path.Combine(folder.Path, "b.txt")));
        Assert.Equal("C", File.ReadAllText(Path.Combine(folder.Path, "copy", "inner", "c.txt")));
        Assert.True(File.Exists(Path.Combine(dir, "inner", "c.txt")));
    }

    [Fact]
    public async Task Rename_ReplacesAnExistingTargetUnlessTheCallerCancels()
    {
        using TempFolder folder = new TempFolder();
        string a = folder.File("a.txt", "A"), b = folder.File("b.txt", "B"), c = folder.File("c.txt", "C"), d = folder.File("d.txt", "D");
        FileRenamer renamer = Renamer();
        // The handler runs only for targets that already exist, here b and d. Cancelling for c
        // leaves both c and d untouched, while a replaces b.
        renamer.ItemReplacingFunc += request =>
        {
            request.Cancel = request.OldName == c;
            return Task.CompletedTask;
        };

        Dictionary<string, RenameResult> results = await renamer.RenameAsync(new Dictionary<string, string> { [a] = b, [c] = d }, CancellationToken.None);

        Assert.Equal(RenameStatus.Succeeded, results[a].Status);
        Assert.Equal("A", File.ReadAllText(b));
        Assert.Equal(RenameStatus.Skipped, results[c].Status);
        Assert.Equal("C", File.ReadAllText(c));
        Assert.Equal("D", File.ReadAllText(d));
    }

    [Fact]
    public async Task Rename_RecordsAFailureAndGoesOn()
    {
        using TempFolder folder = new TempFolder();
        string missing = Path.Combine(folder.Path, "missing.txt");
        string a = folder.File("a.txt");
        FileRenamer renamer = Renamer();
        List<RenameFailedEventArgs> failures = new List<RenameFailedEventArgs>();
        renamer.ItemManipulationFailed += (sender, args) => failures.Add(args);

        // The missing file comes first, so a's success shows the run carries on after a failure.
        Dictionary<string, RenameResult> results = await renamer.RenameAsync(new Dictionary<string, string> { [missing] = missing + ".new", [a] = a + ".new" }, CancellationToken.None);

        Assert.Equal(RenameStatus.Failed, results[missing].Status);
        Assert.IsType<FileNotFoundException>(results[missing].Error);
        // The exception object in the result is the same one passed to ItemManipulationFailed, and
        // that event fires once.
        Assert.Same(results[missing].Error, Assert.Single(failures).Error);
        Assert.Equal(RenameStatus.Succeeded, results[a].Status);
    }

    [Fact]
    public async Task Rename_TreatsACaseOnlyChangeAsARename()
    {
        using TempFolder folder = new TempFolder();
        string a = folder.File("a.txt", "A");
        string upper = Path.Combine(folder.Path, "A.txt");

        // On a file system that ignores case, a.txt and A.txt name the same entry. The rename is
        // still expected to run, leaving exactly one file, with the new casing.
        Dictionary<string, RenameResult> results = await Renamer().RenameAsync(new Dictionary<string, string> { [a] = upper }, CancellationToken.None);

        Assert.Equal(RenameStatus.Succeeded, results[a].Status);
        Assert.Equal(new[] { "A.txt" }, Directory.GetFiles(folder.Path).Select(Path.GetFileName));
    }

    [Fact]
    public async Task CancelledToken_EndsPreviewAndRenameWithTheirCancelledEvents()
    {
        FileRenamer renamer = Renamer();
        List<string> events = new List<string>();
        renamer.PipelineCancelled += (sender, args) => events.Add("preview");
        renamer.RenameCancelled += (sender, args) => events.Add("rename");
        // A token that is already cancelled makes each call throw and raise its own cancelled
        // event once, preview first, then rename.
        CancellationToken cancelled = new CancellationToken(true);

        await Assert.ThrowsAsync<TaskCanceledException>(() => renamer.PreviewAsync(new List<string> { "/d/a.txt" }, new List<SourceItem>(), cancelled, null));
        await Assert.ThrowsAsync<TaskCanceledException>(() => renamer.RenameAsync(new Dictionary<string, string> { ["/d/a.txt"] = "/d/b.txt" }, cancelled));

        Assert.Equal(new[] { "preview", "rename" }, events);
    }

    [Fact]
    public async Task PausedToken_HoldsThePreviewUntilResumed()
    {
        FileRenamer renamer = Renamer();
        PauseToken pause = new PauseToken();
        using SemaphoreSlim paused = new SemaphoreSlim(0);
        // The semaphore lets the test wait until the preview has actually reached the pause. The
        // pause is set before the preview starts.
        renamer.PipelinePaused += (sender, args) => paused.Release();
        pause.Pause();

        Task<Dictionary<string, string>> preview = Task.Run(() => renamer.PreviewAsync(new List<string> { "/d/a.txt" }, new List<SourceItem> { TextRule(PathPart.Name, "b") }, CancellationToken.None, pause));

        Assert.True(await paused.WaitAsync(TimeSpan.FromSeconds(10)));
        // The extra 100 ms would give a preview that ignored the pause time to finish, so not
        // being complete shows it is holding.
        await Task.Delay(100);
        Assert.False(preview.IsCompleted);
        pause.Resume();
        Assert.Equal("/d/b.txt", (await preview)["/d/a.txt"]);
    }

    [Theory]
    [InlineData((int)PathPart.Name, "/d/x.txt")]
    [InlineData((int)PathPart.Extension, "/d/a.x")]
    [InlineData((int)PathPart.NameAndExtension, "/d/x")]
    [InlineData((int)PathPart.Directory, "x/a.txt")]
    [InlineData((int)PathPart.DirectoryAndName, "x.txt")]
    [InlineData((int)PathPart.DirectoryAndNameAndExtension, "x")]
    public async Task Strategy_ReplacesTheWholeChosenPart(int part, string expected)
    {
        // Output is not resolved here. With the Directory part, "/d" becomes "x" and the result
        // stays relative, "x/a.txt"; resolving against the former folder happens in PreviewAsync
        // (see the relative-output test).
        string result = await new RenameStrategy().ApplyAsync(TextRule((PathPart)part, "x"), "/d/a.txt", new RenameProgress(), CancellationToken.None, null);

        Assert.Equal(expected, result);
    }

    [Fact]
    public async Task Strategy_PositionsCountFromEitherSideAndStayInsideThePart()
    {
        // In "abcdef", position 2 from the right lies after "abcd". Stop 99 runs past the part and
        // is held at the end of the name, so "ef" becomes "-" and ".txt" is untouched.
        SourceItem fromRight = Rule(rule =>
        {
            rule.TextValue = "-";
            rule.SelectedStartLocation = typeof(PositionLocation);
            rule.StartPosition = 2;
            rule.IsStartPositionFromTheRight = true;
            rule.SelectedStopLocation = typeof(PositionLocation);
            rule.StopPosition = 99;
        });

        string result = await new RenameStrategy().ApplyAsync(fromRight, "/d/abcdef.txt", new RenameProgress(), CancellationToken.None, null);

        Assert.Equal("/d/abcd-.txt", result);
    }

    [Fact]
    public async Task Strategy_StopBeforeStartInsertsAtTheStart()
    {
        // Start 3 lies after "abc" and stop 1 lies before it, so nothing is removed and "-" is
        // inserted at 3, giving "abc-def".
        SourceItem rule = Rule(rule =>
        {
            rule.TextValue = "-";
            rule.SelectedStartLocation = typeof(PositionLocation);
            rule.StartPosition = 3;
            rule.SelectedStopLocation = typeof(PositionLocation);
            rule.StopPosition = 1;
        });

        string result = await new RenameStrategy().ApplyAsync(rule, "/d/abcdef.txt", new RenameProgress(), CancellationToken.None, null);

        Assert.Equal("/d/abc-def.txt", result);
    }

    [Fact]
    public async Task Strategy_SequenceCountsByIndexWithStepAndPadding()
    {
        // Value = StartAt + Index × StepBy = 10 + 2 × 5 = 20, padded to 3 digits as "020". With no
        // locations set it replaces the whole name. PerFolder is off, so DirectoryIndex is not
        // used.
        SourceItem rule = Rule(rule =>
        {
            rule.SelectedType = typeof(SequenceType);
            rule.StartAt = 10;
            rule.StepBy = 5;
            rule.Padding = 3;
        });

        string result = await new RenameStrategy().ApplyAsync(rule, "/d/a.txt", new RenameProgress { Index = 2, DirectoryIndex = 0 }, CancellationToken.None, null);

        Assert.Equal("/d/020.txt", result);
    }
}
