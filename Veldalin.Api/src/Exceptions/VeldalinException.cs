using Veldalin.Api.Models;

using System;
using System.Net;

namespace Veldalin.Api.Exceptions;

/// <summary>
/// Base <see cref="VeldalinException" />.
/// </summary>
public class VeldalinException : Exception
{
	/// <summary>
	/// Create a new <see cref="VeldalinException" />.
	/// </summary>
	/// <param name="statusCode">The HTTP response status code.</param>
	public VeldalinException(HttpStatusCode statusCode)
	{
		// Message and Error stay at their defaults with this constructor.
		StatusCode = statusCode;
	}

	/// <summary>
	/// Create a new <see cref="VeldalinException" />
	/// </summary>
	/// <param name="message">The exception message..</param>
	/// <param name="statusCode">The HTTP response status code.</param>
	public VeldalinException(string message, HttpStatusCode statusCode)
		: base(message)
	{
		StatusCode = statusCode;
	}

	/// <summary>
	/// Create a new <see cref="VeldalinException" />.
	/// </summary>
	/// <param name="message">The exception message.</param>
	/// <param name="error">The Veldalin error.</param>
	/// <param name="statusCode">The HTTP response status code.</param>
	public VeldalinException(string message, Error error, HttpStatusCode statusCode)
		: base(message)
	{
		Error = error;
		StatusCode = statusCode;
	}

	/// <summary>
	/// Create a new <see cref="VeldalinException" /> with an API context.
	/// </summary>
	/// <param name="message">The exception message.</param>
	/// <param name="error">The Veldalin error.</param>
	/// <param name="statusCode">The HTTP response status code.</param>
	/// <param name="context">The structured API context.</param>
	public VeldalinException(string message, Error error, HttpStatusCode statusCode, VeldalinApiContext? context)
		: this(message, error, statusCode)
	{
		// Chains to the three-argument constructor first, so Error and StatusCode are set before
		// the context.
		Context = context;
	}

	/// <summary>
	/// Gets or sets the HTTP status code returned with this exception.
	/// </summary>
	public HttpStatusCode StatusCode { get; set; }

	/// <summary>
	/// Gets or sets the <see cref="Error" /> returned from Veldalin.
	/// </summary>
	public Error? Error { get; set; }

	/// <summary>
	/// Gets or sets the safe diagnostic context for the API call that produced this exception.
	/// </summary>
	public VeldalinApiContext? Context { get; set; }
}
