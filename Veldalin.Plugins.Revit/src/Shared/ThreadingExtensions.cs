using System.Threading;
using System.Windows.Threading;

namespace Veldalin.Plugins;

internal static class ThreadingExtensions
{
    /// <summary>Runs the task without awaiting it; a failure is logged.</summary>
    public static void FireAndForget(this Task task)
    {
        task.ContinueWith(t => PluginHost.Log.Error(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
    }

    /// <summary>Runs on the dispatcher's thread: directly when already there, else synchronously through Invoke.</summary>
    public static void SafeInvoke(this Dispatcher dispatcher, Action action)
    {
        if (dispatcher is null || dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            dispatcher.Invoke(action);
        }
    }

    public static T SafeInvoke<T>(this Dispatcher dispatcher, Func<T> func) =>
        dispatcher is null || dispatcher.CheckAccess() ? func() : dispatcher.Invoke(func);

    public static Task SafeInvoke(this Dispatcher dispatcher, Func<Task> func) =>
        dispatcher is null || dispatcher.CheckAccess() ? func() : dispatcher.Invoke(func);

    /// <summary>Waits for the handle and returns a lock that sets it again when disposed.</summary>
    public static IDisposable Lock(this EventWaitHandle handle)
    {
        handle.WaitOne();
        return DisposableAction.Create(() => handle.Set());
    }

    public static async Task<IDisposable> LockAsync(this SemaphoreSlim semaphore, CancellationToken cancellationToken = default)
    {
        await semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
        return DisposableAction.Create(() => semaphore.Release());
    }
}
