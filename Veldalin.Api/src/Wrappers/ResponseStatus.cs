namespace Veldalin.Api.Wrappers
{
    /// <summary>
    /// Outcome of a request, from its HTTP status code.
    /// </summary>
    public enum ResponseStatus
    {
        /// <summary>Any status not listed here (4xx/5xx, or no answer).</summary>
        Error,

        /// <summary>2xx other than 202.</summary>
        Success,

        /// <summary>202 Accepted.</summary>
        Pending,

        /// <summary>401.</summary>
        Unauthorized,

        /// <summary>403.</summary>
        Forbidden,

        /// <summary>404.</summary>
        NotFound,

        /// <summary>429.</summary>
        RateLimited,
    }
}
