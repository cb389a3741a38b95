using CommunityToolkit.Diagnostics;

using Veldalin.Api.Wrappers;

using System;
using System.Collections.Generic;

namespace Veldalin.Api.Extensions;

/// <summary>
/// Extension methods over <see cref="IVeldalinRequest"/>.
/// </summary>
public static class VeldalinRequestExtensions
{
	/// <summary>
	/// Add a parameter.
	/// </summary>
	/// <param name="request">The request.</param>
	/// <param name="name">The parameter name.</param>
	/// <param name="value">The parameter value.</param>
	/// <typeparam name="T">The type of the request.</typeparam>
	/// <returns>The request.</returns>
	public static T Param<T>(this T request, string name, int? value) where T : IVeldalinRequest =>
		request.Param(name, $"{value}");

	/// <summary>
	/// Add a parameter.
	/// </summary>
	/// <param name="request">The request.</param>
	/// <param name="name">The parameter name.</param>
	/// <param name="value">The parameter value.</param>
	/// <typeparam name="T">The type of the request.</typeparam>
	/// <returns>The request.</returns>
	public static T Param<T>(this T request, string name, long? value) where T : IVeldalinRequest =>
		request.Param(name, $"{value}");

	/// <summary>
	/// Add a boolean parameter.
	/// </summary>
	/// <param name="request">The request.</param>
	/// <param name="name">The parameter name.</param>
	/// <param name="value">The parameter value.</param>
	/// <typeparam name="T">The type of the request.</typeparam>
	/// <returns>The request.</returns>
	public static T Param<T>(this T request, string name, bool value) where T : IVeldalinRequest =>
		request.Param(name, value ? "true" : "false");

	/// <summary>
	/// Add a parameter.
	/// </summary>
	/// <param name="request">The request.</param>
	/// <param name="name">The parameter name.</param>
	/// <param name="value">The parameter value.</param>
	/// <typeparam name="T">The type of the request.</typeparam>
	/// <returns>The request.</returns>
	public static T Param<T>(this T request, string name, string value) where T : IVeldalinRequest
	{
		// Null, empty and whitespace values add nothing and leave any earlier value under this
		// name in place. A null int? or long? becomes "" through interpolation and is skipped here
		// too.
		if (string.IsNullOrWhiteSpace(value))
		{
			return request;
		}

		// Indexer assignment means a later call with the same name overwrites the earlier value
		// rather than adding a second one.
		request.Parameters[name] = value;
		return request;
	}

	/// <summary>
	/// Add a parameter.
	/// </summary>
	/// <param name="request">The request.</param>
	/// <param name="name">The parameter name.</param>
	/// <param name="values">The parameter values.</param>
	/// <typeparam name="T">The type of the request.</typeparam>
	/// <returns>The request.</returns>
	public static T Param<T>(this T request, string name, IReadOnlyCollection<string> values) where T : IVeldalinRequest
	{
		// A null or empty collection adds no parameter, so the name is left out of the query
		// entirely.
		if (values == null || values.Count == 0)
		{
			return request;
		}

		// Values are joined into one comma-separated value: ["a", "b"] becomes "a,b". Values that
		// contain commas are not escaped.
		request.Parameters[name] = string.Join(",", values);
		return request;
	}

	/// <summary>
	/// Add a company_id param.
	/// </summary>
	/// <param name="request">The request.</param>
	/// <param name="companyId">The company_id value.</param>
	/// <typeparam name="T">The type of the request.</typeparam>
	/// <returns>The request.</returns>
	public static T CompanyIdParam<T>(this T request, long companyId) where T : IVeldalinRequest
	{
		// Zero and negative ids are treated as unset and add no parameter.
		if (companyId <= 0)
		{
			return request;
		}

		request.Param("company_id", companyId);
		return request;
	}

