using System;
using System.Collections.Generic;
using System.Net.Http;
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
    /// <summary>
    /// Albums
    /// </summary>
    public class Albums : BaseManager, IAlbums
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Albums" /> class.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="service">The service.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="auth">The authentication.</param>
        public Albums(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Create a new Album.
        /// </summary>
        /// <param name="projectId">The ID of the project being worked in.</param>
        /// <param name="album">The Album.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>An (OPTIONAL) of Albums.</returns>
        public Task<IVeldalinResponse<Album>> CreateAsync(long projectId, Album album, CancellationToken cancellationToken = default)
        {
            // Albums live under image_categories with the project passed as a query parameter
            // instead of in the path. The body is wrapped under the image_category key.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"image_categories")
                            .Method(RequestMethod.Post)
                            .ProjectIdParam(projectId)
                            .Payload(Converter.Serialize(new { image_category = album }));

            return ToResponseAsync<Album>(request, cancellationToken);
        }

        /// <summary>
        /// Destroy an existing Album.
        /// </summary>
        /// <param name="projectId">The ID of the project being worked in.</param>
        /// <param name="albumId">The ID of the Album that is being worked in.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>HTTP 200 - OK.</returns>
        public Task<IVeldalinResponse> DeleteAsync(long projectId, long albumId, CancellationToken cancellationToken = default)
        {
            // The album ID goes in the path while the project is still sent as a query parameter.
            // Both are needed to address the album.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"image_categories/{albumId}")
                            .Method(RequestMethod.Delete)
                            .ProjectIdParam(projectId);

            return ToResponseAsync(request, cancellationToken);
        }

        /// <summary>
        /// List all Albums in a Project.
        /// </summary>
        /// <param name="projectId">The ID of the project being worked in.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>An (OPTIONAL) of Albums.</returns>
        public Task<IVeldalinResponse<IList<Album>>> ListAsync(long projectId, CancellationToken cancellationToken = default)
        {
            // All albums of the project are returned in one call, with no paging parameters sent.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"image_categories")
                            .Method(RequestMethod.Get)
                            .ProjectIdParam(projectId);

            return ToResponseAsync<IList<Album>>(request, cancellationToken);
        }

        /// <summary>
        /// Rename an Album.
        /// </summary>
        /// <param name="projectId">The ID of the project being worked in.</param>
        /// <param name="album">The Album.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>An (OPTIONAL) of Albums.</returns>
        public Task<IVeldalinResponse<Album>> RenameAsync(long projectId, Album album, CancellationToken cancellationToken = default)
        {
            // The PUT targets the album's own path, with the new name sent in the serialized album
            // in the body.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"image_categories/{album.Id}")
                            .Method(RequestMethod.Put)
                            .ProjectIdParam(projectId)
                            .Payload(Converter.Serialize(new { image_category = album }));

            return ToResponseAsync<Album>(request, cancellationToken);
        }

        /// <summary>
        /// View an existing Album.
        /// </summary>
        /// <param name="projectId">The ID of the project being worked in.</param>
        /// <param name="albumId">The ID of the Album that is being worked in.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>An (OPTIONAL) of Albums.</returns>
        public Task<IVeldalinResponse<Album>> ShowAsync(long projectId, long albumId, CancellationToken cancellationToken = default)
        {
            // Same addressing as DeleteAsync: the album ID in the path and the project as a query
            // parameter.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"image_categories/{albumId}")
                            .Method(RequestMethod.Get)
                            .ProjectIdParam(projectId);

            return ToResponseAsync<Album>(request, cancellationToken);
        }

        #endregion Public Methods
    }
}
