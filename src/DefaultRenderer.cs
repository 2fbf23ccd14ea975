/// <summary>
/// A sealed RendererBase subclass with only a parameterless constructor.
/// </summary>
internal sealed class DefaultRenderer : RendererBase
{
    public DefaultRenderer()
    {
    }
}