	/// <summary>
	/// Add a project_id param.
	/// </summary>
	/// <param name="request">The request.</param>
	/// <param name="projectId">The project_id value.</param>
	/// <typeparam name="T">The type of the request.</typeparam>
	/// <returns>The request.</returns>
	public static T ProjectIdParam<T>(this T request, long projectId) where T : IVeldalinRequest
	{
		// Zero and negative ids are treated as unset and add no parameter.
		if (projectId <= 0)
		{
			return request;
		}

		request.Param("project_id", projectId);
		return request;
	}

	/// <summary>
	/// Add page and per_page to parameters.
	/// </summary>
	/// <param name="request">The request.</param>
	/// <param name="pageNumber">The number of the page to request.</param>
	/// <param name="pageSize">The size of pages to request.</param>
	/// <typeparam name="T">The type of the request.</typeparam>
	/// <returns>The request.</returns>
	public static T PagingParams<T>(this T request, int? pageNumber, int? pageSize) where T : IVeldalinRequest
	{
		// Either value may be null; a null one is left out, so page=2 with a null size sends only
		// "page=2".
		request.Param("page", pageNumber).Param("per_page", pageSize);
		return request;
	}

	/// <summary>
	/// Add a client-side HTTP header.
	/// </summary>
	/// <param name="request">The request.</param>
	/// <param name="name">The header name.</param>
	/// <param name="value">The header value.</param>
	/// <typeparam name="T">The type of the request.</typeparam>
	/// <returns>The request.</returns>
	public static T Header<T>(this T request, string name, string value) where T : IVeldalinRequest
	{
		// A blank name throws, while a blank value only skips the header.
		Guard.IsNotNullOrWhiteSpace(name);

		if (string.IsNullOrWhiteSpace(value))
		{
			return request;
		}

		// Overwrites any header already set under the same name.
		request.HttpHeaders[name] = value;
		return request;
	}

	/// <summary>
	/// Sets the HTTP method.
	/// </summary>
	/// <param name="request">The request.</param>
	/// <param name="method">The RequestMethod.</param>
	/// <typeparam name="T">The type of the request.</typeparam>
	/// <returns>The request.</returns>
	public static T Method<T>(this T request, RequestMethod method) where T : IVeldalinRequest
	{
		request.Method = method;
		return request;
	}

	/// <summary>
	/// Adds a payload string as body content.
	/// </summary>
	/// <param name="request">The request.</param>
	/// <param name="value">The payload.</param>
	/// <typeparam name="T">The type of the request.</typeparam>
	/// <returns>The request.</returns>
	public static T Payload<T>(this T request, string value) where T : IVeldalinRequest
	{
		// Replaces the whole body string; null is stored as given.
		request.Payload = value;
		return request;
	}

	/// <summary>
	/// Add a client-side payload parameter.
	/// </summary>
	/// <param name="request">The request.</param>
	/// <param name="name">The payload parameter name.</param>
	/// <param name="value">The payload parameter value.</param>
	/// <typeparam name="T">The type of the request.</typeparam>
	/// <returns>The request.</returns>
	public static T Payload<T>(this T request, string name, string value) where T : IVeldalinRequest
	{
		// A blank name throws, while a blank value only skips the parameter.
		Guard.IsNotNullOrWhiteSpace(name);

		if (string.IsNullOrWhiteSpace(value))
		{
			return request;
		}

		// Overwrites any payload parameter already set under the same name.
		request.PayloadParameters[name] = value;
		return request;
	}

	/// <summary>
	/// Adds a timeout interval to an HTTP request.
	/// </summary>
	/// <param name="request">The request.</param>
	/// <param name="timeSpan">The interval to wait until a response times out.</param>
	/// <typeparam name="T">The type of the request.</typeparam>
	/// <returns>The request.</returns>
	public static T Timeout<T>(this T request, TimeSpan timeSpan) where T : IVeldalinRequest
	{
		request.Timeout = timeSpan;
		return request;
	}
}
