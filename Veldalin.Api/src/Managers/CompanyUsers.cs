/*
 * Manages the users of one company on version 1.0 of the Veldalin API. It fetches one user, the
 * current user or all users, creates and updates single users, and syncs a batch. Each method
 * builds a VeldalinRequest under companies/{companyId} and serializes any FullUser payload through
 * the shared converter. It then returns the task from the inherited ToResponseAsync.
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
    public class CompanyUsers : BaseManager, ICompanyUsers
    {
        public CompanyUsers(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth) : base(config, service, converter, auth) { }

        public Task<IVeldalinResponse<FullUser>> GetAsync(long companyId, long userId, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/users/{userId}")
                .Method(RequestMethod.Get);
            return ToResponseAsync<FullUser>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<IList<FullUser>>> ListAsync(long companyId, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/users")
            .Method(RequestMethod.Get);
            return ToResponseAsync<IList<FullUser>>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<FullUser>> CreateAsync(long companyId, FullUser user, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/users")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(user));
            return ToResponseAsync<FullUser>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<FullUser>> UpdateAsync(long companyId, FullUser user, CancellationToken cancellationToken = default)
        {
            // The target id comes from user.Id rather than from a separate argument, so the
            // FullUser must carry the id of an existing user; the same object is also the PATCH
            // body.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/users/{user.Id}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(user));
            return ToResponseAsync<FullUser>(request, cancellationToken);
        }

        public Task<IVeldalinResponse> SyncAsync(long companyId, IList<FullUser> users, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/users/sync")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(new { users = users }));
            
            // The query parameter is added after the builder chain, through the Parameters
            // collection, as the string true.
            request.Parameters.Add("run_configurable_validations", "true");
            
            // Uses the non-generic ToResponseAsync, so the caller gets an untyped
            // IVeldalinResponse with no model for the result.
            return ToResponseAsync(request, cancellationToken);
        }

        public Task<IVeldalinResponse<FullUser>> MeAsync(long companyId, CancellationToken cancellationToken = default)
        {
            // No user id is passed; the path holds only the company id followed by me.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/me")
            .Method(RequestMethod.Get);
            return ToResponseAsync<FullUser>(request, cancellationToken);
        }
    }
}
