/*
 * A ResourceBase whose constructor only forwards its options. Its nested SessionState groups one
 * session's header, options, digest and encoder data, arrays, two dictionaries, key, status flags,
 * and codec, locator, resolver, reader and writer references.
 */
using System.Collections;

internal sealed class ResourceLoader : ResourceBase
{
    public ResourceLoader(StreamOptions options) : base(options)
    {
    }

    /// <summary>
    /// SessionState is a plain holder whose constructor assigns nothing, so every field starts as
    /// null, false or 0 until set.
    /// </summary>
    protected internal sealed class SessionState
    {
        internal HeaderInfo Header;
        internal OptionsInfo Options;
        internal DigestInfo Digest;
        internal EncoderBase Encoder;
        internal EncoderBase.EncoderContext EncoderState;
        internal int[] Indexes;
        internal byte[] Payload;
        internal IDictionary Table;
        internal IDictionary Cache;
        internal byte[] Key;
        internal bool IsEnabled;
        internal bool IsValid;
        internal bool IsClosed;
        internal bool IsDirty;
        internal CodecBase Codec;
        internal LocatorInfo Locator;
        internal ResolverInfo Resolver;
        internal ContentBundle Reader;
        internal LayoutInfo Writer;

        public SessionState()
        {
        }
    }
}
