/// <summary>
/// Provider whose read-only Name returns a fixed string from StringDecoder.Decode.
/// </summary>
internal sealed class NamedProvider : NamedProviderBase
{
    public NamedProvider()
    {
    }

    public string Name
    {
        get
        {
            return StringDecoder.Decode(-1537763734);
        }
    }
}
