using Veldalin.Api.Models;

using System.Net;

namespace Veldalin.Api.Exceptions;

/// <summary>
/// Exception associated with HTTP 404: Not Found.
/// </summary>
public class VeldalinNotFoundException : VeldalinException
{
	/// <summary>
	/// Create a new <see cref="VeldalinNotFoundException" />.
	/// </summary>
	/// <param name="message">The exception message.</param>
	public VeldalinNotFoundException(string message)
		: base(message, HttpStatusCode.NotFound)
	{
	}

	/// <summary>
	/// Create a new <see cref="VeldalinNotFoundException" />.
	/// </summary>
	/// <param name="message">The exception message.</param>
	/// <param name="error">The Veldalin error.</param>
	public VeldalinNotFoundException(string message, Error error)
		: base(message, error, HttpStatusCode.NotFound)
	{
	}

	/// <summary>
	/// Create a new <see cref="VeldalinNotFoundException" /> with an API context.
	/// </summary>
	/// <param name="message">The exception message.</param>
	/// <param name="error">The Veldalin error.</param>
	/// <param name="context">The structured API context.</param>
	public VeldalinNotFoundException(string message, Error error, VeldalinApiContext? context)
		: base(message, error, HttpStatusCode.NotFound, context)
	{
	}
}
