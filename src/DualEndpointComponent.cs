/*
 * Component built on ConfiguredComponent from a writer context, title and message endpoints, and
 * an optional bold flag.
 */
using System;

internal sealed class DualEndpointComponent : ConfiguredComponent
{
    public DualEndpointComponent(ChannelContext writer, Endpoint title, Endpoint message) : this(writer, title, message, false)
    {
    }

    public DualEndpointComponent(ChannelContext writer, Endpoint title, Endpoint message, bool bold) : base(writer, title, message, bold)
    {
        // Title and message must both be null or both be set; supplying only one throws
        // ArgumentException.
        if ((title == null) != (message == null))
        {
            throw new ArgumentException(StringDecoder.dpj(-1537967354));
        }
    }

    /// <summary>
    /// Forwards extra line endpoints and skips the title/message pairing check.
    /// </summary>
    internal DualEndpointComponent(ChannelContext writer, Endpoint title, Endpoint message, Endpoint[] lines, bool bold) : base(writer, title, message, lines, bold)
    {
    }
}
