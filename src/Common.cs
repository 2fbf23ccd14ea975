/*
 * Holds the rule editor's labels as constants: six for parts of a path, two for kinds of value and
 * three for locations. Being const, each text is copied into the code that uses it when that code
 * is compiled.
 */
namespace PeldaviaNG.Shared.Core
{
    /// <summary>
    /// The labels the rule editor shows.
    /// </summary>
    internal static class Common
    {
        public const string Directory = "Directory";
        public const string Name = "Name";
        public const string Extension = "Extension";
        public const string DirectoryAndName = "Directory and name";
        public const string NameAndExtension = "Name and extension";
        public const string DirectoryAndNameAndExtension = "Directory, name and extension";
        public const string Text = "Text";
        public const string Sequence = "Sequence";
        public const string Beginning = "Beginning";
        public const string End = "End";
        public const string Position = "Position";
    }
}
