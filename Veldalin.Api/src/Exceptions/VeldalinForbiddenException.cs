using Veldalin.Api.Models;

using System.Net;

namespace Veldalin.Api.Exceptions;

/// <summary>
/// Exception associated with HTTP 403: Forbidden.
/// </summary>
public class VeldalinForbiddenException : VeldalinException
{
	/// <summary>
	/// Create a new <see cref="VeldalinForbiddenException" />.
	/// </summary>
	/// <param name="message">The exception message.</param>
	public VeldalinForbiddenException(string message)
		: base(message, HttpStatusCode.Forbidden)
	{
	}

	/// <summary>
	/// Create a new <see cref="VeldalinForbiddenException" />.
	/// </summary>
	/// <param name="message">The exception message.</param>
	/// <param name="error">The Veldalin error.</param>
	public VeldalinForbiddenException(string message, Error error)
		: base(message, error, HttpStatusCode.Forbidden)
	{
	}

	/// <summary>
	/// Create a new <see cref="VeldalinForbiddenException" /> with an API context.
	/// </summary>
	/// <param name="message">The exception message.</param>
	/// <param name="error">The Veldalin error.</param>
	/// <param name="context">The structured API context.</param>
	public VeldalinForbiddenException(string message, Error error, VeldalinApiContext? context)
		: base(message, error, HttpStatusCode.Forbidden, context)
	{
	}
}
