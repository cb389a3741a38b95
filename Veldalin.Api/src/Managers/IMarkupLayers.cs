using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Markup Layers manager.
    /// </summary>
    public interface IMarkupLayers
    {
        /// <summary>
        /// Returns a list of all markup layers of a drawing revision.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="drawingRevisionId"> (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<System.Collections.Generic.IList<MarkupLayer>>> ListAsync(long projectId, long drawingRevisionId, CancellationToken cancellationToken = default);
    }
}
