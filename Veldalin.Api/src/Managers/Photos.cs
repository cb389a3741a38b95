using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Extensions;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Managers
{
    public class Photos : BaseManager, IPhotos
    {
        public Photos(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        /// List Photos for a given Project and Album
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <param name="albumId">Album Id</param>
        /// <param name="pageNumber">Page number</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<IList<Photo>>> ListAsync(long projectId, long albumId, int? pageNumber = null, int? pageSize = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "images")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .Param("image_category_id", (long?)albumId)
                .PagingParams(pageNumber, pageSize);

            return ToResponseAsync<IList<Photo>>(request, cancellationToken);
        }

        /// <summary>
        /// Get a specific photo for a given project and album
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <param name="albumId">Album Id</param>
        /// <param name="photoId">Photo Id</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<Photo>> ShowAsync(long projectId, long albumId, long photoId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"images/{photoId}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .Param("image_category_id", (long?)albumId);

            return ToResponseAsync<Photo>(request, cancellationToken);
        }

        /// <summary>
        /// Delete a specific photo for a given project and album
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <param name="albumId">Album Id</param>
        /// <param name="photoId">Photo Id</param>
        /// <param name="cancellationToken"></param>
        public Task<IVeldalinResponse> DeleteAsync(long projectId, long albumId, long photoId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"images/{photoId}")
                .Method(RequestMethod.Delete)
                .ProjectIdParam(projectId)
                .Param("image_category_id", (long?)albumId);

            return ToResponseAsync(request, cancellationToken);
        }
    }
}
