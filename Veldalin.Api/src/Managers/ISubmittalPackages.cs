using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Submittal Packages manager.
    /// </summary>
    public interface ISubmittalPackages
    {
        /// <summary>
        /// Returns a list of Submittal Packages.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<SubmittalPackage>>> ListAsync(long projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Create Submittal Package.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="package"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<SubmittalPackage>> CreateAsync(long projectId, SubmittalPackageBodyPackage package, CancellationToken cancellationToken = default);
    }
}
