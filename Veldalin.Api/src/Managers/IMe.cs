using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Me manager.
    /// </summary>
    public interface IMe
    {
        /// <summary>
        /// Show current logged in user
        /// </summary>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<User>> ShowAsync(CancellationToken cancellationToken = default);
    }
}
