using System;

/// <summary>
/// Represents a request for an item located by a path.
/// </summary>
internal sealed class PathItemRequest : PathSourceBase
{
    private readonly string _path;
    private readonly ItemPath _itemPath;

    /// <summary>
    /// Both arguments are required; a null for either throws before any field is set.
    /// </summary>
    public PathItemRequest(string path, ItemPath itemPath)
    {
        if (path == null)
            throw new ArgumentNullException(StringDecoder.Decode(-1537937166));
        if (itemPath == null)
            throw new ArgumentNullException(StringDecoder.Decode(-1537937177));
        _path = path;
        _itemPath = itemPath;
    }
}
