/*
 * Passes requests to the request handler either at once or through a one-permit semaphore.
 * Enqueued requests therefore run one at a time, in the order they gain the permit, while direct
 * calls bypass the semaphore and can overlap them. The service owns the handler and disposes it
 * together with the semaphore.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.RequestHandlers;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Services
{
    /// <summary>
    /// Default <see cref="IVeldalinService"/> over an <see cref="IRequestHandler"/>.
    /// </summary>
    public class VeldalinService : IVeldalinService, IDisposable
    {
        private readonly IRequestHandler _handler;

        /// <summary>
        /// One permit: queued requests go out one after another.
        /// </summary>
        private readonly SemaphoreSlim _queue = new SemaphoreSlim(1, 1);

        public VeldalinService(IRequestHandler handler)
        {
            // A null handler fails here rather than on the first request.
            _handler = handler ?? throw new ArgumentNullException(nameof(handler));
        }

        /// <summary>
        /// Direct calls share the handler but not the queue.
        /// </summary>
        public Task<IVeldalinResponse> ToResponseAsync(IVeldalinRequest request, CancellationToken cancellationToken = default)
        {
            return _handler.ExecuteAsync(request, cancellationToken);
        }

        public Task<IVeldalinResponse<T>> ToResponseAsync<T>(IVeldalinRequest request, CancellationToken cancellationToken = default) where T : class
        {
            return _handler.ExecuteAsync<T>(request, cancellationToken);
        }

        public async Task<IVeldalinResponse> EnqueueAsync(IVeldalinRequest request, CancellationToken cancellationToken = default)
        {
            // The wait sits outside the try, so a cancel during the wait throws before a permit is
            // held, and finally never releases a permit that was never taken.
            await _queue.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                return await _handler.ExecuteAsync(request, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                _queue.Release();
            }
        }

        public async Task<IVeldalinResponse<T>> EnqueueAsync<T>(IVeldalinRequest request, CancellationToken cancellationToken = default) where T : class
        {
            await _queue.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                return await _handler.ExecuteAsync<T>(request, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                _queue.Release();
            }
        }

        public void Dispose()
        {
            _handler.Dispose();
            _queue.Dispose();
        }
    }
}
