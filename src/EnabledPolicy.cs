using App.DragDrop;

internal sealed class EnabledPolicy : SourceItem, IPolicy
{
    private bool _isEnabled;
    private PathPart _pathPart;
    private PolicyEntry _firstEntry;
    private PolicyEntry _secondEntry;
    private PolicyContext _context;
    private readonly NamedProviderBase _provider = new DefaultNamedProvider();

    public EnabledPolicy()
    {
    }

    /// <summary>
    /// Plain field-backed flag; the setter stores the value and raises no change notification.
    /// </summary>
    public bool IsEnabled
    {
        get => _isEnabled;
        set => _isEnabled = value;
    }
}
