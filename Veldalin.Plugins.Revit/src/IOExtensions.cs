/*
 * Turns off a FileSystemWatcher's events and returns a handle whose disposal turns them back on.
 */
namespace Veldalin.Plugins
{
    internal static class IOExtensions
    {
        public static IDisposable DisableEvents(this FileSystemWatcher watcher)
        {
            watcher.EnableRaisingEvents = false;

            return DisposableAction.Create(() => watcher.EnableRaisingEvents = true);
        }
    }
}
