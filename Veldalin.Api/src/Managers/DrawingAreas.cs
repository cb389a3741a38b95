/*
 * Fetches the drawing areas of one project with a single version 1.0 GET request and returns the
 * task from the inherited ToResponseAsync, typed as a list of DrawingArea.
 */
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Extensions;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    public class DrawingAreas : BaseManager, IDrawingAreas
    {
        public DrawingAreas(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth) : base(config, service, converter, auth) { }

        public Task<IVeldalinResponse<IList<DrawingArea>>> ListAsync(long projectId, CancellationToken cancellationToken = default)
        {
            // The project id goes into the path, so projectId 12 gives projects/12/drawing_areas.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/drawing_areas")
            .Method(RequestMethod.Get);
            return ToResponseAsync<IList<DrawingArea>>(request, cancellationToken);
        }
    }
}
