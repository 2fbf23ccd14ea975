/// <summary>
/// Wraps an ArrayItem array as a key with value equality: keys are equal when the lengths match and
/// each element Equals the one at the same index. The hash XORs element hashes, so equal keys hash
/// alike. The array is held by reference, not copied.
/// </summary>
internal sealed class ItemArrayKey
{
    private readonly ArrayItem[] _items;

    internal ItemArrayKey(ArrayItem[] items)
    {
        _items = items;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(obj, this))
        {
            return true;
        }

        if (obj is not ItemArrayKey other)
        {
            return false;
        }

        if (other._items.Length != _items.Length)
        {
            return false;
        }

        for (int index = 0; index != _items.Length; index++)
        {
            if (!other._items[index].Equals(_items[index]))
            {
                return false;
            }
        }

        return true;
    }

    public override int GetHashCode()
    {
        int hash = 0;
        foreach (object item in _items)
        {
            hash ^= item.GetHashCode();
        }

        return hash;
    }
}
