using System;

/// <summary>
/// Progress of one file through a preview: its place in the whole list and in its own folder.
/// </summary>
internal sealed class RenameProgress
{
    public int Index { get; init; }

    public int Total { get; init; }

    public int DirectoryIndex { get; init; }
}

internal sealed class RenameOptions
{
    public bool IsCaseSensitive { get; set; }
}

internal sealed class RenameSettings
{
    public bool CopyFiles { get; set; }
}

/// <summary>
/// Old and new name of an item that is about to be, or was, renamed, moved or copied.
/// </summary>
internal class ItemEventArgs : EventArgs
{
    public string OldName { get; init; }

    public string NewName { get; init; }

    public bool IsCopy { get; init; }
}

internal sealed class RenamingEventArgs : ItemEventArgs
{
}

internal sealed class RenamedEventArgs : ItemEventArgs
{
}

internal sealed class SkippedEventArgs : ItemEventArgs
{
}

internal sealed class RenameFailedEventArgs : ItemEventArgs
{
    public Exception Error { get; init; }
}

internal sealed class RenameResult
{
    public App.DragDrop.RenameStatus Status { get; init; }

    public string OldName { get; init; }

    public string NewName { get; init; }

    public bool IsCopy { get; init; }

    public Exception Error { get; init; }
}

/// <summary>
/// A request the caller answers before an item is renamed: Cancel skips the item, Abort stops the
/// whole batch.
/// </summary>
internal class RenameRequestArgs : ItemEventArgs
{
    public bool Abort { get; set; }

    public bool Cancel { get; set; }
}

/// <summary>
/// Asks whether an existing target may be replaced; it is, unless the caller cancels.
/// </summary>
internal sealed class DirectoryRenameRequest : RenameRequestArgs
{
    public DirectoryRenameRequest(bool replace)
    {
        Cancel = !replace;
    }

    public bool IsDirectory { get; init; }
}

internal sealed class RenameFailureRequest : RenameRequestArgs
{
    public bool Retry { get; set; }
}

internal sealed class FileStartingEventArgs : EventArgs
{
    public string FilePath { get; init; }
}

internal sealed class FileProcessingEventArgs : EventArgs
{
    public string FilePath { get; init; }

    public string CurrentName { get; init; }
}

internal sealed class FileProcessedEventArgs : EventArgs
{
    public string FilePath { get; init; }

    public NamedProviderBase Provider { get; init; }

    public string ResolvedName { get; init; }

    public string Result { get; init; }

    public string NewName { get; init; }
}

internal sealed class ItemProcessedEventArgs : EventArgs
{
    public string FilePath { get; init; }

    public string NewName { get; init; }

    public bool IsDuplicate { get; init; }
}

internal class ErrorEventArgs : EventArgs
{
    public Exception Exception { get; init; }
}

internal sealed class CollectionErrorEventArgs : ErrorEventArgs
{
}
