/*
 * Record with no members, so its type alone carries the meaning.
 */
namespace Veldalin.Plugins;

public sealed record ProgressStoppedMessage;
