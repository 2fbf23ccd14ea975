/*
 * Sets up a packet reader from a stream owner and a random source, fixing the packet size at
 * construction: a constant when requested, otherwise a value taken from the source.
 */
using System;

namespace EldaLio;

internal sealed class TransportPacketReader : PacketStreamBase, IPacketReader
{
    private RandomSource source;

    private IStreamOwner owner;

    private int packetSize;

    private int packetOffset;

    private byte[] readBuffer;

    private byte[] packetBuffer;

    private int bufferPosition;

    private bool endOfStream;

    private byte[] headerBuffer;

    private byte[] payloadBuffer;

    private byte[] trailerBuffer;

    public TransportPacketReader(IStreamOwner owner, RandomSource source, bool useStandardSize)
    {
        this.owner = owner;
        this.source = source;
        if (useStandardSize)
        {
            packetSize = 188;
        }
        else if (PacketFormat.qzq(source))
        {
            // Rejected when PacketFormat.qzq returns true for the source, before any size is
            // taken.
            throw new ArgumentException(StringDecoder.dpj(-1537978662), StringDecoder.dpj(-1537980137));
        }
        else
        {
            packetSize = PacketFormat.haq(source);
        }
    }

    /// <summary>
    /// Always takes the size from the source.
    /// </summary>
    public TransportPacketReader(IStreamOwner owner, RandomSource source) : this(owner, source, false)
    {
    }
}
