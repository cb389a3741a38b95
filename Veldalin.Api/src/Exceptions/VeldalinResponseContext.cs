/*
 * Response details that BuildApiContext fills when a failed response is turned into an exception.
 */
using Veldalin.Api.Models;

using System;
using System.Collections.Generic;
using System.Net;

namespace Veldalin.Api.Exceptions;

public class VeldalinResponseContext
{
	public string Status { get; set; }

	public HttpStatusCode StatusCode { get; set; }

	public string? Content { get; set; }

	/// <summary>
	/// Multiple values for one header are joined with a comma and space, and keys compare
	/// case-insensitively.
	/// </summary>
	public IDictionary<string, string>? Headers { get; set; }

	public int? RateLimitCount { get; set; }

	public int? RateLimitRemaining { get; set; }

	public DateTimeOffset? RateLimitResetTime { get; set; }

	public Error? ParsedError { get; set; }

	public int? PageSize { get; set; }

	public int? TotalRecords { get; set; }
}
