/*
 * A StreamBase reader whose three constructors pass input, optional output and options straight to
 * the base without setting any of its own fields.
 */
using System.IO;

internal sealed class BufferedReader : StreamBase
{
    protected ReaderBase Reader;
    internal BufferBlock Buffer;
    protected CodecBase Decoder;
    protected LayoutInfo Layout;
    protected ContentBundle Locator;
    protected LookupTable Lookup;
    /// <summary>
    /// LastCode starts at -1 rather than the default 0.
    /// </summary>
    protected short LastCode = -1;

    public BufferedReader(Stream input, StreamOptions options) : base(input, options)
    {
    }

    public BufferedReader(Stream input, Stream output, StreamOptions options) : base(input, output, options)
    {
    }

    public BufferedReader(StreamOptions options) : base(options)
    {
    }
}
