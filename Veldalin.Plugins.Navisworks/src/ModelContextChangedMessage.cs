/*
 * Empty messenger record that carries no data; receivers act on arrival only.
 */
namespace Veldalin.Plugins;

public sealed record ModelContextChangedMessage
{
}
