/// <summary>
/// Adds no behavior; both constructors pass their arguments straight to ConnectionForwarder.
/// </summary>
internal sealed class ForwardingBase : ConnectionForwarder
{
	internal ForwardingBase(Session session)
		: base(session)
	{
	}

	public ForwardingBase(Connection connection, SessionWrapperBase wrapper)
		: base(connection, wrapper)
	{
	}
}
