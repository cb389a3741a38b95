/*
 * Record with value equality pairing status text with a Progress number.
 */
namespace Veldalin.Plugins;

public sealed record ProgressChangedMessage
{
    public string Message { get; set; }

    public double Progress { get; set; }
}
