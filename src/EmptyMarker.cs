/// <summary>
/// A sealed MarkerBase subclass that adds only a parameterless constructor.
/// </summary>
internal sealed class EmptyMarker : MarkerBase
{
    public EmptyMarker()
    {
    }
}
