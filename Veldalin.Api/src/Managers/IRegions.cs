using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Regions manager.
    /// </summary>
    public interface IRegions
    {
        /// <summary>
        /// Get a list of available regions
        /// </summary>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<Region>>> ListRegionsAsync(CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Get a list of available sub regions
        /// </summary>
        /// <param name="regionId"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<Subregion>>> ListSubRegionsAsync(string regionId, CancellationToken cancellationToken = default);
    }
}
