/*
 * Describes an API response: raw HTTP status, body and headers, a parsed status and settable
 * Error, the request snapshot that produced it, rate-limit counters and paging totals.
 */
using System;
using System.Net;
using System.Net.Http.Headers;
using Veldalin.Api.Models;

namespace Veldalin.Api.Wrappers
{
    public interface IVeldalinResponse
    {
        HttpStatusCode HttpStatusCode { get; }
        bool IsSuccessStatusCode { get; }
        string HttpResponseBody { get; }

        ResponseStatus Status { get; }
        HttpStatusCode StatusCode { get; }
        bool IsSuccessful { get; }
        string ContentString { get; }
        Error Error { get; set; }
        HttpResponseHeaders Headers { get; }
        VeldalinRequestSnapshot RequestSnapshot { get; }
        int RateLimitCount { get; }
        int RateLimitRemaining { get; }
        DateTimeOffset RateLimitResetTime { get; }
        int PageSize { get; }
        int TotalRecords { get; }
    }

    /// <summary>
    /// The typed payload is exposed twice: Object can only be read, while ResponseObject can also
    /// be assigned.
    /// </summary>
    public interface IVeldalinResponse<T> : IVeldalinResponse
    {
        T Object { get; }

        T ResponseObject { get; set; }
    }
}
