using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Services
{
    /// <summary>
    /// Sends requests and returns the raw replies; the body is not parsed here.
    /// </summary>
    public interface IVeldalinService
    {
        /// <summary>
        /// Sends a request now.
        /// </summary>
        Task<IVeldalinResponse> ToResponseAsync(IVeldalinRequest request, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sends a request now; the reply is typed for a later parse.
        /// </summary>
        Task<IVeldalinResponse<T>> ToResponseAsync<T>(IVeldalinRequest request, CancellationToken cancellationToken = default) where T : class;

        /// <summary>
        /// Sends a request after the queued requests before it, one at a time.
        /// </summary>
        Task<IVeldalinResponse> EnqueueAsync(IVeldalinRequest request, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sends a request after the queued requests before it, one at a time.
        /// </summary>
        Task<IVeldalinResponse<T>> EnqueueAsync<T>(IVeldalinRequest request, CancellationToken cancellationToken = default) where T : class;
    }
}
