using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Project users are looked up by project and vendors by company, so the two ids are not
    /// interchangeable. Neither list method takes paging arguments; each returns the whole list in
    /// one wrapped response.
    /// </summary>
    public interface IDirectory
    {
        /// <summary>
        /// Returns a full list of users for a given Project.
        /// </summary>
        /// <param name="projectId">The ID of the Project.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<FullUser>>> ListProjectUsersAsync(long projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a full list of vendors for a given Company.
        /// </summary>
        /// <param name="companyId">The ID of the Company.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<VendorExtendedCompany>>> ListCompanyVendorsAsync(long companyId, CancellationToken cancellationToken = default);
    }
}
