/*
 * Drives previews and renames from the window. Each run goes through RunAsync, which hands a fresh
 * cancellation token and the shared pause token to FileRenamer on a worker thread and turns a
 * thrown run into null. A preview clears statuses, new paths and the duplicate set, then writes
 * each returned new path into the file set, while OnFilePreviewed fills the duplicate set as
 * clashes are reported. A rename previews again, drops the duplicates, renames the rest and writes
 * each outcome back as a status. The constructor turns renamer events into log lines, and the
 * pause and cancel commands act on whichever run is active.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace App.DragDrop
{
    /// <summary>
    /// The main window's view model: the file set, the rule set and the log pane, and the preview
    /// and rename that run FileRenamer over them, with pause, resume and cancel.
    /// </summary>
    internal sealed class AppConfig : ObservableObject
    {
        private readonly FileRenamer renamer;
        /// <summary>
        /// One pause token serves every run; RunAsync resumes it when a run ends.
        /// </summary>
        private readonly PauseToken pauseToken = new PauseToken();
        /// <summary>
        /// Old paths whose previewed new name clashes, filled by OnFilePreviewed during a preview
        /// and emptied when the next preview starts.
        /// </summary>
        private readonly HashSet<string> duplicates = new HashSet<string>();
        /// <summary>
        /// Set only while a run is active and null otherwise, so Cancel between runs only clears
        /// the pause state.
        /// </summary>
        private CancellationTokenSource cancellation;
        private bool copyFiles;
        private bool isPaused;
        private ICommand previewCommand;
        private ICommand renameCommand;
        private ICommand pauseCommand;
        private ICommand cancelCommand;

        public AppConfig(FileSetViewModel fileSet, RuleSetViewModel ruleSet, LogPaneViewModel logPane, FileRenamer renamer, ISettingsService settings)
        {
            FileSet = fileSet;
            RuleSet = ruleSet;
            LogPane = logPane;
            Settings = settings;
            this.renamer = renamer;
            // The preview's lifecycle arrives as the Pipeline events; each event here becomes one
            // log line whose severity follows its outcome.
            renamer.PreviewStarted += (sender, args) => Log("Preview started.", LogSeverity.Information);
            renamer.PipelinePaused += (sender, args) => Log("Preview paused.", LogSeverity.Information);
            renamer.PipelineResumed += (sender, args) => Log("Preview resumed.", LogSeverity.Information);
            renamer.PipelineCancelled += (sender, args) => Log("Preview cancelled.", LogSeverity.Warning);
            renamer.PipelineError += (sender, args) => Log("Preview failed: " + args.Exception.Message, LogSeverity.Error);
            renamer.PipelineFinished += (sender, args) => Log("Preview finished.", LogSeverity.Information);
            renamer.FilePreviewed += OnFilePreviewed;
            renamer.RenameStarted += (sender, args) => Log("Rename started.", LogSeverity.Information);
            renamer.RenamePaused += (sender, args) => Log("Rename paused.", LogSeverity.Information);
            renamer.RenameResumed += (sender, args) => Log("Rename resumed.", LogSeverity.Information);
            renamer.RenameCancelled += (sender, args) => Log("Rename cancelled.", LogSeverity.Warning);
            renamer.RenameError += (sender, args) => Log("Rename failed: " + args.Exception.Message, LogSeverity.Error);
            renamer.FilesManipulated += (sender, args) => Log("Rename finished.", LogSeverity.Information);
            // IsCopy picks the verb: a copy with old name a.txt and new name b.txt logs "Copied
            // a.txt to b.txt".
            renamer.ItemManipulated += (sender, args) => Log((args.IsCopy ? "Copied " : "Renamed ") + args.OldName + " to " + args.NewName, LogSeverity.Information);
            renamer.ItemManipulationFailed += (sender, args) => Log("Could not rename " + args.OldName + ": " + args.Error.Message, LogSeverity.Error);
            renamer.ItemManipulationSkipped += (sender, args) => Log("Skipped " + args.OldName, LogSeverity.Warning);
            // Unchanged entries log at Debug, the lowest severity.
            renamer.ItemUnchanged += (sender, args) => Log("Unchanged " + args.OldName, LogSeverity.Debug);
        }

        public FileSetViewModel FileSet { get; }

        public RuleSetViewModel RuleSet { get; }

        public LogPaneViewModel LogPane { get; }

        public ISettingsService Settings { get; }

        public bool CopyFiles
        {
            get => copyFiles;
            set => SetProperty(ref copyFiles, value);
        }

        public bool IsPaused
        {
            get => isPaused;
            private set => SetProperty(ref isPaused, value);
        }

        /// <summary>
        /// Each command is created on first read and the same instance is returned afterwards.
        /// </summary>
        public ICommand PreviewCommand => previewCommand ??= new AsyncRelayCommand(PreviewAsync);

        public ICommand RenameCommand => renameCommand ??= new AsyncRelayCommand(RenameAsync);

        public ICommand PauseCommand => pauseCommand ??= new RelayCommand(TogglePause);

        public ICommand CancelCommand => cancelCommand ??= new RelayCommand(Cancel);

        /// <summary>
        /// Returns the renamer's map from each current path to its new path, or null when the
        /// preview was cancelled or failed.
        /// </summary>
        private async Task<Dictionary<string, string>> PreviewAsync()
        {
            // Clearing statuses, new paths and duplicates first keeps an earlier run's results
            // from mixing with this one.
            FileSet.ResetStatuses();
            FileSet.ResetNewPaths();
            duplicates.Clear();
            // The lambda runs inside Task.Run, so the paths and rule models are read on the worker
            // thread, not here.
            Dictionary<string, string> names = await RunAsync(token => renamer.PreviewAsync(FileSet.GetAllPaths(), RuleSet.GetRuleModels(), token, pauseToken));
            if (names != null)
            {
                foreach (KeyValuePair<string, string> name in names)
                {
                    FileSet.SetNewPathForPath(name.Key, name.Value);
                }
            }
            return names;
        }

        /// <summary>
        /// Previews again, then renames every entry but those whose new name is a duplicate, which
        /// keep their duplicate status. A moved entry then stands under its new path.
        /// </summary>
        private async Task RenameAsync()
        {
            // The preview refreshes new paths and the duplicate set from the current rules and
            // files; a null preview ends the rename before anything is renamed.
            Dictionary<string, string> names = await PreviewAsync();
            if (names == null)
            {
                return;
            }
            // The set holds old paths, the same values that key the preview's map.
            foreach (string duplicate in duplicates)
            {
                names.Remove(duplicate);
            }
            // CopyFiles is read once here, so changing it during the run does not affect that run.
            RenameSettings settings = new RenameSettings { CopyFiles = CopyFiles };
            // A second RunAsync with its own cancellation source; a Cancel during the preview step
            // yields the null preview above, which returns before reaching this line.
            Dictionary<string, RenameResult> results = await RunAsync(token => renamer.RenameAsync(names, token, pauseToken, settings));
            if (results == null)
            {
                return;
            }
            foreach (KeyValuePair<string, RenameResult> result in results)
            {
                RenameResult outcome = result.Value;
                FileSet.SetStatusForPath(result.Key, outcome.Status switch
                {
                    RenameStatus.Succeeded => new ItemStatus(outcome.IsCopy ? "Copied" : "Renamed", ItemStatusKind.Success),
                    RenameStatus.Failed => new ItemStatus(outcome.Error?.Message, ItemStatusKind.Error),
                    RenameStatus.Skipped => new ItemStatus("Skipped", ItemStatusKind.Warning),
                    _ => new ItemStatus("Unchanged", ItemStatusKind.Success)
                });
                // Only a successful rename moves the file; a copy leaves the source where it was,
                // so its entry keeps its old FullPath.
                if (outcome.Status == RenameStatus.Succeeded && !outcome.IsCopy)
                {
                    // Each entry found under the old path takes the new name as its full path, and
                    // the FullPath setter re-reads it from disk.
                    FileSet.FindItemsByPath(result.Key).ForEach(item => item.FullPath = outcome.NewName);
                }
            }
        }

        /// <summary>
        /// Runs the renamer off the calling thread, so the window can pause or cancel it. A
        /// cancelled or failed run, which the renamer's events have logged, gives null.
        /// </summary>
        private async Task<T> RunAsync<T>(Func<CancellationToken, Task<T>> work) where T : class
        {
            // The token is taken before Task.Run so the work observes this run's source even after
            // the field is reset.
            cancellation = new CancellationTokenSource();
            CancellationToken token = cancellation.Token;
            try
            {
                // Cancellation comes out of the awaited task as an exception, which the catch
                // turns into null like any other failure.
                return await Task.Run(() => work(token));
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // Whatever the outcome, the run leaves no source to cancel and no pause in effect,
                // so IsPaused and the token agree again.
                cancellation = null;
                pauseToken.Resume();
                IsPaused = false;
            }
        }

        private void OnFilePreviewed(object sender, ItemProcessedEventArgs args)
        {
            // Entries without a clash are left alone here; their new path comes through the
            // preview's result map.
            if (args.IsDuplicate)
            {
                duplicates.Add(args.FilePath);
                FileSet.SetStatusForPath(args.FilePath, new ItemStatus("Duplicate", ItemStatusKind.Warning));
                Log("Duplicate new name " + args.NewName + " for " + args.FilePath, LogSeverity.Warning);
            }
        }

        /// <summary>
        /// Flips the shared pause token and mirrors its state into IsPaused for the view.
        /// </summary>
        private void TogglePause()
        {
            if (pauseToken.IsPaused)
            {
                pauseToken.Resume();
            }
            else
            {
                pauseToken.Pause();
            }
            IsPaused = pauseToken.IsPaused;
        }

        /// <summary>
        /// Cancels the running preview or rename; a paused run is resumed so it can end.
        /// </summary>
        private void Cancel()
        {
            cancellation?.Cancel();
            pauseToken.Resume();
            IsPaused = false;
        }

        private void Log(string message, LogSeverity level)
        {
            LogPane.AppendLog(message, level, null);
        }
    }
}
