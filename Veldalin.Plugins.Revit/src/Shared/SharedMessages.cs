/*
 * Declares a user-change message with no data, an upload exception with a fixed message, and event
 * data carrying the time a rate limit resets.
 */
namespace Veldalin.Plugins;

/// <summary>Sent when the signed-in user changes (sign-in, sign-out).</summary>
public sealed record UserChangedMessage;

public sealed class UploadFileFailedException : Exception
{
    public UploadFileFailedException() : base("The file could not be uploaded.") { }
}

public sealed class RateLimitHitEventArgs : EventArgs
{
    public RateLimitHitEventArgs(DateTimeOffset rateLimitResetTime) => RateLimitResetTime = rateLimitResetTime;

    public DateTimeOffset RateLimitResetTime { get; }
}
