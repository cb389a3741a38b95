/*
 * Lists the people and vendors linked to a project or company through version 1.0 GET requests to
 * the Veldalin API. Each method returns the task from the inherited ToResponseAsync.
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
    public class Directory : BaseManager, IDirectory
    {
        public Directory(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth) : base(config, service, converter, auth) { }

        public Task<IVeldalinResponse<IList<FullUser>>> ListProjectUsersAsync(long projectId, CancellationToken cancellationToken = default)
        {
            // Project users are read into the same FullUser model used for company users, with the
            // project id placed in the path.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/users")
            .Method(RequestMethod.Get);
            return ToResponseAsync<IList<FullUser>>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<IList<VendorExtendedCompany>>> ListCompanyVendorsAsync(long companyId, CancellationToken cancellationToken = default)
        {
            // Vendors are scoped by CompanyIdParam on the bare vendors path and read as
            // VendorExtendedCompany entries.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "vendors")
            .Method(RequestMethod.Get)
            .CompanyIdParam(companyId);
            return ToResponseAsync<IList<VendorExtendedCompany>>(request, cancellationToken);
        }
    }
}
