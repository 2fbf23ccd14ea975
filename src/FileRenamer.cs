using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using App.DragDrop;

/// <summary>
/// Runs a sequence of rename rules over files to preview and apply new names.
/// </summary>
internal sealed partial class FileRenamer : RenamerBase
{
    protected readonly RenameOptions Options;
    protected readonly NameResolver Resolver;

    /// <summary>
    /// Event: Occurs when a preview is started.
    /// </summary>
    public event EventHandler PreviewStarted;

    /// <summary>
    /// Event: Occurs when the preview is paused.
    /// </summary>
    public event EventHandler PipelinePaused;

    /// <summary>
    /// Event: Occurs when the preview has resumed (if previously paused).
    /// </summary>
    public event EventHandler PipelineResumed;

    /// <summary>
    /// Event: Occurs when an error occurs during the preview.
    /// </summary>
    public event EventHandler<ErrorEventArgs> PipelineError;

    /// <summary>
    /// Event: Occurs when the preview has been cancelled.
    /// </summary>
    public event EventHandler PipelineCancelled;

    /// <summary>
    /// Event: Occurs after the preview has finished.
    /// </summary>
    public event EventHandler PipelineFinished;

    /// <summary>
    /// Event: Occurs before a rule is applied to a file.
    /// </summary>
    public event EventHandler<FileProcessingEventArgs> FileManipulating;

    /// <summary>
    /// Event: Occurs after a rule has been applied to a file.
    /// </summary>
    public event EventHandler<FileProcessedEventArgs> FileManipulated;

    /// <summary>
    /// Event: Occurs when a new file is about to be processed.
    /// </summary>
    public event EventHandler<FileStartingEventArgs> FileProcessing;

    /// <summary>
    /// Event: Occurs after a file has been previewed, telling whether its new name is a duplicate.
    /// </summary>
    public event EventHandler<ItemProcessedEventArgs> FilePreviewed;

    /// <summary>
    /// Event: Occurs when renaming is started.
    /// </summary>
    public event EventHandler RenameStarted;

    /// <summary>
    /// Event: Occurs when renaming is paused.
    /// </summary>
    public event EventHandler RenamePaused;

    /// <summary>
    /// Event: Occurs when renaming has resumed (if previously paused).
    /// </summary>
    public event EventHandler RenameResumed;

    /// <summary>
    /// Event: Occurs when an error occurs during renaming.
    /// </summary>
    public event EventHandler<CollectionErrorEventArgs> RenameError;

    /// <summary>
    /// Event: Occurs when renaming has been cancelled.
    /// </summary>
    public event EventHandler RenameCancelled;

    /// <summary>
    /// Event: Occurs after all files have been processed and renamed.
    /// </summary>
    public event EventHandler FilesManipulated;

    /// <summary>
    /// Event: Occurs before a file or folder is renamed, moved or copied.
    /// </summary>
    public event EventHandler<RenamingEventArgs> ItemManipulating;

    /// <summary>
    /// Function delegate used to let the caller skip or abort an item before it is renamed.
    /// </summary>
    public event Func<RenameRequestArgs, Task> ItemRenameRequested;

    /// <summary>
    /// Function delegate used when an existing file or folder is about to be replaced.
    /// </summary>
    public event Func<DirectoryRenameRequest, Task> ItemReplacingFunc;

    /// <summary>
    /// Event: Occurs after a file or folder was successfully renamed, moved or copied.
    /// </summary>
    public event EventHandler<RenamedEventArgs> ItemManipulated;

    /// <summary>
    /// Function delegate used when an item has failed to be manipulated during manipulation.
    /// </summary>
    public event Func<RenameFailureRequest, Task> ItemManipulationFailedFunc;

    /// <summary>
    /// Event: Occurs after a file or folder failed to be renamed, moved or copied.
    /// </summary>
    public event EventHandler<RenameFailedEventArgs> ItemManipulationFailed;

    /// <summary>
    /// Event: Occurs when the new name of an item equals its current name.
    /// </summary>
    public event EventHandler<UnchangedEventArgs> ItemUnchanged;

