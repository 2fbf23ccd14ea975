using System.Collections.ObjectModel;

/// <summary>
/// How PositionalMover finds, counts and moves the items of an owner.
/// </summary>
internal interface IMapping<TOwner, TItem>
{
    int IndexOf(TOwner owner, TItem item);

    void Move(TOwner owner, int oldIndex, int newIndex);

    int Count(TOwner owner);
}

internal sealed class CollectionMoveStrategy<TOwner, TItem> : IMapping<TOwner, TItem> where TOwner : ObservableCollection<TItem>
{
    public int IndexOf(TOwner owner, TItem item) => owner.IndexOf(item);

    public void Move(TOwner owner, int oldIndex, int newIndex) => owner.Move(oldIndex, newIndex);

    public int Count(TOwner owner) => owner.Count;
}
