/*
 * Empty messenger record sent when the open document's models change.
 */
namespace Veldalin.Plugins;

public sealed record DocumentsChangedMessage
{
}
