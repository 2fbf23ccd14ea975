/*
 * Holds one policy record as plain read/write properties: an enabled flag, a path part, start and
 * stop entries, and a context. None of the setters validate or react to a change.
 */
using App.DragDrop;

internal sealed class EnabledPolicy : SourceItem, IPolicy
{
    private bool _isEnabled;
    private PathPart _pathPart;
    private PolicyEntry _firstEntry;
    private PolicyEntry _secondEntry;
    private PolicyContext _context;
    private readonly NamedProviderBase _provider = new NamedProvider();

    public EnabledPolicy()
    {
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => _isEnabled = value;
    }

    public PathPart Parts
    {
        get => _pathPart;
        set => _pathPart = value;
    }

    public PolicyEntry Start
    {
        get => _firstEntry;
        set => _firstEntry = value;
    }

    public PolicyEntry Stop
    {
        get => _secondEntry;
        set => _secondEntry = value;
    }

    public PolicyContext Context
    {
        get => _context;
        set => _context = value;
    }

    /// <summary>
    /// The provider is created with the instance, cannot be replaced, and is left out of JSON
    /// serialization.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public NamedProviderBase Provider => _provider;
}
