/*
 * Holds a filter item's item list, position, two object lists, parent link, label and visibility,
 * and prints itself through Format.
 */
using System.Collections;

internal sealed partial class FilterItem
{
    protected IList Items;
    protected int Position;
    protected ObjectList Tag;
    protected FilterItem Parent;
    protected ObjectList Extra;
    protected string Label;
    protected bool IsVisible;

    public FilterItem(IList items, int position, ObjectList tag, FilterItem parent, ObjectList extra, string label, bool isVisible)
    {
        // A null items argument gives a new empty list, so Items is set either way; otherwise the
        // list is built from the given items.
        if (items == null)
        {
            Items = CollectionFactory.CreateArrayList();
        }
        else
        {
            Items = CollectionFactory.CreateArrayList(items);
        }

        Position = position;
        Tag = tag;
        Parent = parent;
        Extra = extra;
        Label = label;
        IsVisible = isVisible;
    }

    public override string ToString()
    {
        return Format(string.Empty);
    }
}
