/*
 * Record with value equality carrying a file name and message text.
 */
namespace Veldalin.Plugins;

public sealed record ProgressStartedMessage
{
    public string FileName { get; set; }

    public string Message { get; set; }
}
