/*
 * Sends a PATCH to a project's permission_template_assignments endpoint with a serialized
 * PermissionTemplateAssignmentsBody, and expects a single PermissionTemplateAssignment back.
 */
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
    public class PermissionTemplateAssignments : BaseManager, IPermissionTemplateAssignments
    {
        public PermissionTemplateAssignments(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth) : base(config, service, converter, auth)
        {
        }

        public Task<IVeldalinResponse<PermissionTemplateAssignment>> UpdateAsync(long projectId, PermissionTemplateAssignmentsBody body, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Serialization runs synchronously inside UpdateAsync, so a converter exception is
            // thrown by the call itself and not through the returned task. The project is named
            // only in the path.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/permission_template_assignments")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(body));

            return ToResponseAsync<PermissionTemplateAssignment>(request, cancellationToken);
        }
    }
}
