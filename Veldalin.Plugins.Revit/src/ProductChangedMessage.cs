/*
 * Empty record sent through the messenger once the host product's name and version have been set.
 */
namespace Veldalin.Plugins
{
    public sealed record ProductChangedMessage;
}
