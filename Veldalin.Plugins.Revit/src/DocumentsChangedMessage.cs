/*
 * Memberless sealed record whose type alone is the signal; every instance compares equal.
 */
namespace Veldalin.Plugins
{
    public sealed record DocumentsChangedMessage;
}
