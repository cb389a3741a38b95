/*
 * Empty messenger record sent when UpdatesAvailable changes; receivers must re-read the property.
 */
namespace Veldalin.Plugins;

public sealed record ModelUpdatesAvailableChangedMessage
{
}
