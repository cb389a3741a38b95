using Veldalin.Api.Models;

using System;
using System.Net;

namespace Veldalin.Api.Exceptions;

/// <summary>
/// Exception associated with rate limiting.
/// </summary>
public class VeldalinRateLimitedException : VeldalinException
{
	/// <summary>
	/// Create a new <see cref="VeldalinRateLimitedException" />.
	/// </summary>
	/// <param name="message">The exception message.</param>
	public VeldalinRateLimitedException(string message)
		: base(message, (HttpStatusCode)429)
	{
	}

	/// <summary>
	/// Create a new <see cref="VeldalinRateLimitedException" />.
	/// </summary>
	/// <param name="message">The exception message.</param>
	/// <param name="error">The Veldalin error.</param>
	public VeldalinRateLimitedException(string message, Error error)
		: base(message, error, (HttpStatusCode)429)
	{
	}

	/// <summary>
	/// Create a new <see cref="VeldalinRateLimitedException" />.
	/// </summary>
	/// <param name="message">The exception message.</param>
	/// <param name="error">The Veldalin error.</param>
	/// <param name="rateLimitCount">The total rate limit count such as 3600.</param>
	/// <param name="rateLimitRemaining">The remaining rate limit count.</param>
	/// <param name="rateLimitResetTime">The rate limit reset time.</param>
	public VeldalinRateLimitedException(string message, Error error, int rateLimitCount, int rateLimitRemaining, DateTimeOffset rateLimitResetTime)
		: this(message, error)
	{
		// These three values are only set through this constructor or the one with a context; the
		// other constructors leave them at 0 and default(DateTimeOffset).
		RateLimitCount = rateLimitCount;
		RateLimitRemaining = rateLimitRemaining;
		// Callers can compare this reset time against the current time to decide how long to wait
		// before retrying.
		RateLimitResetTime = rateLimitResetTime;
	}

	/// <summary>
	/// Create a new <see cref="VeldalinRateLimitedException" /> with an API context.
	/// </summary>
	/// <param name="message">The exception message.</param>
	/// <param name="error">The Veldalin error.</param>
	/// <param name="rateLimitCount">The total rate limit count such as 3600.</param>
	/// <param name="rateLimitRemaining">The remaining rate limit count.</param>
	/// <param name="rateLimitResetTime">The rate limit reset time.</param>
	/// <param name="context">The structured API context.</param>
	public VeldalinRateLimitedException(string message, Error error, int rateLimitCount, int rateLimitRemaining, DateTimeOffset rateLimitResetTime, VeldalinApiContext? context)
		: this(message, error, rateLimitCount, rateLimitRemaining, rateLimitResetTime)
	{
		// Context is assigned after chaining, since no base constructor in this chain takes it.
		Context = context;
	}

	/// <summary>
	/// Gets the rate limit count per 1 hour (for example 3600).
	/// </summary>
	public int RateLimitCount { get; }

	/// <summary>
	/// Gets the count remaining per hour that can be retried.
	/// </summary>
	public int RateLimitRemaining { get; }

	/// <summary>
	/// Gets the time that the hour rate limit will reset.
	/// </summary>
	public DateTimeOffset RateLimitResetTime { get; }
}
