/// <summary>
/// Keeps the Session passed to its private constructor in a read-only field.
/// </summary>
internal sealed class SequenceWrapper : SessionWrapperBase
{
    private readonly Session _session;

    private SequenceWrapper(Session session)
    {
        _session = session;
    }
}
