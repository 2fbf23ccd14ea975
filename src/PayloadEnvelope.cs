/// <summary>
/// Holds a connection, an integer identifier and a payload byte array, plus an optional second
/// array that the three-argument constructor leaves null. All fields are readonly.
/// </summary>
internal sealed class PayloadEnvelope : PayloadBase
{
	private readonly Connection connection;

	private readonly int identifier;

	private readonly byte[] payload;

	private readonly byte[] extraPayload;

	public PayloadEnvelope(Connection connection, int identifier, byte[] payload)
		: this(connection, identifier, payload, null)
	{
	}

	public PayloadEnvelope(Connection connection, int identifier, byte[] payload, byte[] extraPayload)
	{
		this.connection = connection;
		this.identifier = identifier;
		this.payload = payload;
		this.extraPayload = extraPayload;
	}
}
