/*
 * Payload-free message sent whenever the document controller's UpdatesAvailable flag changes
 * value.
 */
namespace Veldalin.Plugins;

public sealed record ModelUpdatesAvailableChangedMessage;
