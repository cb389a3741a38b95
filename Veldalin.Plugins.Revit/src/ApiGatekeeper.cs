using CommunityToolkit.Diagnostics;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Wrappers;

namespace Veldalin.Plugins;

/// <summary>
/// Provides pre-verification of VeldalinApi method calls, including rate limit checking.
/// </summary>
public sealed class ApiGatekeeper
{
    /// <summary>
    /// The rate limit remaining value below which to pause updates.
    /// </summary>
    private const int MinimumRateLimitRemaining = 10;

    /// <summary>
    /// <see langword="true"/>, if the ApiGatekeeper is rate limited; otherwise, <see langword="false"/>.
    /// </summary>
    private bool _isRateLimited;

    public event EventHandler<RateLimitHitEventArgs>? RateLimitHit;
    public event EventHandler<EventArgs>? RateLimitReset;

    /// <summary>
    /// Gets the current rate limit count (per period).
    /// </summary>
    /// <value>
    /// The rate limit count.
    /// </value>
    public int RateLimitCount { get; private set; }

    /// <summary>
    /// Gets the remaining number of host API calls allowed in the current rate limiting period.
    /// </summary>
    /// <remarks>
    /// Veldalin's rate limiting policy allows customers to make 3600 API calls per hour.
    /// That is equivalent to 1 call every second. Although the idea here is that if you
    /// exhaust your hourly allotment of calls, you can simply wait for the next hour to
    /// make more calls.
    /// </remarks>
    public int RateLimitRemaining { get; private set; }

    /// <summary>
    /// Gets the new rate limit reset time.
    /// </summary>
    /// <value>
    /// The new rate limit reset time.
    /// </value>
    public DateTimeOffset RateLimitResetTime { get; private set; }

    public async Task<T?> ExecuteApi<T>(Func<Task<T?>> func, CancellationToken cancellationToken = default)
        where T : class
    {
        // Checked before the try block, so a null delegate throws to the caller instead of being
        // turned into a default result.
        Guard.IsNotNull(func, nameof(func));

        try
        {
            // Check the current rate limit status.
            UpdateRateLimitStatus();

            // Initial state has zero remaining but a default reset time in the past, so the very
            // first call is allowed through.
            if (!_isRateLimited)
            {
                // Nothing in this class serialises concurrent calls, so the recorded figures
                // reflect whichever reply finished last.
                var result = await func().ConfigureAwait(false);
                if (result is IVeldalinResponse response)
                {
                    RateLimitCount = response.RateLimitCount;
                    RateLimitRemaining = response.RateLimitRemaining;
                    RateLimitResetTime = response.RateLimitResetTime;
                }

                return result;
            }
        }
        catch (VeldalinRateLimitedException ex)
        {
            // A refusal still carries the allowance figures, so it can start the pause even when
            // no earlier reply reported a low count.
            RateLimitCount = ex.RateLimitCount;
            RateLimitRemaining = ex.RateLimitRemaining;
            RateLimitResetTime = ex.RateLimitResetTime;
        }
        finally
        {
            // Runs after every path, including a refusal, so the hit event fires as soon as the
            // recorded allowance drops below the threshold, and the reset event fires on the first
            // call after the reset time passes.
            UpdateRateLimitStatus();
        }

        // A skipped call (already paused) and a refusal both end up here, so callers cannot tell
        // them apart from a reply that was itself null.
        return default(T?);
    }

    /// <summary>
    /// Updates the current rate limit status.
    /// </summary>
    private void UpdateRateLimitStatus()
    {
        var currentIsRateLimited = CheckRateLimitStatus();
        if (_isRateLimited != currentIsRateLimited)
        {
            _isRateLimited = currentIsRateLimited;

            if (_isRateLimited)
            {
                // Handlers run synchronously on the calling thread before the result is returned.
                RateLimitHit?.Invoke(this, new RateLimitHitEventArgs(RateLimitResetTime));
            }
            else
            {
                RateLimitReset?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Checks the rate limit status.
    /// </summary>
    private bool CheckRateLimitStatus()
    {
        // If we have reached our rate limited threshold, then set the flag.
        if (RateLimitRemaining < MinimumRateLimitRemaining)
        {
            // Determine if we are still within the reset time window.
            if ((RateLimitResetTime - DateTimeOffset.UtcNow).Ticks > 0)
            {
                // Return true, indicating we are still rate limited.
                return true;
            }
        }

        // If we reach this point, the we are not rate limited.
        return false;
    }
}
