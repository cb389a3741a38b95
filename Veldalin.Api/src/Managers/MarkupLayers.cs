/*
 * Lists the markup layers attached to one drawing revision. ListAsync queries markup_layers with
 * the project id, and MarkupLayerExtensions adds a holder type and id pair. The extension writes
 * that pair directly into the request's Parameters rather than going through Param.
 */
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
    public class MarkupLayers : BaseManager, IMarkupLayers
    {
        public MarkupLayers(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        /// List MarkupLayers from a given project and drawing revision
        /// </summary>
        /// <param name="projectId">Project ID</param>
        /// <param name="drawingRevisionId">The ID of the drawing revision</param>
        /// <param name="cancellationToken"></param>
        public Task<IVeldalinResponse<IList<MarkupLayer>>> ListAsync(long projectId, long drawingRevisionId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "markup_layers")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .MarkupLayerTypeAndIdParam(drawingRevisionId);

            return ToResponseAsync<IList<MarkupLayer>>(request, cancellationToken);
        }
    }

    public static class MarkupLayerExtensions
    {
        /// <summary>
        /// The method is generic over T so it can sit in a fluent chain and return the same
        /// concrete request type it was given.
        /// </summary>
        public static T MarkupLayerTypeAndIdParam<T>(this T request, long drawingRevisionId) where T : IVeldalinRequest
        {
            request.Parameters["holder_type"] = "DrawingRevision";
            // The id is stored as a string, so for example 42 becomes "42".
            request.Parameters["holder_id"] = $"{drawingRevisionId}";
            return request;
        }

    }
}