    /// <summary>
    /// Event: Occurs after a file or folder was skipped.
    /// </summary>
    public event EventHandler<SkippedEventArgs> ItemManipulationSkipped;

    public FileRenamer(RenameOptions options, NameResolver resolver)
    {
        Options = options;
        Resolver = resolver;
    }

    /// <summary>
    /// Generate a preview of how the filenames will look.
    /// </summary>
    /// <param name="filePaths">A collection of filenames.</param>
    /// <param name="items">A collection of rename rules.</param>
    /// <param name="cancellationToken">A token to notify when the operation has been cancelled.</param>
    /// <param name="pauseToken">A token to pause, or resume, normal operation.</param>
    /// <returns>A collection of filename mappings (old filename to new filename).</returns>
    public async Task<Dictionary<string, string>> PreviewAsync(List<string> filePaths, List<SourceItem> items, CancellationToken cancellationToken, PauseToken pauseToken)
    {
        PreviewStarted?.Invoke(this, EventArgs.Empty);
        try
        {
            if (filePaths == null)
                throw new ArgumentNullException(StringDecoder.Decode(-1537765690));
            if (items == null)
                throw new ArgumentNullException(StringDecoder.Decode(-1537765685));
            if (cancellationToken.IsCancellationRequested)
                throw new TaskCanceledException();
            if (pauseToken != null && pauseToken.IsPaused)
            {
                PipelinePaused?.Invoke(this, EventArgs.Empty);
                await pauseToken.WaitIfPausedAsync();
                PipelineResumed?.Invoke(this, EventArgs.Empty);
            }
            // Keys and new names compare case-insensitively unless IsCaseSensitive is set, so
            // "A.txt" and "a.txt" count as the same entry and as duplicates of each other.
            Dictionary<string, string> names = new Dictionary<string, string>(StringComparer.Create(CultureInfo.InvariantCulture, !Options.IsCaseSensitive));
            HashSet<string> seenNames = new HashSet<string>(StringComparer.Create(CultureInfo.InvariantCulture, !Options.IsCaseSensitive));
            Dictionary<string, int> directoryCounts = new Dictionary<string, int>(StringComparer.Create(CultureInfo.InvariantCulture, !Options.IsCaseSensitive));
            // Relative paths are combined with the executable's folder, not the working directory.
            // A rooted path passed to Path.Combine replaces this base entirely.
            string baseDirectory = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            foreach (string filePath in filePaths)
            {
                // Each entry starts mapped to its full path, so the first enabled rule sees the
                // combined path as its current name.
                string fullPath = Path.Combine(baseDirectory, filePath);
                // Duplicate input paths, including case variants when comparison ignores case,
                // keep only their first occurrence.
                if (!names.ContainsKey(filePath))
                    names.Add(filePath, fullPath);
            }
            // Starts at -1 so the increment before any rule runs makes the first file index 0.
            int index = -1;
            foreach (KeyValuePair<string, string> entry in names)
            {
                if (cancellationToken.IsCancellationRequested)
                    throw new TaskCanceledException();
                if (pauseToken != null && pauseToken.IsPaused)
                {
                    PipelinePaused?.Invoke(this, EventArgs.Empty);
                    await pauseToken.WaitIfPausedAsync();
                    PipelineResumed?.Invoke(this, EventArgs.Empty);
                }
                FileProcessing?.Invoke(this, new FileStartingEventArgs { FilePath = entry.Key });
                index++;
                // The folder is taken from the input path resolved against the executable's folder,
                // as the names above are.
                string directory = Path.GetDirectoryName(Path.GetFullPath(Path.Combine(baseDirectory, entry.Key)));
                // The first file seen in a folder gets DirectoryIndex 0, and each later file in
                // that same folder gets one more. Three files in one folder get 0, 1 and 2.
                if (!directoryCounts.ContainsKey(directory))
                    directoryCounts.Add(directory, 0);
                else
                    directoryCounts[directory] = directoryCounts[directory] + 1;
                foreach (SourceItem item in items)
                {
                    if (cancellationToken.IsCancellationRequested)
                        throw new TaskCanceledException();
                    if (pauseToken != null && pauseToken.IsPaused)
                    {
                        PipelinePaused?.Invoke(this, EventArgs.Empty);
                        await pauseToken.WaitIfPausedAsync();
                        PipelineResumed?.Invoke(this, EventArgs.Empty);
                    }
                    // A disabled rule is passed over after the cancel and pause checks, so even
                    // disabled rules give a point to stop or pause.
                    if (!item.IsEnabled)
                        continue;
                    // Rules are chained: each one starts from the name the previous enabled rule
                    // produced.
                    string currentName = names[entry.Key];
                    FileManipulating?.Invoke(this, new FileProcessingEventArgs
                    {
                        FilePath = entry.Key,
                        CurrentName = names[entry.Key]
                    });
                    RenameProgress progress = new RenameProgress
                    {
                        Index = index,
                        Total = names.Count,
                        DirectoryIndex = directoryCounts[directory]
                    };
                    // A fresh strategy is created for every file and rule, so no strategy state
                    // carries over between files.
                    RenameStrategy strategy = item.Provider.CreateStrategy.Invoke();
                    string resolvedName = await Resolver.ResolveAsync(currentName, item.Provider);
                    string result = await strategy.ApplyAsync(item, resolvedName, progress, cancellationToken, pauseToken);
                    // The rule's output is merged with the name held before this rule through
                    // ComposeName, not with the resolved name.
                    string newName = ComposeName(names[entry.Key], result, item.Provider);
                    names[entry.Key] = newName;
                    FileManipulated?.Invoke(this, new FileProcessedEventArgs
                    {
                        FilePath = entry.Key,
                        Provider = item.Provider,
                        ResolvedName = resolvedName,
                        Result = result,
                        NewName = newName
                    });
                }
                // Only the first file to reach a given new name is unflagged; every later file
                // with the same name is reported as a duplicate. The map is still returned with
                // all entries.
                bool isDuplicate = seenNames.Contains(names[entry.Key]);
                if (!isDuplicate)
                    seenNames.Add(names[entry.Key]);
                FilePreviewed?.Invoke(this, new ItemProcessedEventArgs
                {
                    FilePath = entry.Key,
                    NewName = names[entry.Key],
                    IsDuplicate = isDuplicate
                });
            }
            PipelineFinished?.Invoke(this, EventArgs.Empty);
            return names;
        }
        catch (TaskCanceledException)
        {
            PipelineCancelled?.Invoke(this, EventArgs.Empty);
            throw;
        }
        catch (Exception ex)
        {
            PipelineError?.Invoke(this, new ErrorEventArgs { Exception = ex });
            throw;
        }
    }

