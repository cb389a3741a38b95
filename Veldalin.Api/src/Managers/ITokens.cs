using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Tokens manager.
    /// </summary>
    public interface ITokens
    {
        /// <summary>
        /// Returns information on the current security token
        /// </summary>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Token>> GetAsync(CancellationToken cancellationToken = default);
    }
}
