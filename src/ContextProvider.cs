/// <summary>
/// An abstract base class; each subclass supplies its context data by implementing CreateContext.
/// </summary>
internal abstract class ContextProvider
{
    private ContextData _context;

    protected abstract ContextData CreateContext();

    protected ContextProvider()
    {
    }
}
