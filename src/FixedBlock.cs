/// <summary>
/// A FixedSizeBase of size 23 with a single byte field.
/// </summary>
internal sealed class FixedBlock : FixedSizeBase
{
    private byte _value;

    public FixedBlock() : base(23)
    {
    }
}
