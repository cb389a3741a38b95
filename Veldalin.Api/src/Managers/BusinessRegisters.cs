/*
 * Sends a vendor's business register to the Veldalin REST API, either creating it with POST or
 * changing it with PATCH. Both methods build a VeldalinRequest against the same vendor path on
 * version 1.0. They serialize the body through the shared converter and hand the request to the
 * inherited ToResponseAsync.
 */
using Newtonsoft.Json;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Extensions;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    public class BusinessRegisters : BaseManager, IBusinessRegisters
    {
        public BusinessRegisters(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth) : base(config, service, converter, auth) { }

        public Task<IVeldalinResponse<BusinessRegisterBody>> CreateAsync(BusinessRegisterBody body, long companyId, long vendorId, CancellationToken cancellationToken = default)
        {
            // The vendor id goes into the path, while the company id is attached separately by
            // CompanyIdParam; for vendorId 42 the path is vendors/42/business_register.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"vendors/{vendorId}/business_register")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(body))
                .CompanyIdParam(companyId);
            return ToResponseAsync<BusinessRegisterBody>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<BusinessRegisterBody>> UpdateAsync(BusinessRegisterBody body, long companyId, long vendorId, CancellationToken cancellationToken = default)
        {
            // Same path and payload as CreateAsync; only the HTTP method differs, PATCH instead of
            // POST.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"vendors/{vendorId}/business_register")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(body))
                .CompanyIdParam(companyId);
            return ToResponseAsync<BusinessRegisterBody>(request, cancellationToken);
        }
    }
}
