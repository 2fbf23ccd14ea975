using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Lets its holder pause a running preview or rename, which waits at its next check until resumed.
/// </summary>
internal sealed class PauseToken
{
    private TaskCompletionSource<bool> resumed;

    public bool IsPaused => Volatile.Read(ref resumed) != null;

    public void Pause()
    {
        Interlocked.CompareExchange(ref resumed, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously), null);
    }

    public void Resume()
    {
        Interlocked.Exchange(ref resumed, null)?.TrySetResult(true);
    }

    public Task WaitIfPausedAsync()
    {
        return Volatile.Read(ref resumed)?.Task ?? Task.CompletedTask;
    }
}
