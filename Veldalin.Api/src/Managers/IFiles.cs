using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// The return type is written fully qualified as Veldalin.Api.Models.File so it cannot be
    /// confused with any other File type in scope. The upload content travels in FileBody.
    /// </summary>
    public interface IFiles
    {
        /// <summary>
        /// Uploads a file for the project
        /// </summary>
        /// <param name="projectId">The the identifying ID for a project</param>
        Task<IVeldalinResponse<Veldalin.Api.Models.File>> CreateFileAsync(long projectId, FileBody fileUpload, CancellationToken cancellationToken = default);
    }
}
