/// <summary>
/// Sealed ItemBase subtype whose constructor just forwards id and source to the base.
/// </summary>
internal sealed class TaggedItem : ItemBase
{
  public TaggedItem(int id, ItemSource source)
    : base(id, source)
  {
  }
}
