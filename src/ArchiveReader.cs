/*
 * Opens an archive from bytes or a stream and, in the constructor, reads the header object through
 * the base parser. It walks the header's entries and creates one hasher per distinct algorithm
 * name. It then settles the content: content passed in by the caller takes precedence over octets
 * embedded in the body. Any IOException raised during this work surfaces as an ArchiveException.
 */
using System.Collections;
using System.IO;

internal sealed class ArchiveReader : ArchiveBase
{
    private static readonly AlgorithmRegistry Algorithms = AlgorithmRegistry.Instance;

    private ArchiveHeader _header;
    private ContentType _contentType;
    private ContentData _content;
    private IDictionary _hashers;
    private ObjectList _algorithmIds;
    private EntryStore _entryStore;
    private ItemSet _firstSet;
    private ItemSet _secondSet;
    private bool _isParsed;
    private EntryTable _firstTable;
    private EntryTable _secondTable;
    private EntryTable _thirdTable;

    /// <summary>
    /// The byte array is wrapped in a MemoryStream opened with writable set to false.
    /// </summary>
    public ArchiveReader(byte[] data) : this(new MemoryStream(data, false))
    {
    }

    public ArchiveReader(ContentData content, byte[] data) : this(content, new MemoryStream(data, false))
    {
    }

    public ArchiveReader(Stream input) : this(null, input)
    {
    }

    public ArchiveReader(ContentData content, Stream input) : base(input)
    {
        try
        {
            _content = content;
            _header = ArchiveHeader.GetInstance(Parser.ReadObject(16));
            _hashers = CollectionFactory.CreateHashtable();
            _algorithmIds = new ObjectArrayList();

            EntryParser entries = _header.GetEntries();
            EntryObject entry;
            // Reads entries until ReadEntry returns null, so a header with no entries leaves both
            // collections empty.
            while ((entry = entries.ReadEntry()) != null)
            {
                EntryInfo info = EntryInfo.GetInstance(entry.ToObject());
                try
                {
                    string algorithmId = info.GetAlgorithm().GetId();
                    string algorithmName = Algorithms.GetName(algorithmId);
                    // The check is on the name, not the id: if two ids resolve to the same name,
                    // one hasher is created and only the first id is added to _algorithmIds.
                    if (!_hashers.Contains(algorithmName))
                    {
                        _hashers[algorithmName] = Algorithms.Create(algorithmName);
                        _algorithmIds.Add(algorithmId);
                    }
                }
                catch (UnsupportedEntryException)
                {
                }
            }

            PairHolder body = _header.GetBody();
            OctetData octets = (OctetData)body.GetObject(4);
            // If the body carries no octets at index 4, _content stays as passed, possibly null.
            if (octets != null)
            {
                ContentData embedded = new ContentData(body.GetObject().GetId(), octets.GetOctets());
                if (_content == null)
                {
                    _content = embedded;
                }
                else
                {
                    // The caller's content is kept, and Drain is called on the embedded content
                    // instead of storing it.
                    embedded.Drain();
                }
            }

            // The body's own object is the content type only when there is no content at all;
            // otherwise the type id comes from whichever content was kept.
            _contentType = _content == null ? body.GetObject() : new ContentType(_content.GetTypeId());
        }
        catch (IOException exception)
        {
            // The new message is a decoded prefix followed by the IOException's message, and the
            // IOException is kept as the inner exception.
            throw new ArchiveException(string.Concat(StringDecoder.Decode(-1537918321), exception.Message), exception);
        }
    }
}
