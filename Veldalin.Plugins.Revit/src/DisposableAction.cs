namespace Veldalin.Plugins;

/// <summary>
/// Wraps an action so that it runs when a using block exits.
/// </summary>
internal sealed class DisposableAction : IDisposable
{
    private readonly Action _onDispose;

    /// <summary>
    /// Initializes a new instance of the <see cref="DisposableAction"/> class.
    /// </summary>
    /// <param name="onDispose">The on dispose.</param>
    private DisposableAction(Action onDispose)
    {
        _onDispose = onDispose;
    }

    /// <summary>
    /// Creates the specified on dispose.
    /// </summary>
    /// <param name="onDispose">The on dispose.</param>
    /// <returns>A <see cref="DisposableAction"/> that can be used in a <code>using</code> statement.</returns>
    public static IDisposable Create(Action onDispose)
    {
        // Each call to Dispose runs the action again; nothing prevents it from running more than
        // once.
        return new DisposableAction(onDispose);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    public void Dispose()
    {
        // A null action makes Dispose do nothing.
        _onDispose?.Invoke();
    }
}
