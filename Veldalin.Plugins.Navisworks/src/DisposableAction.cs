using System;

namespace Veldalin.Plugins
{
  /// <summary>
  /// Provides a mechanism for releasing unmanaged resources.
  /// </summary>
  internal sealed class DisposableAction : IDisposable
  {
    private readonly Action _onDispose;

    /// <summary>
    /// Creates an IDisposable wrapper around an action.
    /// </summary>
    /// <param name="onDispose">The action to execute on dispose</param>
    private DisposableAction(Action onDispose)
    {
      _onDispose = onDispose;
    }

    /// <summary>
    /// Creates an IDisposable wrapper around an action.
    /// </summary>
    /// <param name="onDispose">The action to execute on dispose</param>
    /// <returns>
    /// An object holding a disposable wrapper around the specified action.
    /// </returns>
    public static IDisposable Create(Action onDispose)
    {
      return new DisposableAction(onDispose);
    }

    /// <summary>
    /// Performs the on dispose action.
    /// </summary>
    public void Dispose()
    {
      // Runs the action on every Dispose call, not only the first; a null action does nothing.
      _onDispose?.Invoke();
    }
  }
}
