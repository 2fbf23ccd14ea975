/// <summary>
/// Pairs a source and a target endpoint through the base component; the public constructors accept
/// both endpoints or neither.
/// </summary>
internal sealed class PairedBinding : ConfiguredComponent
{
    public PairedBinding(ChannelContext context, Endpoint source, Endpoint target)
        : this(context, source, target, false)
    {
    }

    public PairedBinding(ChannelContext context, Endpoint source, Endpoint target, bool flag)
        : base(context, source, target, flag)
    {
        // Throws when exactly one endpoint is null, such as a source with a null target; two nulls
        // pass.
        if ((source == null) != (target == null))
        {
            throw new System.ArgumentException(StringDecoder.Decode(-1537967354));
        }
    }

    /// <summary>
    /// Passes extra endpoints to the base and skips the pairing check.
    /// </summary>
    internal PairedBinding(ChannelContext context, Endpoint source, Endpoint target, Endpoint[] extraEndpoints, bool flag)
        : base(context, source, target, extraEndpoints, flag)
    {
    }
}
