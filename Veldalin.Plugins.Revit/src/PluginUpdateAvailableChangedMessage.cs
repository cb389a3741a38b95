/*
 * Empty messenger message sent when UpdateManager's UpdateAvailable value changes.
 */
namespace Veldalin.Plugins;

public sealed record PluginUpdateAvailableChangedMessage
{
}
