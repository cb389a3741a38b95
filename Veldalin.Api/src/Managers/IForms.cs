using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Page number and size are optional and nullable; leaving them null sends no paging values.
    /// </summary>
    public interface IForms
    {
        /// <summary>
        /// Returns a list of valid Forms matching the criteria supplied.
        /// </summary>
        Task<IVeldalinResponse<IList<Form>>> ListAsync(long projectId, int? pageNumber = null, int? pageSize = null, CancellationToken cancellationToken = default);
   }
}
