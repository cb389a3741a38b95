/*
 * Request details that BuildApiContext copies from the request snapshot when a failed response
 * becomes an exception.
 */
using System;
using System.Collections.Generic;

namespace Veldalin.Api.Exceptions;

public class VeldalinRequestContext
{
	public string Method { get; set; }

	public Uri Url { get; set; }

	public string? ContentType { get; set; }

	public IDictionary<string, string>? Headers { get; set; }

	public string? Body { get; set; }
}
