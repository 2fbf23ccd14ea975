/*
 * Defines the entries of a file set file as JSON. A file entry holds a path, and a folder entry
 * also holds the folder group's search settings. FileSetSerializer reads and writes lists of them
 * through JsonListSerializer.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace App.DragDrop
{
    /// <summary>
    /// An entry of a file set file (.lbfs).
    /// </summary>
    [JsonDerivedType(typeof(SerializedFileEntry), "File")]
    [JsonDerivedType(typeof(SerializedFolderEntry), "Folder")]
    internal abstract class SerializedEntry
    {
        /// <summary>
        /// JsonInclude lets System.Text.Json read and write this private field; other code goes
        /// through GetPath and SetPath.
        /// </summary>
        [JsonInclude]
        private string path;

        public string GetPath() => path;

        public void SetPath(string value) => path = value;
    }

    internal sealed class SerializedFileEntry : SerializedEntry
    {
    }

    /// <summary>
    /// A folder group with its search settings.
    /// </summary>
    internal sealed class SerializedFolderEntry : SerializedEntry
    {
        [JsonInclude]
        private TraversalScope depthKind;

        [JsonInclude]
        private EntryKind kind;

        [JsonInclude]
        private PatternSyntax filterKind;

        /// <summary>
        /// As a public property, FilterText is serialized without JsonInclude.
        /// </summary>
        public string FilterText { get; set; }

        public TraversalScope GetDepthKind() => depthKind;

        public void SetDepthKind(TraversalScope value) => depthKind = value;

        public EntryKind GetKind() => kind;

        public void SetKind(EntryKind value) => kind = value;

        public PatternSyntax GetFilterKind() => filterKind;

        public void SetFilterKind(PatternSyntax value) => filterKind = value;
    }

    internal interface IFileSetSerializer
    {
        Task<List<SerializedEntry>> LoadAsync(TextReader reader);

        Task SaveAsync(List<SerializedEntry> items, TextWriter writer);
    }

    /// <summary>
    /// Lists are serialized through the abstract base, so each entry carries a "$type" of File or
    /// Folder, which loading uses to create the right class.
    /// </summary>
    internal sealed class FileSetSerializer : JsonListSerializer<SerializedEntry>, IFileSetSerializer
    {
    }
}
