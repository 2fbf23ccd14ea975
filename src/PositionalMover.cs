/*
 * Reorders selected items within an owner's list through an IMapping, which supplies IndexOf,
 * Count and Move. Each single-item method wraps its item in a one-element list and calls the
 * matching multi-item method. The multi-item methods sort the items by current index and move them
 * one at a time. They keep the selected items in their relative order and skip any item whose
 * index is negative.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class PositionalMover<TOwner, TItem>
{
    protected readonly IMapping<TOwner, TItem> Map;

    public PositionalMover(IMapping<TOwner, TItem> map)
    {
        // A null map is rejected here, so Map is never null afterwards.
        Map = map ?? throw new ArgumentNullException(StringDecoder.Decode(-1537768886));
    }

    public void MoveItemToTop(TOwner owner, TItem item)
    {
        if (owner == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537768833));
        }

        if (item == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537768864));
        }

        MoveItemsToTop(owner, new List<TItem> { item });
    }

    public void MoveItemsToTop(TOwner owner, IEnumerable<TItem> items)
    {
        if (owner == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537765995));
        }

        if (items == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537765986));
        }

        // lastIndex is the highest top slot already filled by a selected item; -1 means none yet.
        int lastIndex = -1;
        // Sorting ascending matters: moving an item upward shifts only the rows above its old
        // index, so items still to be processed, which sit lower, keep their relative order.
        List<TItem> ordered = new List<TItem>(items).OrderBy(entry => Map.IndexOf(owner, entry)).ToList();
        foreach (TItem entry in ordered)
        {
            int index = Map.IndexOf(owner, entry);
            if (index < 0)
            {
                continue;
            }

            // If there is a gap, the item goes to the next free top slot. Example: for [A,B,C,D,E]
            // with {C,E}, C moves from 2 to 0 and E from 4 to 1, giving [C,E,A,B,D].
            if (index - 1 > lastIndex)
            {
                lastIndex++;
                Map.Move(owner, index, lastIndex);
            }
            else
            {
                // The item already sits right after the last placed one, so it stays put and
                // becomes the new boundary.
                lastIndex = index;
            }
        }
    }

    public void MoveItemUp(TOwner owner, TItem item)
    {
        if (owner == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537766013));
        }

        if (item == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537765964));
        }

        MoveItemsUp(owner, new List<TItem> { item });
    }

    public void MoveItemsUp(TOwner owner, IEnumerable<TItem> items)
    {
        if (owner == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537765959));
        }

        if (items == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537765982));
        }

        int lastIndex = -1;
        List<TItem> ordered = new List<TItem>(items).OrderBy(entry => Map.IndexOf(owner, entry)).ToList();
        foreach (TItem entry in ordered)
        {
            int index = Map.IndexOf(owner, entry);
            if (index < 0)
            {
                continue;
            }

            // Each item rises one place unless it is at index 0 or the slot above holds an item
            // that was just placed. Example: {B,C} in [A,B,C,D] gives [B,C,A,D], while {A,B} stays
            // as is.
            if (index > 0 && index - 1 > lastIndex)
            {
                lastIndex = index - 1;
                Map.Move(owner, index, lastIndex);
            }
            else
            {
                lastIndex = index;
            }
        }
    }

    public void MoveItemDown(TOwner owner, TItem item)
    {
        if (owner == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537765929));
        }

        if (item == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537765928));
        }

        MoveItemsDown(owner, new List<TItem> { item });
    }

    public void MoveItemsDown(TOwner owner, IEnumerable<TItem> items)
    {
        if (owner == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537765939));
        }

        if (items == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537765898));
        }

        // nextIndex is the lowest slot taken by an already handled item; it starts at Count, which
        // means none yet.
        int nextIndex = Map.Count(owner);
        List<TItem> ordered = new List<TItem>(items).OrderBy(entry => Map.IndexOf(owner, entry)).ToList();
        // Working from the highest index down mirrors the upward case, so each downward move
        // leaves the higher-placed items that were already handled undisturbed.
        for (int position = ordered.Count - 1; position >= 0; position--)
        {
            int index = Map.IndexOf(owner, ordered[position]);
            if (index < 0)
            {
                continue;
            }

            // An item moves down one place unless it is last or the slot below holds a selected
            // item that has already been handled.
            if (index < Map.Count(owner) - 1 && index + 1 < nextIndex)
            {
                nextIndex = index + 1;
                Map.Move(owner, index, nextIndex);
            }
            else
            {
                nextIndex = index;
            }
        }
    }

    public void MoveItemToBottom(TOwner owner, TItem item)
    {
        if (owner == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537765893));
        }

        if (item == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537765908));
        }

        MoveItemsToBottom(owner, new List<TItem> { item });
    }

    public void MoveItemsToBottom(TOwner owner, IEnumerable<TItem> items)
    {
        if (owner == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537766127));
        }

        if (items == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-1537766118));
        }

        int nextIndex = Map.Count(owner);
        List<TItem> ordered = new List<TItem>(items).OrderBy(entry => Map.IndexOf(owner, entry)).ToList();
        for (int position = ordered.Count - 1; position >= 0; position--)
        {
            int index = Map.IndexOf(owner, ordered[position]);
            if (index < 0)
            {
                continue;
            }

            // Example: for [A,B,C,D,E] with {A,C}, C moves from 2 to 4 and then A from 0 to 3,
            // giving [B,D,E,A,C]; A still comes before C.
            if (index + 1 < nextIndex)
            {
                nextIndex--;
                Map.Move(owner, index, nextIndex);
            }
            else
            {
                nextIndex = index;
            }
        }
    }
}
