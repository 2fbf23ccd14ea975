using System;
using System.Collections.Generic;
using System.IO;
using App.DragDrop;
using Xunit;

// The messenger is shared by the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A folder of its own under the system's temporary folder, deleted at the end.
/// </summary>
internal sealed class TempFolder : IDisposable
{
    public TempFolder()
    {
        Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "renamer-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path);
    }

    public string Path { get; }

    /// <summary>Creates a file (and its folders) under this folder and gives its full path.</summary>
    public string File(string relativePath, string content = "")
    {
        string fullPath = System.IO.Path.Combine(Path, relativePath);
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fullPath)!);
        System.IO.File.WriteAllText(fullPath, content);
        return fullPath;
    }

    public void Dispose()
    {
        Directory.Delete(Path, true);
    }
}

/// <summary>Stands in for the file dialogs: answers what the test queued; null is a cancel.</summary>
internal sealed class FakeFileDialogs : FileDialogService
{
    public Queue<object?> Answers { get; } = new Queue<object?>();

    public override List<string>? OpenFiles(string? title, string? initialDirectory, string? fileName, List<FileFilter> filters, int? filterIndex, bool multiselect)
    {
        return (List<string>?)Answers.Dequeue();
    }

    public override string? SaveFile(string? title, string? initialDirectory, string? fileName, List<FileFilter> filters, int? filterIndex, string? defaultExtension)
    {
        return (string?)Answers.Dequeue();
    }

    public override string? SelectFolder(string? title, string? initialDirectory)
    {
        return (string?)Answers.Dequeue();
    }
}

/// <summary>Stands in for the clipboard.</summary>
internal sealed class FakeClipboard : ClipboardService
{
    public string? Text { get; set; }

    public List<string>? Files { get; set; }

    public override void SetText(string text) => Text = text;

    public override string? GetText() => Text;

    public override List<string>? GetFileDropList() => Files;
}

internal sealed class RecordingMessages : IMessageService
{
    public List<string> Shown { get; } = new List<string>();

    public void ShowMessage(string message, string title, DialogIcon icon, IEnumerable<DialogButton>? buttons, string identifier)
    {
        Shown.Add(message);
    }
}
