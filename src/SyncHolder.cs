/// <summary>
/// Has an empty constructor and a nested SyncState holding a volatile count and a signaled flag.
/// </summary>
internal sealed class SyncHolder
{
    public SyncHolder()
    {
    }

    private sealed class SyncState
    {
        private volatile int _count;
        private volatile bool _signaled;

        public SyncState()
        {
        }
    }
}
