/*
 * Declares a single call that lists, as User models, the users of one project returned for punch
 * item managers.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the <see cref="AvailablePunchItemManagers" /> manager.
    /// </summary>
    public interface IAvailablePunchItemManagers
    {
        Task<IVeldalinResponse<IList<User>>> ListAsync(long projectId, CancellationToken cancellationToken = default);
    }
}
