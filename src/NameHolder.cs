/// <summary>
/// Holds one NameValue, built from a string by the public constructor or stored as given by the
/// private one.
/// </summary>
internal sealed class NameHolder : SessionWrapperBase
{
    private readonly NameValue _name;

    private NameHolder(NameValue name)
    {
        _name = name;
    }

    public NameHolder(string name)
    {
        _name = new NameValue(name);
    }
}
