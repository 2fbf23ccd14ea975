/// <summary>
/// Wraps a block source and reads its block size once, allocating three buffers of exactly that
/// size up front in the constructor.
/// </summary>
internal sealed class BlockBuffer : IBlockSource
{
    private byte[] _firstBlock;
    private byte[] _secondBlock;
    private byte[] _thirdBlock;
    private readonly IBlockSource _source;
    private readonly int _blockSize;
    private int _position;
    private bool _initialized;

    public BlockBuffer(IBlockSource source)
    {
        _source = source;
        _blockSize = source.GetBlockSize();
        _firstBlock = new byte[_blockSize];
        _secondBlock = new byte[_blockSize];
        _thirdBlock = new byte[_blockSize];
    }
}
