using Veldalin.Api.Wrappers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.RequestHandlers
{
    /// <summary>
    /// Handles the building and executing of the Veldalin REST requests.
    /// </summary>
    public interface IRequestHandler : IDisposable
    {
        /// <summary>
        /// Executes a request with no return type.
        /// </summary>
        Task<IVeldalinResponse> ExecuteAsync(IVeldalinRequest request, CancellationToken cancellationToken);
        /// <summary>
        /// Executes a request with a return type.
        /// </summary>
        Task<IVeldalinResponse<T>> ExecuteAsync<T>(IVeldalinRequest request, CancellationToken cancellationToken) where T : class;
    }
}
