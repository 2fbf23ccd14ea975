using System;
using System.IO;

internal static class FileOperations
{
    /// <summary>
    /// Copies a folder's files, and with recursive its sub-folders, to target. A filter, when
    /// given, picks the entries that are copied.
    /// </summary>
    public static void CopyDirectory(string source, string target, bool recursive, bool overwrite, Predicate<FileSystemInfo> filter)
    {
        DirectoryInfo directory = new DirectoryInfo(source);
        Directory.CreateDirectory(target);
        foreach (FileInfo file in directory.GetFiles())
        {
            if (filter == null || filter(file))
                file.CopyTo(Path.Combine(target, file.Name), overwrite);
        }
        if (!recursive)
            return;
        foreach (DirectoryInfo child in directory.GetDirectories())
        {
            if (filter == null || filter(child))
                CopyDirectory(child.FullName, Path.Combine(target, child.Name), true, overwrite, filter);
        }
    }
}