    /// <summary>
    /// Manipulate the filenames by renaming them.
    /// </summary>
    /// <param name="renames">The filename mappings (old filename to new filename).</param>
    /// <param name="cancellationToken">A token to notify when the operation has been cancelled.</param>
    /// <param name="pauseToken">A token to pause or resume normal operation.</param>
    /// <param name="settings">The settings that tell whether items are copied instead of moved.</param>
    /// <returns>A <see cref="T:System.Collections.Generic.Dictionary`2" /> filled with the result of each item.</returns>
    public async Task<Dictionary<string, RenameResult>> RenameAsync(Dictionary<string, string> renames, CancellationToken cancellationToken, PauseToken pauseToken = null, RenameSettings settings = null)
    {
        RenameStarted?.Invoke(this, EventArgs.Empty);
        try
        {
            if (renames == null)
                throw new ArgumentNullException(StringDecoder.Decode(-1537765633));
            if (cancellationToken.IsCancellationRequested)
                throw new TaskCanceledException();
            if (pauseToken != null && pauseToken.IsPaused)
            {
                RenamePaused?.Invoke(this, EventArgs.Empty);
                await pauseToken.WaitIfPausedAsync();
                RenameResumed?.Invoke(this, EventArgs.Empty);
            }
            // Results use the same case rule as the preview, so keys differing only in case
            // collapse to a single entry.
            Dictionary<string, RenameResult> results = new Dictionary<string, RenameResult>(StringComparer.Create(CultureInfo.InvariantCulture, !Options.IsCaseSensitive));
            string baseDirectory = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            foreach (string key in renames.Keys)
            {
                // Each key starts with a null result. An entry stays null only if the loop stops
                // early by throwing, and then the map is not returned.
                if (!results.ContainsKey(key))
                    results.Add(key, null);
            }
            foreach (KeyValuePair<string, RenameResult> entry in results)
            {
                if (cancellationToken.IsCancellationRequested)
                    throw new TaskCanceledException();
                if (pauseToken != null && pauseToken.IsPaused)
                {
                    RenamePaused?.Invoke(this, EventArgs.Empty);
                    await pauseToken.WaitIfPausedAsync();
                    RenameResumed?.Invoke(this, EventArgs.Empty);
                }
                string source = entry.Key;
                // Both sides are combined with the executable's folder, matching the full paths
                // that PreviewAsync builds.
                string sourcePath = Path.Combine(baseDirectory, source);
                string target = renames[entry.Key];
                string fullName = Path.Combine(baseDirectory, target);
                ItemManipulating?.Invoke(this, new RenamingEventArgs
                {
                    OldName = source,
                    NewName = fullName,
                    IsCopy = settings?.CopyFiles ?? false
                });
                // The comparison is ordinal, so a change of case alone is still treated as a
                // rename.
                if (string.Equals(sourcePath, fullName, StringComparison.Ordinal))
                {
                    ItemUnchanged?.Invoke(this, new UnchangedEventArgs
                    {
                        OldName = source,
                        NewName = fullName,
                        IsCopy = settings?.CopyFiles ?? false
                    });
                    results[entry.Key] = new RenameResult
                    {
                        Status = RenameStatus.NoChange,
                        OldName = source,
                        NewName = fullName,
                        IsCopy = settings?.CopyFiles ?? false
                    };
                    continue;
                }
                RenameRequestArgs request = new RenameRequestArgs
                {
                    OldName = source,
                    NewName = fullName,
                    IsCopy = settings?.CopyFiles ?? false
                };
                // The returned task is awaited, so a handler may await before it sets Abort or
                // Cancel.
                await (ItemRenameRequested?.Invoke(request) ?? Task.CompletedTask);
                // Abort stops the whole batch through the cancellation path; Cancel skips just
                // this item.
                if (request.Abort)
                    throw new TaskCanceledException();
                if (request.Cancel)
                {
                    ItemManipulationSkipped?.Invoke(this, new SkippedEventArgs
                    {
                        OldName = source,
                        NewName = fullName,
                        IsCopy = settings?.CopyFiles ?? false
                    });
                    results[entry.Key] = new RenameResult
                    {
                        Status = RenameStatus.Skipped,
                        OldName = source,
                        NewName = fullName,
                        IsCopy = settings?.CopyFiles ?? false
                    };
                    continue;
                }
                bool retry;
                do
                {
                    retry = false;
                    try
                    {
                        bool isDirectory = Directory.Exists(sourcePath);
                        bool isFileDest = File.Exists(fullName);
                        bool isDirectoryDest = Directory.Exists(fullName);
                        // True when case is ignored and the two paths differ only in letter case.
                        // Such a target looks like it exists already, because it is the source
                        // itself.
                        bool caseOnlyChange = !Options.IsCaseSensitive && !string.Equals(sourcePath, fullName, StringComparison.Ordinal) && string.Equals(sourcePath, fullName, StringComparison.OrdinalIgnoreCase);
                        // A case-only change skips the replace prompt, so the source is never
                        // deleted as if it were a separate target.
                        if ((isFileDest || isDirectoryDest) && !caseOnlyChange)
                        {
                            DirectoryRenameRequest replaceRequest = new DirectoryRenameRequest(true)
                            {
                                OldName = source,
                                NewName = fullName,
                                IsDirectory = isDirectoryDest
                            };
                            // Without a handler the request keeps its defaults and the existing
                            // target is deleted.
                            await (ItemReplacingFunc?.Invoke(replaceRequest) ?? Task.CompletedTask);
                            if (replaceRequest.Abort)
                                throw new TaskCanceledException();
                            if (replaceRequest.Cancel)
                            {
                                ItemManipulationSkipped?.Invoke(this, new SkippedEventArgs
                                {
                                    OldName = source,
                                    NewName = fullName,
                                    IsCopy = settings?.CopyFiles ?? false
                                });
                                results[entry.Key] = new RenameResult
                                {
                                    Status = RenameStatus.Skipped,
                                    OldName = source,
                                    NewName = fullName,
                                    IsCopy = settings?.CopyFiles ?? false
                                };
                                // Inside a do-while, continue jumps to the condition; retry is
                                // false here, so the loop ends and the next item starts.
                                continue;
                            }
                            // Existence and deletion both use the full path.
                            if (isFileDest && File.Exists(fullName))
                                File.Delete(fullName);
                            else if (isDirectoryDest && Directory.Exists(fullName))
                                Directory.Delete(fullName, true);
                        }
                        // A case-only change is always moved, even in copy mode, since copying a
                        // name onto itself would not change its case.
                        if ((settings?.CopyFiles ?? false) && !caseOnlyChange)
                        {
                            if (isDirectory)
                                FileOperations.CopyDirectory(sourcePath, fullName, true, false, null);
                            else
                                File.Copy(sourcePath, fullName, true);
                        }
                        else if (isDirectory)
                            Directory.Move(sourcePath, fullName);
                        else
                            File.Move(sourcePath, fullName);
                        ItemManipulated?.Invoke(this, new RenamedEventArgs
                        {
                            OldName = source,
                            NewName = fullName,
                            IsCopy = settings?.CopyFiles ?? false
                        });
                        results[entry.Key] = new RenameResult
                        {
                            Status = RenameStatus.Succeeded,
                            OldName = source,
                            NewName = fullName,
                            IsCopy = settings?.CopyFiles ?? false
                        };
                    }
                    catch (TaskCanceledException)
                    {
                        throw;
                    }
                    catch (Exception exception)
                    {
                        RenameFailureRequest failure = new RenameFailureRequest
                        {
                            OldName = source,
                            NewName = fullName,
                            IsCopy = settings?.CopyFiles ?? false
                        };
                        // Without a handler, the item is recorded as failed and the batch goes on.
                        await (ItemManipulationFailedFunc?.Invoke(failure) ?? Task.CompletedTask);
                        if (failure.Abort)
                            throw new TaskCanceledException();
                        if (failure.Retry)
                        {
                            retry = true;
                            // Retry reruns the whole attempt from the existence checks, so a
                            // target that changed since the last try is seen anew.
                            continue;
                        }
                        ItemManipulationFailed?.Invoke(this, new RenameFailedEventArgs
                        {
                            OldName = source,
                            NewName = fullName,
                            Error = exception,
                            IsCopy = settings?.CopyFiles ?? false
                        });
                        // A failed item does not stop the batch; the error is kept in its result.
                        results[entry.Key] = new RenameResult
                        {
                            Status = RenameStatus.Failed,
                            Error = exception,
                            OldName = source,
                            NewName = fullName,
                            IsCopy = settings?.CopyFiles ?? false
                        };
                    }
                }
                while (retry);
            }
            FilesManipulated?.Invoke(this, EventArgs.Empty);
            return results;
        }
        catch (TaskCanceledException)
        {
            RenameCancelled?.Invoke(this, EventArgs.Empty);
            throw;
        }
        catch (Exception ex)
        {
            RenameError?.Invoke(this, new CollectionErrorEventArgs { Exception = ex });
            throw;
        }
    }
}
