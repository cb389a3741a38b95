using System.Net;

namespace Veldalin.Api
{
    /// <summary>
    /// Status, success flag and raw body of an HTTP reply.
    /// </summary>
    public interface IVeldalinResponse
    {
        HttpStatusCode HttpStatusCode { get; }
        bool IsSuccessStatusCode { get; }
        string HttpResponseBody { get; }
    }

    /// <summary>
    /// Adds the deserialized body as Object.
    /// </summary>
    public interface IVeldalinResponse<T> : IVeldalinResponse
    {
        T Object { get; }
    }
}
