/*
 * Payload-free record used as a messenger message; receivers react to its type alone.
 */
namespace Veldalin.Plugins;

public sealed record ModelContextChangedMessage;
