/*
 * Lists, creates and deletes a project's drawing sets by building requests under
 * projects/{projectId}/drawing_sets and passing them to the inherited ToResponseAsync.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;
using Veldalin.Api.Extensions;

namespace Veldalin.Api.Managers
{
    /// <inheritdoc cref="IDrawingSets" />
    public class DrawingSets : BaseManager, IDrawingSets
    {
        public DrawingSets(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <inheritdoc cref="ListAsync" />
        public Task<IVeldalinResponse<IList<DrawingSet>>> ListAsync(long projectId, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/drawing_sets")
                .Method(RequestMethod.Get);

            return ToResponseAsync<IList<DrawingSet>>(request, cancellationToken);
        }

        /// <inheritdoc cref="CreateAsync"/>
        public Task<IVeldalinResponse<DrawingSet>> CreateAsync(
        long projectId, DrawingSet drawingSet, CancellationToken cancellationToken = default)
        {
            // The whole drawingSet model is serialized by the Converter and sent as the POST body,
            // and the result comes back typed as DrawingSet.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/drawing_sets")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(drawingSet));


            return ToResponseAsync<DrawingSet>(request, cancellationToken);
        }

        /// <inheritdoc cref="DeleteAsync" />
        public new Task<IVeldalinResponse> DeleteAsync(long projectId, long drawingSetId, CancellationToken cancellationToken = default)
        {
            // Because of the new modifier this method overrides no base member, so a call made
            // through a BaseManager reference does not reach it.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/drawing_sets/{drawingSetId}")
                .Method(RequestMethod.Delete);

            // The non-generic ToResponseAsync is used because a delete returns an
            // IVeldalinResponse with no payload type.
            return ToResponseAsync(request, cancellationToken);
        }
    }
}
