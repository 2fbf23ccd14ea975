/*
 * Drives FileSetViewModel through its commands against a new temporary folder and recording fakes
 * for dialogs, clipboard, messages and the shell menu. An answer is queued on the fake dialogs
 * before each command that opens one, in the order they are dequeued. xUnit builds a new instance
 * per test, and every file set made through NewFileSet is kept so Dispose can reach it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.DragDrop;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Xunit;

public class FileSetTests : IDisposable
{
    /// <summary>
    /// Records the full paths it is given instead of opening a menu, so a test can see which
    /// entries reached the shell.
    /// </summary>
    private sealed class RecordingShellMenu : ShellMenuService
    {
        public List<string> Shown { get; } = new List<string>();

        public override void ShowContextMenu(IEnumerable<FileSystemInfo> entries, System.Drawing.Point point)
        {
            Shown.AddRange(entries.Select(entry => entry.FullName));
        }
    }

    private readonly TempFolder folder = new TempFolder();
    private readonly FakeFileDialogs dialogs = new FakeFileDialogs();
    private readonly FakeClipboard clipboard = new FakeClipboard();
    private readonly RecordingMessages messages = new RecordingMessages();
    private readonly RecordingShellMenu shellMenu = new RecordingShellMenu();
    private readonly FileSetViewModel fileSet;

    public FileSetTests()
    {
        fileSet = NewFileSet();
    }

    /// <summary>
    /// Filled by NewFileSet, including the file set made in the constructor.
    /// </summary>
    private readonly List<FileSetViewModel> built = new List<FileSetViewModel>();

    /// <summary>
    /// The file sets stop listening for LayoutSaveMessage, so a later test's message cannot
    /// write their settings file again once the folder is gone.
    /// </summary>
    public void Dispose()
    {
        built.ForEach(WeakReferenceMessenger.Default.UnregisterAll);
        folder.Dispose();
    }

    /// <summary>
    /// All file sets share the fakes and one settings path inside the folder, so a new file set
    /// reads the layout an earlier one saved.
    /// </summary>
    private FileSetViewModel NewFileSet()
    {
        FileSetViewModel created = new FileSetViewModel(clipboard, dialogs, new FileSetSerializer(), new RenameOptions(), messages, () => new FileSearchViewModel(), () => new FileItem(), new SettingsStore(Path.Combine(folder.Path, "settings.json")), shellMenu);
        built.Add(created);
        return created;
    }

    /// <summary>
    /// Queues the folder as the dialog's answer and expects the new group to be the last item.
    /// </summary>
    private FileSearchViewModel AddGroup(string path)
    {
        dialogs.Answers.Enqueue(path);
        fileSet.AddFileGroupCommand.Execute(null);
        return (FileSearchViewModel)fileSet.Items.Last();
    }

    private void Select(params TreeNodeBase[] nodes) => fileSet.HandleSelectedItemsChangedCommand.Execute(nodes.ToList());

    /// <summary>
    /// Compares file names only, since full paths hold the random folder name.
    /// </summary>
    private static IEnumerable<string> Names(IEnumerable<TreeNodeBase> nodes) => nodes.Select(node => Path.GetFileName(node.FullPath));

    [Fact]
    public async Task AddPasteAndDrop_PutTheExpectedNodesInItems()
    {
        string a = folder.File("a.txt"), b = folder.File("b.txt");
        dialogs.Answers.Enqueue(new List<string> { a, b });
        fileSet.AddFileCommand.Execute(null);
        dialogs.Answers.Enqueue(folder.Path);
        fileSet.AddFolderCommand.Execute(null);
        AddGroup(folder.Path);
        // With a file list on the clipboard its entries are added; with none, the text gives one
        // entry per line.
        clipboard.Files = new List<string> { "c" };
        await ((IAsyncRelayCommand)fileSet.PasteItemsCommand).ExecuteAsync(null);
        clipboard.Files = null;
        clipboard.Text = "d" + Environment.NewLine + "e";
        await ((IAsyncRelayCommand)fileSet.PasteItemsCommand).ExecuteAsync(null);
        fileSet.HandleDroppedItemsCommand.Execute(new[] { "f" });
        // Dropped text is split on both CRLF and LF, giving three entries.
        fileSet.HandleDroppedItemsCommand.Execute("g\r\nh\ni");

        // AddFolder and AddGroup both add folder.Path, but the first is expected to be a plain
        // FileItem at index 2, and only the group at index 3 lists the folder's files.
        Assert.Equal(new[] { a, b, folder.Path, folder.Path, "c", "d", "e", "f", "g", "h", "i" }, fileSet.Items.Select(item => item.FullPath));
        Assert.IsType<FileItem>(fileSet.Items[2]);
        Assert.Equal(new[] { "a.txt", "b.txt" }, Names(((FileSearchViewModel)fileSet.Items[3]).Items));
    }

    [Fact]
    public void FolderGroup_ListsTheEntriesItsSettingsSelectAndListsThemAgainOnRefresh()
    {
        folder.File("a.txt");
        folder.File("b.jpg");
        folder.File("sub/c.txt");
        FileSearchViewModel group = AddGroup(folder.Path);
        Assert.Equal(new[] { "a.txt", "b.jpg" }, Names(group.Items));

        group.FilterText = "*.txt";
        Assert.Equal(new[] { "a.txt" }, Names(group.Items));
        // Descendants reaches into sub while the *.txt filter still applies.
        group.SelectedDepthKind = TraversalScope.Descendants;
        Assert.Equal(new[] { "a.txt", "c.txt" }, Names(group.Items));
        // Directories only, with the filter cleared, gives just sub.
        group.SelectedKind = EntryKind.Directories;
        group.FilterText = null;
        Assert.Equal(new[] { "sub" }, Names(group.Items));
        group.SelectedKind = EntryKind.FilesAndDirectories;
        group.SelectedFilterKind = PatternSyntax.RegularExpression;
        // The expression matches names starting with b or s, among both files and folders.
        group.FilterText = "^[bs]";
        Assert.Equal(new[] { "b.jpg", "sub" }, Names(group.Items));

        folder.File("bb.txt");
        // The new file is checked only after RefreshAll, which lists the group again with its
        // current settings.
        fileSet.RefreshAllCommand.Execute(null);
        Assert.Equal(new[] { "b.jpg", "bb.txt", "sub" }, Names(group.Items));
    }

    [Fact]
    public void FolderGroup_WithAnUnfinishedRegularExpression_ListsNothingUntilItIsMended()
    {
        folder.File("k1.txt");
        FileSearchViewModel group = AddGroup(folder.Path);
        group.SelectedFilterKind = PatternSyntax.RegularExpression;
        // An unclosed group is not a valid expression; the group is expected to list nothing
        // instead of throwing, and a valid pattern lists again without another refresh.
        group.FilterText = "k(";

        fileSet.RefreshAllCommand.Execute(null);
        Assert.Empty(group.Items);
        group.FilterText = "k(1)";
        Assert.Equal(new[] { "k1.txt" }, Names(group.Items));
    }

    [Fact]
    public void CopySelected_PutsOnePathALine()
    {
        string a = folder.File("group/a.txt"), b = folder.File("group/b.txt");
        FileSearchViewModel group = AddGroup(Path.GetDirectoryName(a)!);
        fileSet.HandleDroppedItemsCommand.Execute("x");
        // Selected as x then the group; the group gives its listed files a and b, not its own
        // path, and every line, the last one too, ends with a new line.
        Select(fileSet.Items[1], group);

        fileSet.CopySelectedCommand.Execute(null);

        Assert.Equal("x" + Environment.NewLine + a + Environment.NewLine + b + Environment.NewLine, clipboard.Text);
    }

    [Fact]
    public async Task ExportThenImport_GivesBackTheEntries()
    {
        string a = folder.File("a.txt");
        fileSet.HandleDroppedItemsCommand.Execute(new[] { a, "rel/x.txt" });
        FileSearchViewModel group = AddGroup(folder.Path);
        group.SelectedDepthKind = TraversalScope.Descendants;
        group.SelectedKind = EntryKind.FilesAndDirectories;
        group.SelectedFilterKind = PatternSyntax.RegularExpression;
        group.FilterText = "a";
        List<NotificationMessage> notifications = new List<NotificationMessage>();
        WeakReferenceMessenger.Default.Register<NotificationMessage>(this, (recipient, message) => notifications.Add(message));
        // The set file sits in its own sub-folder, so the relative entry rel/x.txt is expected to
        // resolve against that folder after import, as the last path check shows.
        string setFile = Path.Combine(folder.Path, "sets", "set.lbfs");
        Directory.CreateDirectory(Path.GetDirectoryName(setFile)!);

        dialogs.Answers.Enqueue(setFile);
        await ((IAsyncRelayCommand)fileSet.ExportFileSetCommand).ExecuteAsync(null);
        WeakReferenceMessenger.Default.UnregisterAll(this);
        // A new file set imports, so its items come only from the set file.
        FileSetViewModel imported = NewFileSet();
        dialogs.Answers.Enqueue(new List<string> { setFile });
        await ((IAsyncRelayCommand)imported.ImportFileSetCommand).ExecuteAsync(null);

        // Export is expected to send exactly one notification, with Success as its action text and
        // actions attached, and no error message is shown.
        NotificationMessage notification = Assert.Single(notifications);
        Assert.Equal("Success", notification.ActionText);
        Assert.NotNull(notification.Actions);
        Assert.Equal(new[] { a, Path.Combine(folder.Path, "sets", "rel/x.txt"), folder.Path }, imported.Items.Select(item => item.FullPath));
        FileSearchViewModel importedGroup = Assert.IsType<FileSearchViewModel>(imported.Items[2]);
        // The group's depth, kind, pattern syntax and filter are expected to survive, so it lists
        // the same names as the original.
        Assert.Equal((TraversalScope.Descendants, EntryKind.FilesAndDirectories, PatternSyntax.RegularExpression, "a"), (importedGroup.SelectedDepthKind, importedGroup.SelectedKind, importedGroup.SelectedFilterKind, importedGroup.FilterText));
        Assert.Equal(Names(group.Items), Names(importedGroup.Items));
        Assert.Empty(messages.Shown);
    }

    [Fact]
    public void MoveCommands_ReorderTheSelection()
    {
        fileSet.HandleDroppedItemsCommand.Execute("a\nb\nc\nd\ne");
        TreeNodeBase b = fileSet.Items[1], d = fileSet.Items[3];
        // Selected d then b, yet moving to the top gives b, d: the selection keeps its list order,
        // not the order it was picked in.
        Select(d, b);

        fileSet.MoveSelectedToTopCommand.Execute(null);
        Assert.Equal(new[] { "b", "d", "a", "c", "e" }, Names(fileSet.Items));
        // Down by one from b, d, a, c, e gives a, b, d, c, e, so the lower item moves first and
        // the pair stays together; up from a, c, e, b, d likewise gives a, c, b, d, e.
        fileSet.MoveSelectedDownCommand.Execute(null);
        Assert.Equal(new[] { "a", "b", "d", "c", "e" }, Names(fileSet.Items));
        fileSet.MoveSelectedToBottomCommand.Execute(null);
        Assert.Equal(new[] { "a", "c", "e", "b", "d" }, Names(fileSet.Items));
        fileSet.MoveSelectedUpCommand.Execute(null);
        Assert.Equal(new[] { "a", "c", "b", "d", "e" }, Names(fileSet.Items));
    }

    [Fact]
    public void RemoveCommands_RemoveAndDisposeTheNodes()
    {
        folder.File("a.txt");
        FileSearchViewModel first = AddGroup(folder.Path), second = AddGroup(folder.Path);
        fileSet.HandleDroppedItemsCommand.Execute("x");
        Select(first);

        fileSet.RemoveSelectedCommand.Execute(null);
        // Removing the first group leaves the second group and x; the removed group's Items being
        // empty is the disposal checked here.
        Assert.Equal(new TreeNodeBase[] { second, fileSet.Items[1] }, fileSet.Items);
        Assert.Empty(first.Items);
        fileSet.RemoveAllCommand.Execute(null);
        Assert.Empty(fileSet.Items);
        Assert.Empty(second.Items);
    }

    [Fact]
    public void Layout_SavedThroughTheMessengerIsRestoredAndResetGivesTheDefaults()
    {
        fileSet.IsPathColumnVisible = false;
        fileSet.IsCreatedColumnVisible = true;
        fileSet.StatusColumnWidth = 77.5;

        // Sending LayoutSaveMessage makes the registered file set write its columns to
        // settings.json, which the new file set reads; PathColumnWidth was never changed and is
        // expected at 400.
        WeakReferenceMessenger.Default.Send(new LayoutSaveMessage());
        FileSetViewModel restored = NewFileSet();

        Assert.Equal((false, true, 77.5, 400.0), (restored.IsPathColumnVisible, restored.IsCreatedColumnVisible, restored.StatusColumnWidth, restored.PathColumnWidth));
        restored.ResetColumnsCommand.Execute(null);
        // Reset is expected to give the path column shown, the created column hidden and a status
        // width of 120.
        Assert.Equal((true, false, 120.0), (restored.IsPathColumnVisible, restored.IsCreatedColumnVisible, restored.StatusColumnWidth));
    }

    [Fact]
    public void ShellMenu_GetsTheSelectedEntriesThatExistOnceEach()
    {
        string a = folder.File("group/a.txt"), b = folder.File("b.txt");
        FileSearchViewModel group = AddGroup(Path.GetDirectoryName(a)!);
        fileSet.HandleDroppedItemsCommand.Execute(new[] { a, b, Path.Combine(folder.Path, "missing.txt") });
        // Everything is selected: the group, whose files include a, then a, b and a missing path.
        // The menu is expected to get a and b once each, in any order, and neither the group's
        // folder nor the missing file.
        Select(fileSet.Items.ToArray());

        fileSet.ShellContextMenuCommand.Execute(new System.Drawing.Point(10, 20));

        Assert.Equal(new[] { a, b }.Order(StringComparer.Ordinal), shellMenu.Shown.Order(StringComparer.Ordinal));
    }
}
