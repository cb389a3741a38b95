using CommunityToolkit.Diagnostics;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Wrappers;

namespace Veldalin.Plugins;

/// <summary>Controls access to the Veldalin API.</summary>
public sealed class ApiGatekeeper
{
    private const int MinimumRateLimitRemaining = 10;
    private bool _isRateLimited;

    /// <summary>Occurs when the rate limit has been hit.</summary>
    public event EventHandler<RateLimitHitEventArgs>? RateLimitHit;

    /// <summary>Occurs when the rate limit has been reset.</summary>
    public event EventHandler<EventArgs>? RateLimitReset;

    /// <summary>Gets the rate limit count.</summary>
    public int RateLimitCount
    {
        get;
        private set;
    }

    /// <summary>Gets the rate limit remaining.</summary>
    public int RateLimitRemaining
    {
        get;
        private set;
    }

    /// <summary>Gets the rate limit reset time.</summary>
    public DateTimeOffset RateLimitResetTime
    {
        get;
        private set;
    }

    /// <summary>Executes a Veldalin API function.</summary>
    /// <param name="func">The function to execute</param>
    /// <param name="cancellationToken">Used to cancel the execution.</param>
    /// <returns>A task that represents the execution of the API function. Returns a <see langword="null"/> if the rate limit has been reached.</returns>
    public async Task<T?> ExecuteApi<T>(Func<Task<T>> func, CancellationToken cancellationToken = default)
        where T: class
    {
        Guard.IsNotNull(func);

        try
        {
            // Don't execute API when rate limited...
            UpdateRateLimitStatus();
            // While limited, the function is never invoked and the method returns null, so callers
            // cannot tell a skipped call from an empty result.
            if (!_isRateLimited)
            {
                var response = await func().ConfigureAwait(false);
                // Only responses that carry rate-limit headers update the counters; other result
                // types leave the previous values in place.
                if (response is IVeldalinResponse veldalinResponse)
                {
                    RateLimitCount = veldalinResponse.RateLimitCount;
                    RateLimitRemaining = veldalinResponse.RateLimitRemaining;
                    RateLimitResetTime = veldalinResponse.RateLimitResetTime;
                }

                return response;
            }
        }
        catch (VeldalinRateLimitedException ex)
        {
            RateLimitCount = ex.RateLimitCount;
            RateLimitRemaining = ex.RateLimitRemaining;
            RateLimitResetTime = ex.RateLimitResetTime;
        }
        finally
        {
            // Runs after both success and a rate-limit exception, so headers from either path are
            // what decide the next call.
            UpdateRateLimitStatus();
        }

        return null;
    }

    private void UpdateRateLimitStatus()
    {
        var isRateLimited = CheckRateLimitStatus();
        // Events fire only when the state flips, so a run of blocked calls raises RateLimitHit
        // once and not once per call.
        if (_isRateLimited != isRateLimited)
        {
            _isRateLimited = isRateLimited;
            if (_isRateLimited)
            {
                RateLimitHit?.Invoke(this, new RateLimitHitEventArgs(RateLimitResetTime));
            }
            else
            {
                RateLimitReset?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    private bool CheckRateLimitStatus()
    {
        // Blocks calls once fewer than ten requests are left, keeping a margin instead of waiting
        // for the server to refuse at zero.
        if (RateLimitRemaining < MinimumRateLimitRemaining)
        {
            // Rate limiting holds only while the reset time is still ahead; once it has passed,
            // calls resume even though the remaining count is below the floor.
            var resetTicks = (RateLimitResetTime - DateTimeOffset.UtcNow).Ticks;
            if (resetTicks > 0)
            {
                return true;
            }
        }

        return false;
    }
}
