using System;
using System.Net;
using System.Net.Http.Headers;
using Veldalin.Api.Models;

namespace Veldalin.Api.Wrappers
{
    /// <summary>
    /// A reply with its status, headers, rate-limit and paging figures and raw body.
    /// </summary>
    public class VeldalinResponse : IVeldalinResponse
    {
        public ResponseStatus Status { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public bool IsSuccessful => Status == ResponseStatus.Success || Status == ResponseStatus.Pending;

        public string ContentString { get; set; }

        public Error Error { get; set; }

        public HttpResponseHeaders Headers { get; set; }

        public VeldalinRequestSnapshot RequestSnapshot { get; set; }

        public int RateLimitCount { get; set; }

        public int RateLimitRemaining { get; set; }

        public DateTimeOffset RateLimitResetTime { get; set; }

        public int PageSize { get; set; }

        public int TotalRecords { get; set; }

        HttpStatusCode IVeldalinResponse.HttpStatusCode => StatusCode;

        bool IVeldalinResponse.IsSuccessStatusCode => (int)StatusCode >= 200 && (int)StatusCode <= 299;

        string IVeldalinResponse.HttpResponseBody => ContentString;

        /// <summary>
        /// The typed body as an object, for <see cref="VeldalinResponseConversions.ConvertTo{TOut}"/>.
        /// </summary>
        internal virtual object Value => null;

        /// <summary>
        /// Maps an HTTP status code to a <see cref="ResponseStatus"/>.
        /// </summary>
        public static ResponseStatus ToStatus(HttpStatusCode statusCode)
        {
            var code = (int)statusCode;
            switch (code)
            {
                case 202:
                    return ResponseStatus.Pending;
                case 401:
                    return ResponseStatus.Unauthorized;
                case 403:
                    return ResponseStatus.Forbidden;
                case 404:
                    return ResponseStatus.NotFound;
                case 429:
                    return ResponseStatus.RateLimited;
                default:
                    return code >= 200 && code <= 299 ? ResponseStatus.Success : ResponseStatus.Error;
            }
        }

        /// <summary>
        /// Copies everything but the body object from another response.
        /// </summary>
        internal void CopyFrom(IVeldalinResponse other)
        {
            Status = other.Status;
            StatusCode = other.StatusCode;
            ContentString = other.ContentString;
            Error = other.Error;
            Headers = other.Headers;
            RequestSnapshot = other.RequestSnapshot;
            RateLimitCount = other.RateLimitCount;
            RateLimitRemaining = other.RateLimitRemaining;
            RateLimitResetTime = other.RateLimitResetTime;
            PageSize = other.PageSize;
            TotalRecords = other.TotalRecords;
        }
    }

    /// <summary>
    /// A reply with its deserialized body.
    /// </summary>
    public class VeldalinResponse<T> : VeldalinResponse, IVeldalinResponse<T>
    {
        public VeldalinResponse()
        {
        }

        public VeldalinResponse(HttpStatusCode statusCode, T responseObject, string body = null)
        {
            StatusCode = statusCode;
            Status = ToStatus(statusCode);
            ResponseObject = responseObject;
            ContentString = body;
        }

        public T ResponseObject { get; set; }

        T IVeldalinResponse<T>.Object => ResponseObject;

        internal override object Value => ResponseObject;
    }

    /// <summary>
    /// Conversions between response types.
    /// </summary>
    public static class VeldalinResponseConversions
    {
        /// <summary>
        /// Returns the same reply typed as <typeparamref name="TOut"/>; the body object is cast,
        /// or left default when it is not a <typeparamref name="TOut"/>.
        /// </summary>
        public static IVeldalinResponse<TOut> ConvertTo<TOut>(this IVeldalinResponse response)
        {
            var converted = new VeldalinResponse<TOut>();
            converted.CopyFrom(response);
            if ((response as VeldalinResponse)?.Value is TOut value)
            {
                converted.ResponseObject = value;
            }

            return converted;
        }
    }
}
