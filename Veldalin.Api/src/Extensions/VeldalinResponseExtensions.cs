using Veldalin.Api.Converters;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Extensions;
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;

using CommunityToolkit.Diagnostics;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Veldalin.Api.Extensions;

/// <summary>
/// Extension methods for <see cref="IVeldalinResponse"/>.
/// </summary>
public static class VeldalinResponseExtensions
{
	/// <summary>
	/// Parses and sets results onto the response object of a <see cref="VeldalinResponse{T}" />.
	/// </summary>
	/// <param name="response">The response.</param>
	/// <param name="converter">The <see cref="VeldalinJsonConverter" />.</param>
	/// <typeparam name="T">The response object type.</typeparam>
	/// <returns>The same response instance.</returns>
	/// <exception cref="VeldalinException">
	/// When the response status is not <see cref="ResponseStatus.Success" /> or
	/// <see cref="ResponseStatus.Pending" />.
	/// </exception>
	public static IVeldalinResponse<T> ParseResults<T>(this IVeldalinResponse<T> response, IVeldalinConverter converter) where T : class
	{
		Guard.IsNotNull(response);
		Guard.IsNotNull(converter);

		// Only Success and Pending count as non-errors; every other status throws before any
		// content is parsed.
		if (response.Status != ResponseStatus.Success && response.Status != ResponseStatus.Pending)
		{
			throw response.CreateVeldalinError(converter);
		}

		// An empty body leaves ResponseObject as it was instead of parsing an empty string.
		if (!string.IsNullOrWhiteSpace(response.ContentString))
		{
			response.ResponseObject = converter.Parse<T>(response.ContentString);
		}

		return response;
	}

	/// <summary>
	/// Parses and sets results onto the response object of a <see cref="VeldalinResponse" />.
	/// </summary>
	/// <param name="response">The response.</param>
	/// <param name="converter">The <see cref="VeldalinJsonConverter" />.</param>
	/// <returns>The same response instance.</returns>
	/// <exception cref="VeldalinException">
	/// When the response status is not <see cref="ResponseStatus.Success" /> or
	/// <see cref="ResponseStatus.Pending" />.
	/// </exception>
	public static IVeldalinResponse ParseResults(this IVeldalinResponse response, IVeldalinConverter converter)
	{
		Guard.IsNotNull(response);
		Guard.IsNotNull(converter);

		// Same status rule as the generic overload, for responses that carry no typed result.
		if (response.Status != ResponseStatus.Success && response.Status != ResponseStatus.Pending)
		{
			throw response.CreateVeldalinError(converter);
		}

		return response;
	}

	/// <summary>
	/// Creates the appropriate Veldalin Exception based on the response.
	/// </summary>
	/// <param name="response">The <see cref="VeldalinResponse" />.</param>
	/// <param name="converter">The <see cref="VeldalinJsonConverter" />.</param>
	/// <returns>The exception with a stable message and attached error model.</returns>
	/// <exception cref="VeldalinUnauthorizedException" />
	/// <exception cref="VeldalinForbiddenException" />
	/// <exception cref="VeldalinNotFoundException" />
	/// <exception cref="VeldalinRateLimitedException" />
	/// <exception cref="VeldalinException" />
	private static Exception CreateVeldalinError(this IVeldalinResponse response, IVeldalinConverter converter)
	{
		Guard.IsNotNull(response);
		Guard.IsNotNull(converter);

		// The parsed error is stored on the response before the exception is built, so callers
		// holding the response see it as well.
		var (veldalinError, parsedErrorString) = response.ParseError(converter);
		response.Error = veldalinError;

		var context = BuildApiContext(response.RequestSnapshot, response, veldalinError);
		var message = BuildConciseErrorMessage(response, parsedErrorString);

		// Statuses without a dedicated type fall through to the base exception, which carries the
		// raw status code.
		return response.Status switch
		{
			ResponseStatus.Unauthorized => new VeldalinUnauthorizedException(message, response.Error, context),
			ResponseStatus.Forbidden => new VeldalinForbiddenException(message, response.Error, context),
			ResponseStatus.NotFound => new VeldalinNotFoundException(message, response.Error, context),
			ResponseStatus.RateLimited => new VeldalinRateLimitedException(message, response.Error, response.RateLimitCount, response.RateLimitRemaining, response.RateLimitResetTime, context),
			_ => new VeldalinException(message, response.Error, response.StatusCode, context),
		};
	}

