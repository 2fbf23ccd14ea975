/*
 * Models the entries of the file list. TreeNodeBase holds a path, a planned new path and a status,
 * derives the shown columns from them, and caches the entry's file system info and shell icon
 * until Refresh or a new FullPath clears them. FileSearchViewModel, a folder entry, fills Items
 * with a FileItem for each matching entry under its folder and lists them again whenever its path
 * or a search setting changes. Disposing drops the caches, and a folder also disposes its listed
 * items.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;

namespace App.DragDrop
{
    internal enum ItemStatusKind
    {
        Success,
        Warning,
        Error
    }

    /// <summary>
    /// The outcome shown for an entry; a null text and kind is the cleared state.
    /// </summary>
    internal sealed class ItemStatus
    {
        /// <summary>
        /// Both values are fixed at construction, so changing a status means assigning a new
        /// ItemStatus.
        /// </summary>
        public ItemStatus(string? text, ItemStatusKind? kind)
        {
            Text = text;
            Kind = kind;
        }

        public string? Text { get; }

        public ItemStatusKind? Kind { get; }
    }

    /// <summary>
    /// An entry of the file list: a path, the path it is to be renamed to, its status, and what
    /// the columns show of it.
    /// </summary>
    internal abstract class TreeNodeBase : ObservableObject, IDisposable
    {
        private string fullPath;
        private string newFullPath;
        private ItemStatus status;
        /// <summary>
        /// Cached info for FullPath; null means it is read on next use.
        /// </summary>
        private FileSystemInfo info;
        /// <summary>
        /// Cached icon; null means it is loaded again on next read.
        /// </summary>
        private object shellIcon;

        public string FullPath
        {
            get => fullPath;
            set
            {
                // Refresh runs on every assignment, even of the same path, so setting FullPath
                // always re-reads the entry; on a folder group the override also relists Items.
                SetProperty(ref fullPath, value);
                Refresh();
            }
        }

        public string Name => Path.GetFileName(FullPath);

        public string DirectoryName => Path.GetDirectoryName(FullPath);

        public string NewFullPath
        {
            get => newFullPath;
            set
            {
                // NewName and NewDirectoryName are computed from NewFullPath, so they are raised
                // together with it to keep their columns in step.
                SetProperty(ref newFullPath, value);
                OnPropertyChanged(nameof(NewName));
                OnPropertyChanged(nameof(NewDirectoryName));
            }
        }

        public string NewName => Path.GetFileName(NewFullPath);

        public string NewDirectoryName => Path.GetDirectoryName(NewFullPath);

        public ItemStatus Status
        {
            get => status;
            set
            {
                SetProperty(ref status, value);
                OnPropertyChanged(nameof(StateString));
            }
        }

        public string StateString => Status?.Text;

        /// <summary>
        /// Only an existing file shows a size, in KB with one decimal in the current culture: 1536
        /// bytes gives 1536 / 1024 = 1.5, shown as "1.5 KB". Folders and missing files show an
        /// empty string.
        /// </summary>
        public string FileSizeFormatted => Info is FileInfo { Exists: true } file ? (file.Length / 1024.0).ToString("N1", CultureInfo.CurrentCulture) + " KB" : string.Empty;

        /// <summary>
        /// The dates are null when nothing exists at FullPath, so those columns stay blank.
        /// </summary>
        public DateTime? LastWriteTimeUtc => Info?.Exists == true ? Info.LastWriteTimeUtc : null;

        public DateTime? LastAccessTimeUtc => Info?.Exists == true ? Info.LastAccessTimeUtc : null;

        public DateTime? CreationTimeUtc => Info?.Exists == true ? Info.CreationTimeUtc : null;

        /// <summary>
        /// The icon the shell shows for the entry, read when the view first asks for it.
        /// </summary>
        public object ShellIcon => shellIcon ??= LoadShellIcon();

        /// <summary>
        /// Decided once per cache: an existing folder gets DirectoryInfo, and any other path gets
        /// FileInfo, including a path that no longer exists, whose Exists is then false.
        /// </summary>
        private FileSystemInfo Info => FullPath == null ? null : info ??= Directory.Exists(FullPath) ? new DirectoryInfo(FullPath) : new FileInfo(FullPath);

        /// <summary>
        /// Reads the entry from disk again.
        /// </summary>
        public virtual void Refresh()
        {
            // Dropping the caches makes Info and ShellIcon read the disk again; the empty property
            // name tells bindings that every property may have changed.
            info = null;
            shellIcon = null;
            OnPropertyChanged(string.Empty);
        }

        public virtual void Dispose()
        {
            info = null;
            shellIcon = null;
        }

        private object LoadShellIcon()
        {
            // Only existing files get an icon; folders and missing paths give null.
            if (!File.Exists(FullPath))
            {
                return null;
            }
            using System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(FullPath);
            // The bitmap is made from the icon's handle before the using statement disposes the
            // icon at the end of the method.
            return icon == null ? null : System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }
    }

    internal sealed class FileItem : TreeNodeBase
    {
    }

    /// <summary>
    /// A folder group: its Items are the folder's entries chosen by depth, kind and filter, listed
    /// again whenever one of them changes and on Refresh.
    /// </summary>
    internal sealed class FileSearchViewModel : TreeNodeBase
    {
        private TraversalScope selectedDepthKind;
        private EntryKind selectedKind;
        private PatternSyntax selectedFilterKind;
        private string filterText;

        public ObservableCollection<FileItem> Items { get; } = new ObservableCollection<FileItem>();

        public TraversalScope SelectedDepthKind
        {
            get => selectedDepthKind;
            set
            {
                // SetProperty returns true only on a change, so assigning the same value does not
                // relist.
                if (SetProperty(ref selectedDepthKind, value)) Refresh();
            }
        }

        public EntryKind SelectedKind
        {
            get => selectedKind;
            set
            {
                if (SetProperty(ref selectedKind, value)) Refresh();
            }
        }

        public PatternSyntax SelectedFilterKind
        {
            get => selectedFilterKind;
            set
            {
                if (SetProperty(ref selectedFilterKind, value)) Refresh();
            }
        }

        public string FilterText
        {
            get => filterText;
            set
            {
                if (SetProperty(ref filterText, value)) Refresh();
            }
        }

        public override void Refresh()
        {
            // The base clears the cached info, and ClearChildren disposes the old items before
            // removing them, so a missing folder ends with Items empty.
            base.Refresh();
            ClearChildren();
            if (!Directory.Exists(FullPath))
            {
                return;
            }
            // In wildcard mode the filter text is the enumeration's search pattern; in regular
            // expression mode, or with no filter text, everything is enumerated with "*" and any
            // regex filters the entries afterwards.
            bool wildcards = SelectedFilterKind == PatternSyntax.Wildcards;
            string pattern = wildcards && !string.IsNullOrEmpty(FilterText) ? FilterText : "*";
            Regex regex = null;
            if (!wildcards && !string.IsNullOrEmpty(FilterText))
            {
                try
                {
                    regex = new Regex(FilterText);
                }
                catch (ArgumentException)
                {
                    // A filter text that is not a valid regular expression selects no entry.
                    return;
                }
            }
            // Descendants recurses into all subfolders, while any other scope lists only the
            // folder itself; IgnoreInaccessible skips folders that cannot be read instead of
            // throwing.
            EnumerationOptions options = new EnumerationOptions { RecurseSubdirectories = SelectedDepthKind == TraversalScope.Descendants, IgnoreInaccessible = true };
            // Any EntryKind other than Files or Directories lists both.
            var entries = SelectedKind switch
            {
                EntryKind.Files => Directory.EnumerateFiles(FullPath, pattern, options),
                EntryKind.Directories => Directory.EnumerateDirectories(FullPath, pattern, options),
                _ => Directory.EnumerateFileSystemEntries(FullPath, pattern, options)
            };
            // The ordinal sort compares character codes, so "B.txt" comes before "a.txt"; the
            // whole listing is read before the first item is added.
            foreach (string entry in entries.OrderBy(entry => entry, StringComparer.Ordinal))
            {
                // The regex is tested on the name only and is unanchored, so "txt" matches
                // "a.txt.bak"; with no regex, every entry is kept.
                if (regex == null || regex.IsMatch(Path.GetFileName(entry)))
                {
                    // The FullPath setter in the initializer refreshes the new item as it is
                    // created.
                    Items.Add(new FileItem { FullPath = entry });
                }
            }
        }

        public override void Dispose()
        {
            // Children are disposed before the base drops its own caches.
            ClearChildren();
            base.Dispose();
        }

        private void ClearChildren()
        {
            foreach (FileItem item in Items)
            {
                item.Dispose();
            }
            Items.Clear();
        }
    }
}
