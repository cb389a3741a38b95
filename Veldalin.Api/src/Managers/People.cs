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
    public class People : BaseManager, IPeople
    {
        public People(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        /// List all people from a given company
        /// </summary>
        /// <param name="companyId">Company Id</param>
        /// <param name="pageNumber">Page Number</param>
        /// <param name="pageSize">Items per page (10, 25, 100)</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<IList<Person>>> ListCompanyPeopleAsync(long companyId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/people")
                .Method(RequestMethod.Get)
                .PagingParams(pageNumber, pageSize);

            return ToResponseAsync<IList<Person>>(request, cancellationToken);
        }

        /// <summary>
        /// Update an existing Person's attributes (including, but not limited to, login permissions) for the given Company
        /// </summary>
        /// <param name="companyId">The Veldalin ID of the company</param>
        /// <param name="personId">The Veldalin ID of the person</param>
        /// <param name="user">The full JSON representing the person</param>
        public Task<IVeldalinResponse<Person>> UpdateCompanyPersonAsync(long companyId, long personId, FullPerson user,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/people/{personId}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(user));

            return ToResponseAsync<Person>(request, cancellationToken);
        }

        /// <summary>
        /// List people for a given project
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <param name="pageNumber">Page number</param>
        /// <param name="pageSize">Page size (10, 25, 100)</param>
        /// <param name="cancellationToken"></param>
        public Task<IVeldalinResponse<IList<Person>>> ListProjectPeopleAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/people")
                .Method(RequestMethod.Get)
                .PagingParams(pageNumber, pageSize);

            return ToResponseAsync<IList<Person>>(request, cancellationToken);
        }

        /// <summary>
        /// Update an existing Person's attributes (including, but not limited to, login permissions) for the given Project
        /// </summary>
        /// <param name="projectId">The Veldalin ID of the project</param>
        /// <param name="personId">The Veldalin ID of the person</param>
        /// <param name="person">The full JSON representing the Person</param>
        public Task<IVeldalinResponse<Person>> UpdateProjectPersonAsync(long projectId, long personId, FullPerson person,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/people/{personId}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(person));

            return ToResponseAsync<Person>(request, cancellationToken);
        }

        /// <summary>
        /// Invite a Person to the given Project
        /// </summary>
        /// <param name="projectId">The Veldalin ID of the project</param>
        /// <param name="person">The full JSON representing the Person</param>
        public Task<IVeldalinResponse<Person>> CreateProjectPersonAsync(long projectId, FullPerson person,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/people")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(person));

            return ToResponseAsync<Person>(request, cancellationToken);
        }
    }
}
