/*
 * Wraps the WPF file dialogs and the clipboard behind overridable methods that give plain paths
 * and strings. The open and save dialogs share Prepare, which fills the title, start folder, file
 * name and a filter string built from FileFilter values. A dialog whose ShowDialog is not true, or
 * a clipboard without the requested format, gives null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace App.DragDrop
{
    /// <summary>
    /// A file dialog filter: its name and its wildcard patterns.
    /// </summary>
    internal sealed class FileFilter
    {
        public FileFilter(string name, string[] patterns)
        {
            Name = name;
            Patterns = patterns;
        }

        public string Name { get; }

        public string[] Patterns { get; }
    }

    /// <summary>
    /// The open, save and folder dialogs. Each answers null when cancelled.
    /// </summary>
    internal class FileDialogService
    {
        public virtual List<string>? OpenFiles(string? title, string? initialDirectory, string? fileName, List<FileFilter> filters, int? filterIndex, bool multiselect)
        {
            OpenFileDialog dialog = new OpenFileDialog { Multiselect = multiselect };
            Prepare(dialog, title, initialDirectory, fileName, filters, filterIndex);
            // ShowDialog returns a nullable bool; only true counts as a choice, so false and null
            // both give null.
            return dialog.ShowDialog() == true ? dialog.FileNames.ToList() : null;
        }

        public virtual string? SaveFile(string? title, string? initialDirectory, string? fileName, List<FileFilter> filters, int? filterIndex, string? defaultExtension)
        {
            // A null default extension becomes empty, so no extension is added to a typed name.
            SaveFileDialog dialog = new SaveFileDialog { DefaultExt = defaultExtension ?? string.Empty };
            Prepare(dialog, title, initialDirectory, fileName, filters, filterIndex);
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public virtual string? SelectFolder(string? title, string? initialDirectory)
        {
            // Null title and start folder become empty strings, which leave the dialog's own
            // defaults in place.
            OpenFolderDialog dialog = new OpenFolderDialog { Title = title ?? string.Empty, InitialDirectory = initialDirectory ?? string.Empty };
            return dialog.ShowDialog() == true ? dialog.FolderName : null;
        }

        /// <summary>
        /// filterIndex counts from 0: null or 0 selects the first filter, and 1 selects the second.
        /// </summary>
        private static void Prepare(FileDialog dialog, string? title, string? initialDirectory, string? fileName, List<FileFilter> filters, int? filterIndex)
        {
            dialog.Title = title ?? string.Empty;
            dialog.InitialDirectory = initialDirectory ?? string.Empty;
            dialog.FileName = fileName ?? string.Empty;
            // Each filter becomes its name, a bar and its patterns joined by semicolons, and
            // filters are joined by bars: Text with *.txt and *.md, then All with *.*, gives
            // "Text|*.txt;*.md|All|*.*".
            dialog.Filter = string.Join("|", filters.Select(filter => filter.Name + "|" + string.Join(";", filter.Patterns)));
            // The dialog counts its filters from 1.
            dialog.FilterIndex = (filterIndex ?? 0) + 1;
        }
    }

    internal class ClipboardService
    {
        public virtual void SetText(string text)
        {
            Clipboard.SetText(text);
        }

        public virtual string? GetText()
        {
            return Clipboard.ContainsText() ? Clipboard.GetText() : null;
        }

        /// <summary>
        /// The copied files and folders, or null when the clipboard holds none.
        /// </summary>
        public virtual List<string>? GetFileDropList()
        {
            // The drop list is a StringCollection; Cast turns it into typed paths.
            return Clipboard.ContainsFileDropList() ? Clipboard.GetFileDropList().Cast<string>().ToList() : null;
        }
    }
}
