using Veldalin.Api.Models;

using System.Net;

namespace Veldalin.Api.Exceptions;

/// <summary>
/// Exception associated with HTTP 401: Unauthorized.
/// </summary>
public class VeldalinUnauthorizedException : VeldalinException
{
	/// <summary>
	/// Create a new <see cref="VeldalinUnauthorizedException" />.
	/// </summary>
	/// <param name="message">The exception message.</param>
	public VeldalinUnauthorizedException(string message)
		: base(message, HttpStatusCode.Unauthorized)
	{
	}

	/// <summary>
	/// Create a new <see cref="VeldalinUnauthorizedException" />.
	/// </summary>
	/// <param name="message">The exception message.</param>
	/// <param name="error">The Veldalin error.</param>
	public VeldalinUnauthorizedException(string message, Error error)
		: base(message, error, HttpStatusCode.Unauthorized)
	{
	}

	/// <summary>
	/// Create a new <see cref="VeldalinUnauthorizedException" /> with an API context.
	/// </summary>
	/// <param name="message">The exception message.</param>
	/// <param name="error">The Veldalin error.</param>
	/// <param name="context">The structured API context.</param>
	public VeldalinUnauthorizedException(string message, Error error, VeldalinApiContext? context)
		: base(message, error, HttpStatusCode.Unauthorized, context)
	{
	}
}
