/*
 * Declares company-scoped user calls on the FullUser model: read one or all, create, update, sync
 * a whole list in one call, and fetch the caller's own record.
 */
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the <see cref="CompanyUsers" /> manager.
    /// </summary>
    public interface ICompanyUsers
    {
        Task<IVeldalinResponse<FullUser>> GetAsync(long companyId, long userId, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse<IList<FullUser>>> ListAsync(long companyId, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse<FullUser>> CreateAsync(long companyId, FullUser user, CancellationToken cancellationToken = default);

        /// <summary>
        /// No user ID is taken, so the user to change is identified only through the FullUser
        /// passed in.
        /// </summary>
        Task<IVeldalinResponse<FullUser>> UpdateAsync(long companyId, FullUser user, CancellationToken cancellationToken = default);

        /// <summary>
        /// The whole list goes in one request, and only an untyped response comes back.
        /// </summary>
        Task<IVeldalinResponse> SyncAsync(long companyId, IList<FullUser> users, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse<FullUser>> MeAsync(long companyId, CancellationToken cancellationToken = default);
    }
}
