/*
 * Declares internal enumerations (internal because no access modifier is given) whose members take
 * int values counting up from zero in declaration order.
 */
namespace App.DragDrop
{
    /// <summary>
    /// Because the first member is zero, an unset field of any of these types reads as its first
    /// member, such as Files here.
    /// </summary>
    enum EntryKind
    {
        Files,
        Directories,
        FilesAndDirectories
    }
    enum RenameStatus
    {
        NoChange,
        Succeeded,
        Failed,
        Skipped
    }
    enum MatchLocation
    {
        All,
        Ends,
        Left,
        Middle,
        Right
    }
    enum PatternSyntax
    {
        Wildcards,
        RegularExpression
    }
    enum PathPart
    {
        Name,
        Extension,
        NameAndExtension,
        Directory,
        DirectoryAndName,
        DirectoryAndNameAndExtension
    }
    enum SortOrder
    {
        Ascending,
        Descending
    }
    enum SortField
    {
        Name,
        Path,
        Size,
        Created,
        Modified,
        Accessed
    }
    enum SavedWindowState
    {
        Normal,
        Maximized,
        Minimized
    }
    enum TraversalScope
    {
        Children,
        Descendants
    }
}