	/// <summary>
	/// Builds diagnostics for an exception already being thrown, so each step is guarded and a
	/// failure leaves that part null instead of replacing the original error.
	/// </summary>
	private static VeldalinApiContext BuildApiContext(VeldalinRequestSnapshot requestSnapshot, IVeldalinResponse response, Error parsedError)
	{
		// Runs one assignment and drops any exception it raises, so one failing rate-limit or
		// paging getter doesn't lose the rest.
		void SetOrIgnore(Action setter)
		{
			try
			{
				setter();
			}
			catch
			{
			}
		}

		var ctx = new VeldalinApiContext();

		if (requestSnapshot != null)
		{
			try
			{
				ctx.Request = new VeldalinRequestContext
				{
					Method = requestSnapshot.Method,
					Url = requestSnapshot.Url,
					Headers = requestSnapshot.Headers,
					Body = requestSnapshot.Body,
				};
			}
			catch
			{
			}
		}

		try
		{
			// Case-insensitive keys, so header lookups don't depend on how the server cased the
			// names.
			var respHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (response.Headers != null)
			{
				foreach (var kv in response.Headers)
				{
					// Repeated headers collapse into one comma-separated value; a null value list
					// becomes "".
					respHeaders[kv.Key] = string.Join(", ", kv.Value ?? Array.Empty<string>());
				}
			}

			ctx.Response = new VeldalinResponseContext
			{
				Status = response.Status.ToString(),
				StatusCode = response.StatusCode,
				Content = response.ContentString,
				Headers = respHeaders,
				ParsedError = parsedError,
			};

			SetOrIgnore(() => ctx.Response.RateLimitCount = response.RateLimitCount);
			SetOrIgnore(() => ctx.Response.RateLimitRemaining = response.RateLimitRemaining);
			SetOrIgnore(() => ctx.Response.RateLimitResetTime = response.RateLimitResetTime);
			SetOrIgnore(() => ctx.Response.PageSize = response.PageSize);
			SetOrIgnore(() => ctx.Response.TotalRecords = response.TotalRecords);
		}
		catch
		{
		}

		return ctx;
	}

	/// <summary>
	/// Example: "Veldalin API Error: status=NotFound, statusCode=404, error={...}". The error part
	/// is left out when nothing was parsed.
	/// </summary>
	private static string BuildConciseErrorMessage(IVeldalinResponse response, string parsedErrorString)
	{
		var sb = new StringBuilder();
		sb.Append($"Veldalin API Error: status={response.Status}");

		// Invariant culture keeps the numeric code free of culture-specific digits or separators.
		var code = ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture);
		sb.Append(", statusCode=" + code);

		if (!string.IsNullOrWhiteSpace(parsedErrorString))
		{
			sb.Append(", error=" + parsedErrorString);
		}

		return sb.ToString();
	}

	/// <summary>
	/// Parses a <see cref="Error" /> object from the response's content string.
	/// </summary>
	/// <param name="response">The <see cref="VeldalinResponse" />.</param>
	/// <param name="converter">The <see cref="VeldalinJsonConverter" />.</param>
	/// <param name="defaultMessage">The message to use if no error can be parsed.</param>
	/// <returns>
	/// A tuple containing the <see cref="Error" /> object and a string containing the content if the content can't be parsed, or the <paramref name="defaultMessage" />.
	/// </returns>
	private static (Error ParsedError, string ParsedString) ParseError(this IVeldalinResponse response, IVeldalinConverter converter, string defaultMessage = "")
	{
		// A WWW-Authenticate challenge takes priority over the body, and its text becomes the
		// error message.
		var authenticationHeader = response.Headers?.WwwAuthenticate.FirstOrDefault();
		if (authenticationHeader != null)
		{
			var parsedError = new Error
			{
				Code = ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture),
				Message = authenticationHeader.ToString(),
			};

			return (parsedError, parsedError.Message);
		}

		// Without content, any error already on the response is kept and the default message is
		// used.
		if (string.IsNullOrWhiteSpace(response.ContentString))
		{
			return (response.Error, defaultMessage);
		}

		try
		{
			var veldalinError = converter.Parse<Error>(response.ContentString);
			return (veldalinError, response.ContentString);
		}
		catch (Exception)
		{
			// Do not mask the original Veldalin API context if parsing the error payload itself fails.
		}

		// When the body doesn't parse as an Error, the raw body is still returned as the message
		// text.
		return (response.Error, response.ContentString);
	}
}
