using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the People manager.
    /// </summary>
    public interface IPeople
    {

        /// <summary>
        /// Returns a list of all people in a company.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<Person>>> ListCompanyPeopleAsync(long companyId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// Updates properties on a company person.
        /// </summary>
        /// <param name="companyId">Identifies the company. (required)</param>
        /// <param name="personId">The person identifier. (required)</param>
        /// <param name="user">The person to deactivate (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Person>> UpdateCompanyPersonAsync(long companyId, long personId, FullPerson user, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a list of all people in a company's project. You must have read permissions on the project's Directory tool.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<Person>>> ListProjectPeopleAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// Updates properties on a project person. The project must belong to the specified company.
        /// </summary>
        /// <param name="projectId">Identifies the project. (required)</param>
        /// <param name="personId">The person identifier. (required)</param>
        /// <param name="person">The person to deactivate (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Person>> UpdateProjectPersonAsync(long projectId, long personId, FullPerson person, CancellationToken cancellationToken = default);

        /// <summary>
        /// Creates a new project person. The project must belong to the specified company. There are two requires to
        /// create a person, first_name, last_name, and one or more permission templates (this is what determines they
        /// will be granted access to tools in the project).
        /// </summary>
        /// <param name="projectId">Identifies the project. (required)</param>
        /// <param name="person"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Person>> CreateProjectPersonAsync(long projectId, FullPerson person, CancellationToken cancellationToken = default);
    }
}
