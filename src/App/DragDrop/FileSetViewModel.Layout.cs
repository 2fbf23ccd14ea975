/*
 * Restores the file list's column visibility and widths from the settings value that
 * SaveColumnLayout writes, keyed by the entry property each column shows.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace App.DragDrop
{
    sealed partial class FileSetViewModel
    {
        /// <summary>
        /// Reads back what SaveColumnLayout stored; columns it does not hold keep their defaults.
        /// Like the save, any failure is swallowed.
        /// </summary>
        protected void RestoreViewLayout()
        {
            try
            {
                // The stored value maps a column key to an object with IsVisible and Width; when
                // nothing is stored, the result is null and every column keeps its default.
                var viewLayout = this.SettingsStore.GetValue<Dictionary<string, Dictionary<string, JsonElement>>>("FileRenamerViewLayout");
                if (viewLayout == null)
                {
                    return;
                }

                // Sets visibility before width, so an entry with a valid IsVisible but no usable
                // Width changes visibility before the throw ends the restore.
                void Restore(string key, Action<bool> setVisible, Action<double> setWidth)
                {
                    if (viewLayout.TryGetValue(key, out var column))
                    {
                        setVisible(column["IsVisible"].GetBoolean());
                        setWidth(column["Width"].GetDouble());
                    }
                }

                // Columns are restored in this order; when one entry throws, the columns before it
                // keep their restored values and those after it keep their defaults.
                Restore("FullPath", value => this.IsPathColumnVisible = value, value => this.PathColumnWidth = value);
                Restore("Name", value => this.IsNameColumnVisible = value, value => this.NameColumnWidth = value);
                Restore("DirectoryName", value => this.IsDirectoryColumnVisible = value, value => this.DirectoryColumnWidth = value);
                Restore("NewFullPath", value => this.IsNewPathColumnVisible = value, value => this.NewPathColumnWidth = value);
                Restore("NewName", value => this.IsNewNameColumnVisible = value, value => this.NewNameColumnWidth = value);
                Restore("NewDirectoryName", value => this.IsNewDirectoryColumnVisible = value, value => this.NewDirectoryColumnWidth = value);
                Restore("StateString", value => this.IsStatusColumnVisible = value, value => this.StatusColumnWidth = value);
                Restore("FileSizeFormatted", value => this.IsSizeColumnVisible = value, value => this.SizeColumnWidth = value);
                Restore("LastWriteTimeUtc", value => this.IsLastModifiedColumnVisible = value, value => this.LastModifiedColumnWidth = value);
                Restore("LastAccessTimeUtc", value => this.IsLastAccessedColumnVisible = value, value => this.LastAccessedColumnWidth = value);
                Restore("CreationTimeUtc", value => this.IsCreatedColumnVisible = value, value => this.CreatedColumnWidth = value);
            }
            catch (Exception)
            {
            }
        }
    }
}
